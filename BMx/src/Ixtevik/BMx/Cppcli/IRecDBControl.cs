namespace Ixtevik.BMx.Cppcli
{
    /// <summary>
    /// iddのリスト取得のコールバック用デリゲート.
    /// </summary>
    /// <param name="currentIdx">ブラウズごとの現在のインデックス</param>
    /// <param name="totalCount">ブラウズ完了時点でのアイテム総数</param>
    /// <param name="recbydayInfo">日付ごとの録画情報</param>
    public delegate void BrowseRecByDaysCallback(uint currentIdx, uint totalCount, BMxRecByDayInfo recbydayInfo);
}
