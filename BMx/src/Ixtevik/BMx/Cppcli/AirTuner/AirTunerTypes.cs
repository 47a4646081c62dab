namespace Ixtevik.BMx.Type.AirTuner
{
    /// <summary>
    /// 放送種別 (the numbers are the SDK's codes)
    /// </summary>
    public enum BroadcastTypes
    {
        Terrestrial = 0,
        Cs = 1,
        Bs = 2,
    }

    /// <summary>
    /// 地域コード (the numbers are the SDK's codes)
    /// </summary>
    public enum AreaCode
    {
        Hokkaido = 1,
        Tohoku = 2,
        Kanto = 3,
        Chubu = 4,
        Kinki = 5,
        Chugoku = 6,
        Shikoku = 7,
        Kyushu = 8,
    }

    /// <summary>
    /// ロギングレベル
    /// </summary>
    public enum LoggingLevel
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Information = 3,
        Debug = 4,
    }

    /// <summary>
    /// 記録メディアの状態
    /// </summary>
    public enum StorageState
    {
        NotConnected = 0,
        Ready = 1,
        Full = 2,
        Error = 3,
    }

    /// <summary>
    /// ネットワーク種別
    /// </summary>
    public enum LanType
    {
        Wired = 0,
        Wireless = 1,
    }

    /// <summary>
    /// 再生状態
    /// </summary>
    public enum ViewingState
    {
        NotViewed = 0,
        Viewing = 1,
        Viewed = 2,
    }

    /// <summary>
    /// 予約種別 (the numbers are the native codes that BMxRecScheduleInfo maps)
    /// </summary>
    public enum ReservationTypes
    {
        ViewSchedule = 0,
        RecSchedule = 1,
        KeywordRecSchedule = 2,
    }

    /// <summary>
    /// 録画の優先度
    /// </summary>
    public enum RecordProtection
    {
        Normal = 0,
        High = 1,
    }

    /// <summary>
    /// 録画画質 (native code 3 has no managed value)
    /// </summary>
    public enum VideoQuality
    {
        Default = 0,
        SdP = 1,
        HdP = 2,
        D4P = 4,
    }

    /// <summary>
    /// 予約の状態
    /// </summary>
    public enum RecScheduleState
    {
        NotObtained = 0,
        SuccessToRecord = 1,
        FailToRecord = 2,
        Recording = 3,
        Waiting = 4,
    }

    /// <summary>
    /// 無線の接続モード
    /// </summary>
    public enum ConnectionMode
    {
        Unknown = 0,
        Infrastructure = 1,
        AdHoc = 2,
    }

    /// <summary>
    /// 無線の周波数帯
    /// </summary>
    public enum StationBand
    {
        Unknown = 0,
        Band2_4GHz = 1,
        Band5GHz = 2,
    }

    /// <summary>
    /// リモート操作の種別
    /// </summary>
    public enum RemoteControlCategory
    {
        None = 0,
        Local = 1,
        Remote = 2,
    }

    /// <summary>
    /// リモート操作の方式
    /// </summary>
    public enum RemoteControlType
    {
        None = 0,
        Xmpp = 1,
        P2p = 2,
    }

    /// <summary>
    /// ATS イベント (the numbers are the SDK's atsEvent codes; BMxAtsEventArgs lists the Args)
    /// </summary>
    public enum DTVEvent
    {
        BMxATS_SSSPEED = 0,
        BMxATS_VOLUME = 1,
        BMxATS_MUTE = 2,
        BMxATS_SRVC_CHANGE = 3,
        BMxATS_SRVC_CHANGE_RESULT = 4,
        BMxATS_SRVC_STATUS = 5,
        BMxATS_RECVIEW_STATUS = 6,
        BMxATS_RECVIEW_RESUME = 7,
        BMxATS_CURRENTTIME_CHANGE = 8,
        /// <summary>チャンネルスキャン完了 (Args: the atsResult int)</summary>
        BMxATS_CHANNELSCAN = 9,
        /// <summary>EPG取得完了 (Args: the atsResult int)</summary>
        BMxATS_EPGSCAN = 10,
    }
}
