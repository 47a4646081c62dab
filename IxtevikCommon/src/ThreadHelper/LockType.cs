namespace Ixtevik.Common.ThreadHelper
{
    /// <summary>
    /// ReadWriteLocker が取るロックの種類
    /// </summary>
    public enum LockType
    {
        /// <summary>
        /// 読み込みロック
        /// </summary>
        Reader,

        /// <summary>
        /// 書き込みロック
        /// </summary>
        Writer,
    }
}
