/*
 * Looks up strings by key through the indexer of a single shared instance, using a ResourceManager
 * and culture that callers set through static properties. Because both settings are static, every
 * StringMap instance reads the same manager and culture, and the manager must be set before the
 * first lookup or the indexer throws InvalidOperationException.
 */
namespace Ixtevik.Common
{
    using System;
    using System.Resources;
    using System.Globalization;

    /// <summary>
    /// ハードコード文字情報入れ込む
    /// 文字情報表示時は、StringMap[String ID]としかく
    /// assemblyInfo.cs で Localech指定を使用して、定義してあるResource(String/Icon)のみ読み込み可能にする
    /// リソースの読み込み優先にすることにより、リソースが削除された時は、失敗したのがわかるが。
    /// ハードコードから文字列をとると、固定値になってしまう
    /// </summary>
    public class StringMap
    {
        #region Static変数

        /// <summary>
        /// 自己インスタンス
        /// </summary>
        private static readonly StringMap s_singletonObj = new StringMap();

        /// <summary>
        /// Shared by all instances and replaceable at any time; lookups read whatever value is
        /// current.
        /// </summary>
        private static ResourceManager s_resourceManager;

        /// <summary>
        /// When left null, ResourceManager.GetString uses the current UI culture of the calling
        /// thread.
        /// </summary>
        private static CultureInfo s_cultureInfo;

        #endregion

        #region StringMap Static Property

        /// <summary>
        /// Instance取得
        /// </summary>
        public static StringMap Instance
        {
            get
            {
                return s_singletonObj;
            }
        }

        /// <summary>
        /// Resource Manager取得 getってしまうと外部から指定できない
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                return s_resourceManager;
            }
                
            set
            {
                s_resourceManager = value;
            }
        }

        /// <summary>
        /// 文字列情報の読み込みパターン指定
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                return s_cultureInfo;
            }
                
            set
            {
                s_cultureInfo = value;
            }
        }

        #endregion

        /// <summary>
        /// インデクサプロパティ
        /// ID指定でハードコードされた文字列情報のリソースよみだし
        /// </summary>
        /// <param name="key">指定ハードコードキー</param>
        /// <returns>指定ID文字列</returns>
        public string this[string key]
        {
            get
            {
                // Read once into a local, so the null check and the lookup use the same manager.
                ResourceManager resourceManager = ResourceManager;
                if (resourceManager == null)
                {
                    throw new InvalidOperationException("ResourceManager が設定されていません。");
                }

                // GetString returns null for a key that is not found and throws for a null key.
                return resourceManager.GetString(key, Culture);
            }
        }
    }
}
