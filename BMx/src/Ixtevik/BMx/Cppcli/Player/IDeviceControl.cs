using System;

namespace Ixtevik.BMx.Cppcli.Player
{
    /// <summary>
    /// デバイス制御インターフェース
    /// </summary>
    public interface IDeviceControl
    {
        /// <summary>
        /// コンテンツデバイスを作成する.
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <param name="parameter">出力パラメータ</param>
        /// <param name="insufficientBandwidthInterval">帯域不足ダイアログ表示間隔[ミリ秒]</param>
        /// <param name="iOutputControl">出力制御用の<see cref="IOutputControl"/>インターフェースオブジェクト</param>
        /// <param name="iContentsControl">コンテンツ制御用の<see cref="IContentsControl"/>インターフェースオブジェクト</param>
        /// <exception cref="ArgumentException">指定したパラメータが無効である場合</exception>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正で、廃棄に失敗した場合</exception>
        /// <exception cref="CommunicationLostException">ローカルMessageManager と Messagemanager との通信断が発生して正常処理が出来なかった場合。</exception>
        void CreateContentDevice(out UInt32 deviceId, Data.Player.OutputParameter parameter, UInt32 insufficientBandwidthInterval,
            out IOutputControl iOutputControl, out IContentsControl iContentsControl);

        /// <summary>
        /// デバイスを破棄する.
        /// </summary>
        /// <param name="deviceId">デバイスID</param>
        /// <exception cref="ArgumentException">指定したデバイスが存在しない場合</exception>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正で、廃棄に失敗した場合</exception>
        /// <exception cref="CommunicationLostException">ローカルMessageManager と Messagemanager との通信断が発生して正常処理が出来なかった場合。</exception>
        void DeleteDevice(UInt32 deviceId);

        /// <summary>再生時の親レベルを変更する.</summary>
        /// <param name="parentalLevel">親レベル（1～7。0の場合、親レベルなし）</param>
        /// <param name="password"> 4桁のパスワード</param>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正で、廃棄に失敗した場合</exception>
        /// <exception cref="CommunicationLostException">ローカルMessageManager と Messagemanager との通信断が発生して正常処理が出来なかった場合。</exception>
        void NotifyUpdateParentalControl(UInt32 parentalLevel, UInt32 password);

        /// <summary>ATS 自動表示メッセージの到着通知.</summary>
        /// <param name="message">自動表示メッセージ</param>
        /// <exception cref="ArgumentException">中継器の商品コードの取得に失敗した場合</exception>
        /// <exception cref="ArgumentException">中継器の製造番号の取得に失敗した場合</exception>
        void NotifyArrivedAutoDisplayMessage(AirTuner.BMxAutoDisplayMessage message);

    }
}
