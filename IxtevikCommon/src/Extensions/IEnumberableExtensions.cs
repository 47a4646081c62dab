/*
 * Finds the element whose selector value is the smallest or the largest in a sequence.
 */
namespace Ixtevik.Common.Extensions
{
    using System.Collections.Generic;
    using System;
    using System.Linq;

    public static class IEnumberableExtensions
    {
        /// <summary>
        /// 最小値を返す
        /// </summary>
        /// <typeparam name="TSource">オブジェクト型</typeparam>
        /// <typeparam name="TResult">比較値の型</typeparam>
        public static TSource FindMin<TSource, TResult>(this IEnumerable<TSource> self, Func<TSource, TResult> selector)
        {
            // self.Min is evaluated inside the predicate, once per element tried; ties return the
            // first in order, so keys {3,1,1} give the second element, and an empty sequence
            // throws.
            return self.First(c => selector(c).Equals(self.Min(selector)));
        }

        /// <summary>
        /// 最大値を返す
        /// </summary>
        /// <typeparam name="TSource">オブジェクト型</typeparam>
        /// <typeparam name="TResult">比較値の型</typeparam>
        public static TSource FindMax<TSource, TResult>(this IEnumerable<TSource> self, Func<TSource, TResult> selector)
        {
            // Same search with Max; keys {2,5,5} give the second element.
            return self.First(c => selector(c).Equals(self.Max(selector)));
        }
    }
}
