namespace Ixtevik.BMx.Type
{
    /// <summary>
    /// ローカル機器のハードウェア接続種別
    /// </summary>
    public enum AdapterType
    {
        UNKNOWN = 0,
        WIRED = 1,
        WIRELESS = 2,
        VIRTUAL = 3,
    }

    /// <summary>
    /// uPnP デバイスの追加・更新・削除
    /// </summary>
    public enum UPnPDeviceEventAction
    {
        /// <summary>検索中に追加された</summary>
        AddedInProbing,
        /// <summary>検索中に更新された</summary>
        UpdatedInProbing,
        /// <summary>稼働中に追加された</summary>
        AddedInRunning,
        /// <summary>稼働中に削除された</summary>
        RemovedInRunning,
    }

    /// <summary>
    /// クラウドトンネルのイベント種別 (None: no action was set for the event code)
    /// </summary>
    public enum PxjfEventAction
    {
        None,
        Login,
        Presence,
        Tunnel,
    }

    /// <summary>
    /// ログインの詳細
    /// </summary>
    public enum LoginActionDetail
    {
        None,
        Success,
        AlreadyAuthenticated,
        IncorrectUsername,
        IncorrectPassword,
        InvalidResponse,
        NoResponse,
        SocketError,
        UnexpectedError,
    }

    /// <summary>
    /// プレゼンス変更の詳細
    /// </summary>
    public enum PresenceActionDetail
    {
        None,
        ToOnline,
        ToChat,
        ToDnd,
        ToXa,
        ToAway,
        ToInvisible,
        ToCustom,
    }

    /// <summary>
    /// トンネル開始の詳細
    /// </summary>
    public enum TunnelActionDetail
    {
        None,
        StartSuccess,
        StartAlreadyBegun,
        StartGettingNumber,
        StartNotAuthenticated,
        StartGetTunnelNumberFailed,
        StartTunnelNumberAlreadyInUse,
        StartInitializationFailed,
        StartUnexpectedError,
        StartSocketError,
    }

    /// <summary>
    /// 例外メッセージ
    /// </summary>
    public static class ErrorMessage
    {
        /// <summary>
        /// DMS が見つからない
        /// </summary>
        public const string DmsNotFoundError = "The DMS was not found.";
    }

    /// <summary>
    /// 番組の放送種別 (arib:objectType)
    /// </summary>
    public enum AribObjectType
    {
        Unknown = 0,
        ARIB_TB = 1,
        ARIB_BS = 2,
        ARIB_CS1 = 3,
        ARIB_CS2 = 4,
    }

    /// <summary>
    /// 音声コンポーネント種別 (component_type)
    /// </summary>
    public enum AribAudioComponentType
    {
        SingleMono = 0x01,
        DualMono = 0x02,
        Stereo = 0x03,
        Surround = 0x09,
    }

    /// <summary>
    /// コピー制御情報
    /// </summary>
    public enum CopyControlInfo
    {
        CopyFree = 0,
        CopyOnce = 2,
        CopyNever = 3,
    }

    /// <summary>
    /// シーク可否
    /// </summary>
    public enum SeekAvailability
    {
        NotAvailable,
        ByteBased,
        Online,
    }
}
