using System;

namespace Ixtevik.BMx.Cppcli.Player
{
    /// <summary>
    /// コンテンツ制御インターフェース
    /// </summary>
    /// <remarks>
    /// <para>以下の処理の詳細をコンテンツ制御(IContentsControl)に定義する.</para>
    /// <para>・コンテンツ再生</para>
    /// <para>・ポーズ（要求）</para>
    /// <para>・コンテンツ停止</para>
    /// <para>・現在再生位置の取得</para>
    /// <para>・指定位置へシーク</para>
    /// <para>・再生速度設定</para>
    /// </remarks>
    public interface IContentsControl
    {
        /// <summary>
        /// プレビュー開始.
        /// </summary>
        /// <param name="cds">コンテンツのメタデータ</param>
        /// <param name="res">コンテンツの実体情報</param>
        /// <param name="startPosition">プレビューを開始する再生位置</param>
        /// <param name="parameter">プレビュー中のトランスコードに与えるパラメータ（時刻による番組停止機能が無効化される）</param>
        /// <param name="currentTime">実行時刻（指定した場合、Duration=0 なコンテンツを含む場合、その地点での録画中のものを再生する）</param>
        /// <param name="isForcePause">一時停止状態で再生するか</param>
        /// <exception cref="ArgumentException">指定したパラメータが無効である場合</exception>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        /// <exception cref="CommunicationLostException">ローカルMessageManager と Messagemanager との通信断が発生して正常処理が出来なかった場合。</exception>
        /// <remarks>
        /// <para>再生状態: 再生終了 or 再生停止 → プレビュー</para>
        /// </remarks>
        void StartPreview(Data.CdsObject cds, Data.Res res, uint startPosition, Data.AirTuner.TranscodeParameter parameter, Nullable<DateTime> currentTime, bool isForcePause);

        /// <summary>
        /// 再生停止.
        /// </summary>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        /// <exception cref="CommunicationLostException">ローカルMessageManager と Messagemanager との通信断が発生して正常処理が出来なかった場合。</exception>
        /// <remarks>
        /// <para>再生状態: 再生中 or プレビュー（・一時停止 or シーク） → 再生停止（・再生 or プレビュー）</para>
        /// </remarks>
        void StopPreview();

        /// <summary>
        /// 現在再生位置の取得.
        /// </summary>
        /// <param name="currentPosition">現在位置（ミリ秒）</param>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        void GetPlaytimeInfo(out uint currentPosition);

        /// <summary>
        /// 現在再生位置の設定.
        /// </summary>
        /// <param name="currentPositionInMs">現在位置（ミリ秒）</param>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        void SetCurrentPosition(uint currentPositionInMs);

        /// <summary>逐次送りの単位を取得する.</summary>
        /// <returns>逐次送りの単位（ミリ秒）</returns>
        /// <para>再生状態: 一時停止中</para>
        int GetStepRate();

        /// <summary>逐次送りの単位を設定する.</summary>
        /// <param name="rate">逐次送りの単位（ミリ秒）</param>
        /// <para>再生状態: 一時停止中</para>
        void SetStepRate(int rate);

        /// <summary>再生速度を取得する.</summary>
        /// <returns>再生速度（%）</returns>
        /// <para>再生状態: 再生 or プレビュー</para>
        int GetPlayRate();

        /// <summary>現在出力中のコンテンツの再生速度を設定する.</summary>
        /// <param name="rate">再生速度（%）</param>
        /// <para>再生状態: 再生 or プレビュー</para>
        void SetPlayRate(int rate);

        /// <summary>現在出力中のコンテンツの再生時間を変更する.</summary>
        /// <param name="duration">コンテンツの再生時間</param>
        /// <param name="autoProgress">進行するか</param>
        void ChangeDuration(TimeSpan duration, bool autoProgress);
    }
}
