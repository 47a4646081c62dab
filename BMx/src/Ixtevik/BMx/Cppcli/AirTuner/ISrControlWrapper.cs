using System;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
	/// <summary>
	/// 予約情報ラッパーインターフェイス
	/// </summary>
	/// <remarks>
	/// アーサーのライブラリから、このインターフェイスを継承する実体が渡される
	/// </remarks>
	public interface ISrControlWrapper
	{
		/// <summary>
		/// 予約情報を設定する
		/// </summary>
		/// <param name="info">予約情報</param>
		/// <remarks>
		/// 指定した情報を設定します。
		/// </remarks>
		void SetRecordschedule(BMxRecScheduleInfo info);

		/// <summary>
		/// 予約情報を削除する
		/// </summary>
		/// <param name="id">予約情報を示す予約ID</param>
		/// <remarks>
		/// 指定した情報を削除します。
		/// </remarks>
		void DeleteRecordschedule(System.UInt32 id);
		
		/// <summary>
        /// 予約リストをブラウズします。
        /// </summary>
        /// <param name="callback">予約リストを受け取るコールバックのデリゲート</param>
        /// <remarks>
        /// <para>ブラウズのコールバックはBrowseRecShedulesCallbackを使用します。
        /// 予約リストを受け取ると、callback関数を呼び出すので、
        /// その都度callのなかで予約リストを参照して下さい。</para>
        /// <para>予約リストは100件ごとに分割されてcallbackに通知されます。</para>
        /// <para>複数回設定された場合には、設定したすべてのコールバックに通知されます。</para>
        /// </remarks>
		void BrowseRecordSchedules(BrowseRecShedulesCallback callback);
		
		/// <summary>
        /// 予約リストを取得します。
        /// </summary>
		/// <param name="list">予約リスト</param>
        /// <remarks>
        /// <para>予約リストを受信すると取得した件数のレンジを確保し、予約リストを返します。</para>
        /// </remarks>
		void GetRecordScheduleList(out System.Collections.ObjectModel.ReadOnlyCollection<BMxRecScheduleInfo> list);
		
		/// <summary>
        /// 録画中かどうか、録画中なら録画中の電波種別とサービスIDを取得します。
        /// </summary>
        /// <param name="isRecording">true : 録画中 <br/>false : 停止中</param>
        /// <param name="waveType">録画中の電波種別</param>
        /// <param name="serviceId">録画中サービスId</param>
		void GetRecordState(out System.Boolean isRecording, out Ixtevik.BMx.Type.AirTuner.BroadcastTypes waveType, out System.UInt16 serviceId);

		/// <summary>
		/// 予約情報の状態が変更されたことをコールバックする設定を行う.
		/// </summary>
		/// <param name="callback">コールバック</param>
		void SetStateChangeCallback(SrStateChangeCallback callback);
	}

	/// <summary>
	/// 予約情報の状態が変更されたことをコールバックする際のコールバック定義.
	/// </summary>
	public delegate void SrStateChangeCallback();
}
