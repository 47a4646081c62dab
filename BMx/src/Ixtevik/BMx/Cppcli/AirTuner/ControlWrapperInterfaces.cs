using System;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
	/// <summary>
	/// Display mode for an ATS auto-display message. The numbers are written out, so reordering or
	/// inserting members keeps 0, 1 and 2 bound to erase, erasable display and forced display. A
	/// default-initialized value is ERASE.
	/// </summary>
	public enum BMxAtsAutoDisplayMessageDisplay
	{
		/// <summary>
		/// 表示を消去（必要ならBMxAtsAutoDisplayMessageEraseResolutionを使用可能）
		/// </summary>
		ERASE = 0,

		/// <summary>
		/// 表示不可能なAITが到着した場合にAITでの表示を解除できるように表示
		/// (再生中のユーザ操作での表示と、表示予定時間終了でAUTODISPLAY(ユーザ操作できない表示)に変わる)
		/// </summary>
		ERASABLE_DISPLAY = 1,

		/// <summary>
		/// 優先度が低くても強制表示
		/// </summary>
		FORCED_DISPLAY = 2,
	}

	/// <summary>
	/// Horizontal placement of an auto-display message. HORIZONTAL_NO_DIRECTION is 0, so an
	/// unassigned field or default(BMxAtsAutoDisplayMessageHorizontalPosition) reads as no position
	/// given, not as left. Any int can still be cast in, and nothing in this enum rejects values
	/// outside 0 to 3.
	/// </summary>
	public enum BMxAtsAutoDisplayMessageHorizontalPosition
	{
		/// <summary>
		/// 指定なし
		/// </summary>
		HORIZONTAL_NO_DIRECTION = 0,

		/// <summary>
		/// 左に表示
		/// </summary>
		HORIZONTAL_LEFT = 1,

		/// <summary>
		/// 中央に表示
		/// </summary>
		HORIZONTAL_CENTER = 2,

		/// <summary>
		/// 右に表示
		/// </summary>
		HORIZONTAL_RIGHT = 3,
	}

	/// <summary>
	/// Vertical counterpart of the horizontal position, with the same rule. VERTICAL_NO_DIRECTION
	/// is 0 and is what an unassigned value holds, and TOP, CENTER and BOTTOM follow as 1, 2 and 3.
	/// </summary>
	public enum BMxAtsAutoDisplayMessageVerticalPosition
	{
		/// <summary>
		/// 指定なし
		/// </summary>
		VERTICAL_NO_DIRECTION = 0,

		/// <summary>
		/// 上に表示
		/// </summary>
		VERTICAL_TOP = 1,

		/// <summary>
		/// 中央に表示
		/// </summary>
		VERTICAL_CENTER = 2,

		/// <summary>
		/// 下に表示
		/// </summary>
		VERTICAL_BOTTOM = 3,
	}

	/// <summary>
	/// メッセージタイプ
	/// </summary>
	public enum BMxAtsMessageType
	{
		/// <summary>
		/// ECM/EMM受信メッセージ
		/// </summary>
		EMM_MESSAGE = 0,

		/// <summary>
		/// 受信機メッセージ
		/// </summary>
		RECEIVER_MESSAGE = 1
	}

	/// <summary>
	/// State of a channel or EPG scan. PROGRESS is 0, not UNKNOWN, so a default-initialized value
	/// claims that a scan is running. Code that needs to say "no information" has to set UNKNOWN
	/// explicitly.
	/// </summary>
	public enum BMxAtsScanState
	{
		/// <summary>
		/// スキャン中
		/// </summary>
		PROGRESS = 0,

		/// <summary>
		/// スキャン完了
		/// </summary>
		COMPLETE = 1,

		/// <summary>
		/// スキャンキャンセル
		/// </summary>
		CANCELED = 2,

		/// <summary>
		/// UNKNOWN and TIMEOUT come after CANCELED, so the finished states do not form one range. A
		/// test for COMPLETE or CANCELED alone leaves a timed-out scan looking open, and a test for
		/// value &gt;= COMPLETE also counts UNKNOWN as finished.
		/// </summary>
		UNKNOWN = 3,
		/// <summary>
		/// TIMEOUT is the highest value, 4. A member appended after it without a number takes 5.
		/// </summary>
		TIMEOUT = 4
	}

	/// <summary>
	/// Kind of scan, passed to StartObserve and GetScanInfo. EPG_SCAN is 0, so an unassigned value
	/// selects the EPG scan. UNKNOWN_SCAN (2) must be set explicitly to mean that no scan type is
	/// chosen.
	/// </summary>
	public enum BMxAtsScanType
	{
		/// <summary>
		/// EPG取得
		/// </summary>
		EPG_SCAN = 0,

		/// <summary>
		/// チャンネルスキャン
		/// </summary>
		CHANNEL_SCAN = 1,

		/// <summary>
		/// 未設定
		/// </summary>
		UNKNOWN_SCAN = 2
	}

	/// <summary>
    /// 予約リストのブラウズ時に使用されるコールバックのデリゲート
    /// </summary>
	/// <param name="currentIdx">ブラウズごとの現在のインデックス</param>
	/// <param name="totalCount">ブラウズ完了時点でのアイテム総数</param>
	/// <param name="recscheduleInfo">予約情報</param>
	public delegate void BrowseRecShedulesCallback(UInt32 currentIdx, UInt32 totalCount, BMxRecScheduleInfo recscheduleInfo);

	/// <summary>
	/// ATCコントロールラッパインターフェイス
	/// </summary>
	/// <remarks>
	/// アーサーのライブラリから、このインターフェイスを継承する実体が渡される
	/// </remarks>
	public interface IAtcControlWrapper
	{
		/// <summary>
		/// チャンネルスキャンを開始します。
		/// </summary>
		/// <param name="bType">放送種別</param>
		/// <param name="areaCode">地域コード</param>
		/// <returns>スキャン情報</returns>
		/// <remarks>
        /// <p>
        /// 本メソッドは、TunerAgent にコマンド送信後、即座に戻ります。
        /// </p>
        /// <p>
        /// 約30秒ほどに完了し、完了後にはEtsEventにて ETS_CHANNELSCAN が通知される。
        /// </p>
        /// </remarks>
        BMxScanInfo StartChannelScan(Ixtevik.BMx.Type.AirTuner.BroadcastTypes bType, Ixtevik.BMx.Type.AirTuner.AreaCode areaCode);
		
		/// <summary>
		/// チャンネルスキャンをキャンセルし、チャンネルスキャンの終了を待ち合せます。
		/// </summary>
		/// <param name="scanID">スキャンID</param>
		/// <returns>処理結果</returns>
		/// <remarks>
		/// 本メソッドは、TunerAgent にコマンド送信後、即座に復帰します。
		/// 本API戻り後、チャンネルスキャンの終了を AtsEvent で通知します。
		/// </remarks>
		int CancelChannelScan(System.String scanID);
		
		/// <summary>
		/// EPG取得を開始します。
		/// </summary>
		/// <remarks>
		/// 本メソッドは、TunerAgent にコマンド送信後、即座に戻ります。
		/// 約30秒ほど後にAtsEventにてETS_EPGSCANが通知されます。
		/// </remarks>
		BMxScanInfo StartProgramScan();
		
		/// <summary>
		/// EPG取得をキャンセルします
		/// </summary>
		/// <param name="scanID">スキャンID</param>
		/// <returns>処理結果</returns>
		/// <remarks>
		/// 約30秒ほど後にAtsEvent にて ETS_EPGSCAN が通知されます。
		/// </remarks>
		int CancelProgramScan(System.String scanID);
		
		
		/// <summary>
		/// リセット
		/// </summary>
		/// <remarks>
		/// リセットの実施
		/// 
		/// <p>内容：
		/// <ul>
		/// <li>CRSに保存されたAITを全てクリア</li>
		/// <li>CRSに保存されたEPGを全てクリア</li>
		/// <li>CRSに保存された視聴制限情報を全てクリア</li>
		/// <li>CRSに保存された予約情報を全てクリア</li>
		/// </ul></p>
		/// </remarks>
		/// <returns>処理結果</returns>
		int ResetAll();
		
		/// <summary>
		/// 最後に指定したチャンネルの取得
		/// </summary>
		/// <param name="objectId">指定したチャンネルのObjectID</param>
		void GetLastChannel(out System.String objectId);
		
		/// <summary>
		/// ファームウェア更新の実行
		/// </summary>
		/// <param name="uri">更新リソースのUri</param>
		void UpdateFirmware(Byte[] uri);
		
		/// <summary>
		/// ペアリングを実行
		/// </summary>
		/// <param name="authentication">認証の必要の有無</param>
		/// <returns>処理結果</returns>
		/// <remarks>
		/// 登録操作
		/// </remarks>
		int ExecutePairing(Boolean authentication);
		
		/// <summary>
		/// ドライブのフォーマットを行います。
		/// </summary>
		void FormatDrive();
		
		/// <summary>
		/// ロギングレベルの変更
		/// </summary>
		/// <param name="loggingLevel">ロギングレベル</param>
		void SetLoggingLevel(Ixtevik.BMx.Type.AirTuner.LoggingLevel loggingLevel);
		
		/// <summary>
		/// ロギングレベルの取得
		/// </summary>
		/// <returns>ロギングレベル</returns>
		Ixtevik.BMx.Type.AirTuner.LoggingLevel GetLoggingLevel();
		
		/// <summary>
		/// 現在の日付時刻の取得
		/// </summary>
        /// <returns>ステータスの時刻情報</returns>
		System.DateTime GetSystemTime();
		
		/// <summary>
		/// リモート設定情報の設定
		/// </summary>
		/// <param name="param">リモート設定情報</param>
		/// <remarks>Noneの領域も、全てのパラメータが保持されることを想定している。</remarks>
		void SetRemoteSetting(BMxAtsCloudTunerRemoteSetting param);
		
		/// <summary>
		/// リモート設定情報の取得
		/// </summary>
		/// <returns>リモート設定情報</returns>
		/// <remarks>Noneの領域も、全てのパラメータが保持されていることを想定している。</remarks>
		BMxAtsCloudTunerRemoteSetting GetRemoteSetting();
		
		/// <summary>
		/// XMPP 関連アカウント情報の取得
		/// </summary>
		/// <returns>XMPP情報</returns>
		BMxAtsCloudTunerXmppAccontInfo GetXmppAccount();
		
		/// <summary>
		/// 様々なステートの取得
		/// </summary>
		/// <param name="objectId_lastChannel">最後に選択したチャンネルのObjectID</param>
		/// <param name="objectId_currentRecordChannel">録画中のチャンネルのObjectID</param>
		/// <param name="storageState">記録メディア・記録装置情報</param>
		/// <param name="fwVersion">ファームウェアバージョン </param>
        void GetStateVersatile(out System.String objectId_lastChannel
                                 , out System.String objectId_currentRecordChannel
                                 , out Ixtevik.BMx.Type.AirTuner.StorageState storageState
                                 , out System.String fwVersion);
		
		/// <summary>
		/// インターフェース関連設定
		/// </summary>
		/// <param name="attenuator">アッテネータの状態</param>
		/// <param name="powerSupply">給電の状態</param>
		/// <returns>処理結果</returns>
		int SetTunerSetting(Boolean attenuator, Boolean powerSupply);
		
		/// <summary>
		/// Client ID を BMx に登録する
		/// </summary>
		/// <param name="clid">Client ID</param>
		/// <param name="res">レスポンス &lt;/br&gt;true : 登録可能 false : 登録済み &lt;/br&gt;cloudTunerがオフのモデルはどちらでもfalse</param>
		/// <param name="clnum">登録可能なClient ID の数</param>
		void RegistClientID(Byte[] clid, out Boolean res, out UInt32 clnum);
		
		/// <summary>
		/// TUID暗号化された TunerString を要求する
		/// </summary>
		/// <param name="clid">Client ID</param>
		/// <returns>TUID 暗号化 TunerString</returns>
		Byte[] GetTunerString(Byte[] clid);
		
		/// <summary>
		/// Client ID を BMx に照合する
		/// </summary>
		/// <param name="clid">Client ID</param>
		/// <param name="res">レスポンス<br/>true : 登録可能 false : 登録済み<br/>cloudTunerがオフのモデルはどちらでもfalse</param>
		/// <param name="clnum">登録可能な Client ID の数</param>
		void VerifyClientID(Byte[] clid, out Boolean res, out UInt32 clnum);
		
		/// <summary>
		/// 視聴可能残り時間を要求する
		/// </summary>
		/// <param name="clid">Client ID</param>
		/// <param name="date">登録日</param>
		/// <param name="remaining">視聴可能残り時間</param>
		void GetRemoteLimit(Byte[] clid, out Byte[] date, out Byte[] remaining);
		/// <summary>
        /// Client ID を削除する
		/// </summary>
		/// <param name="clid">Client ID</param>
		void DeleteClientID(Byte[] clid);
		
		/// <summary>
        /// BMx 側に登録された Client ID を全て消去する
		/// </summary>
		void ResetClientID();
		
		/// <summary>
        /// Tuner ID を暗号化する
		/// </summary>
		/// <param name="clid">Client ID</param>
		/// <param name="tunerString">Tuner string</param>
		/// <returns>暗号化した Tuner string</returns>
		Byte[] EncryptClientID(Byte[] clid, Byte[] tunerString);
	}
}

namespace Ixtevik.BMx.Cppcli.AirTuner
{
	/// <summary>
	/// CDSコントロールラッパーインターフェイス
	/// </summary>
	/// <remarks>
	/// アーサーのライブラリから、このインターフェイスを継承する実体が渡される
	/// </remarks>
	public interface ICdsControlWrapper
	{
		/// <summary>
		/// キャッシュ有効無効状態を取得します
		/// </summary>
		/// <returns>
		/// キャッシュ有効ならtrue,無効ならfalseを返す
		/// </returns>
		Boolean IsCacheEnabled();

		/// <summary>
		/// キャッシュを生成します。
		/// </summary>
		void GenerateCache();

		/// <summary>
		/// 観測を開始する
		/// </summary>
		/// <param name="objectId">観測を開始するObjectID</param>
		/// <param name="type">観測を開始する電波種別</param>
		/// <returns>
		/// 処理結果
		/// </returns>
		int StartObserve(System.String objectId, BMxAtsScanType type);

		/// <summary>
		/// 観測を終了する
		/// </summary>
		/// <param name="objectId">観測を終了するObjectID</param>
		/// <returns>
		/// 処理結果
		/// </returns>
		int StopObserve(System.String objectId);

		/// <summary>
		/// カード情報を取得する
		/// </summary>
		/// <param name="queryDirect">(Default:false) キャッシュを無視して直接取得する場合、true</param>
		/// <returns>カード情報</returns>
		BMxCardInfo GetCardInfo(Boolean queryDirect);

		/// <summary>
		/// スキャン情報を取得する
		/// </summary>
		/// <param name="type">スキャン種別</param>
		/// <param name="queryDirect">(Default:false) キャッシュを無視して直接取得する場合、true</param>
		/// <returns>スキャン情報</returns>
		BMxAtsScanProgress GetScanInfo(BMxAtsScanType type, Boolean queryDirect);

		/// <summary>
		/// 受信機情報を取得する
		/// </summary>
		/// <param name="queryDirect">(Default:false) キャッシュを無視して直接取得する場合、true</param>
		/// <returns>受信機情報</returns>
		BMxAtsTunerInfo GetTunerInfo(Boolean queryDirect);

		/// <summary>
		/// ネットワーク情報を取得する
		/// </summary>
		/// <param name="type">ネットワーク種別</param>
		/// <param name="queryDirect">(Default:false) キャッシュを無視して直接取得する場合、true</param>
		/// <param name="timeout_sec">タイムアウト時間(秒)</param>
		/// <returns>ネットワーク情報</returns>
		BMxAtsNetworkInfoItem GetNetworkInfo(Ixtevik.BMx.Type.AirTuner.LanType type, Boolean queryDirect, System.Int32 timeout_sec);

		/// <summary>
		/// かんたん登録完了状態を取得する
		/// </summary>
		/// <returns>かんたん登録完了状態</returns>
		Boolean GetSimpleCertifyState();

		/// <summary>
		/// メッセージリスト情報を取得する
		/// </summary>
		/// <param name="type">メッセージ種別</param>
		/// <param name="queryDirect">(Default:false) キャッシュを無視して直接取得する場合、true</param>
		/// <returns>メッセージリスト情報</returns>
		BMxMailList GetMessageList(BMxAtsMessageType type, Boolean queryDirect);

		/// <summary>
		/// メッセージ読み取り状態変更
		/// </summary>
		/// <param name="type">メッセージ種別</param>
		/// <param name="iD">メッセージ情報の「ID」の値</param>
		/// <param name="isRead">読み取り完了の場合、true</param>
		/// <returns>処理結果</returns>
		/// <remarks>メッセージ読み取り状態を変更します。</remarks>
		int ReadMessage(BMxAtsMessageType type, System.UInt32 iD, Boolean isRead);

		/// <summary>
		/// コンテンツ保護状態変更
		/// </summary>
		/// <param name="iD">保護設定する対象のコンテンツ視聴・記録時に取得する番組情報（EPG情報）で得られる「suite id」「event id」の組</param>
		/// <param name="isValid">保護の有効化の場合、true</param>
		/// <returns>処理結果</returns>
		int SetProtection(System.UInt32 iD, Boolean isValid);

		/// <summary>
		/// 現在の再生状態を設定する
		/// 
		/// </summary>
		/// <param name="iD">コンテンツID</param>
		/// <param name="currentState">現在の再生状態</param>
		/// <param name="currentPosition">現在の再生位置[sec]</param>
		/// <param name="newState">移行する再生状態</param>
		/// <param name="newPosition">移行時の再生位置[sec]</param>
		/// <returns>処理結果</returns>
		/// <remarks>
		/// <p>移行する再生状態と移行時の再生位置はビュー完了の場合は-1、そうでない場合はbmx_cds_ID::currentPositionそのまま</p>
		/// </remarks>
		int SetPlayingState(System.UInt32 iD, Ixtevik.BMx.Type.AirTuner.ViewingState currentState, System.UInt32 currentPosition, Ixtevik.BMx.Type.AirTuner.ViewingState newState, System.UInt32 newPosition);

		/// <summary>
		/// コンテンツを消去する
		/// </summary>
		/// <param name="iD">記録情報のcontentId</param>
		/// <returns>処理結果</returns>
		/// <remarks>
		/// 保護されているコンテンツを消去しようとした場合、-1(失敗)を返します。
		/// </remarks>
		int DeleteContent(System.UInt32 iD);

		/// <summary>
		/// Returns a bare int, and no enum in this interface names its values.
		/// </summary>
		int GetFwUpdateState();
	}
}
