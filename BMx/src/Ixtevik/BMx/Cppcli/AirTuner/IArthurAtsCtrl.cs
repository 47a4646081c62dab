using System;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    /// <summary>
    /// ATS全体を制御するインターフェイス。
    /// </summary>
    public interface IArthurAtsCtrl
    {
        /// <summary>
        /// CDSコントロールラッパーオブジェクトを取得する
        /// </summary>
        /// <returns>CDSコントロールラッパー</returns>
        ICdsControlWrapper GetICdsControlWrapper();

        /// <summary>
        /// ATCコントロールラッパーオブジェクトを取得する
        /// </summary>
        /// <returns>ATCコントロールラッパー</returns>
        IAtcControlWrapper GetIAtcControlWrapper();

        /// <summary>
        /// SRコントロールラッパーオブジェクトを取得する
        /// </summary>
        /// <returns>SRコントロールラッパー</returns>
        ISrControlWrapper GetISrControlWrapper();

        /// <summary>
        /// 各種状態変更を検知するイベントハンドラ
        /// </summary>
        event EventHandler<BMxAtsEventArgs> AtsUpdated;
    }
}
