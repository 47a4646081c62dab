using System;

namespace Ixtevik.BMx.Cppcli.Player
{
    /// <summary>
    /// 出力系制御インターフェース
    /// </summary>
    /// <remarks>
    /// <para>以下の処理の詳細を出力系制御(IOutputControl)に定義する.</para>
    /// <para>・現在出力中の番組の表示位置取得</para>
    /// <para>・ワイドモード取得</para>
    /// <para>・ワイドモード設定</para>
    /// <para>・出力映像情報取得</para>
    /// </remarks>
    public interface IOutputControl
    {
        /// <summary>
        /// 音声出力パラメータの取得.
        /// </summary>
        /// <returns>音声出力パラメータ</returns>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Data.Player.AudioOutputParameter GetAudioOutputParameter();

        /// <summary>
        /// 音声出力パラメータの設定.
        /// </summary>
        /// <param name="parameter">音声出力パラメータ</param>
        /// <exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        /// <remarks>
        /// <para>通知イベント: ConfigUpdatedEventArgs</para>
        /// <para>　通知理由: <see cref="ConfigUpdatedEventArgs.Reason"/>＝<see cref="AudioOutputParameterChanged"/></para>
        /// </remarks>
        void SetAudioOutputParameter(Data.Player.AudioOutputParameter parameter);

        /// <summary>
        /// 音声デコードパラメータの取得.
        /// </summary>
        /// <returns>音声デコードパラメータ</returns>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Data.Player.AudioDecodeParameter GetAudioDecodeParameter();

        /// <summary>
        /// 音声デコードパラメータの設定.
        /// </summary>
        /// <param name="parameter">>音声デコードパラメータ</param>
        /// <exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        /// <remarks>
        /// <para>通知イベント: ConfigUpdatedEventArgs</para>
        /// <para>　通知理由: <see cref="ConfigUpdatedEventArgs.Reason"/>＝<see cref="AudioDecodeParameterChanged"/></para>
        /// </remarks>
        void SetAudioDecodeParameter(Data.Player.AudioDecodeParameter parameter);

        /// <summary>現在出力中のコンテンツの音声情報を取得する.</summary>
        /// <param name="channel">サラウンド音声の出力チャンネル数</param>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        void GetSourceAudioInfo(out Type.Player.AudioChannel channel);

        /// <summary>
        /// 現在出力中の番組の表示位置を取得.
        ///</summary>
        ///<returns>指定デバイスで出力中のオーディオビジュアル番組の表示エリアで描画中の動画部分の座標と大きさ</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        System.Drawing.Rectangle GetVideoOutputPosition();

        /// <summary>
        /// オーバースキャンレベルの取得.
        /// </summary>
        /// <returns>指定デバイスのオーバースキャンレベル(0～100)</returns>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        int GetOverScan();

        /// <summary>
        /// オーバースキャンレベルの設定.
        ///</summary>
        /// <param name="overScan">0～100（小さい値になるほどオーバースキャンを縮小する)</param>
        ///<exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        ///<exception cref="NotSupportedException">製品がサポートしない場合</exception>
        ///<remarks>
        ///<para>通知イベント: ConfigUpdatedEventArgs</para>
        ///<para>　通知理由: <see cref="ConfigUpdatedEventArgs.Reason"/>＝<see cref="OverScanLevelChanged"/></para>
        ///</remarks>
        void SetOverScan(int overScan);

        /// <summary>
        /// ワイドモードの取得.
        ///</summary>
        ///<returns>現在設定さされている、出力映像に対するワイドモードの設定</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Type.Player.VideoWideMode GetVideoWideMode();

        /// <summary>
        /// ワイドモードの設定.
        /// </summary>
        /// <param name="wideMode">ワイドモード</param>
        /// <exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        /// <exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        /// <exception cref="NotSupportedException">製品がサポートしない場合</exception>
        /// <remarks>
        /// <para>通知イベント: ConfigUpdatedEventArgs</para>
        /// <para>　通知理由: <see cref="ConfigUpdatedEventArgs.Reason"/>＝<see cref="VideoWideModeChanged"/></para>
        /// </remarks>
        void SetVideoWideMode(Type.Player.VideoWideMode wideMode);

        /// <summary>
        /// 現在出力中のコンテンツの映像情報を取得する.
        /// </summary>
        /// <param name="ratio">映像アスペクト比</param>
        /// <param name="sourceWidth">映像の横解像度（これから再生する映像が起動直後などで不定の時は、0。）</param>
        /// <param name="sourceHeight">映像の縦解像度（これから再生する映像が起動直後などで不定の時は、0。）</param>
        void GetSourceVideoInfo(out Type.Player.AspectRatio ratio, out UInt32 sourceWidth, out UInt32 sourceHeight);

        /// <summary>
        /// 映像出力条件変更時にリペイントさせます。
        /// </summary>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        void RepaintVideo();

        /// <summary>
        /// 視聴制限時間延長.
        /// </summary>
        /// <param name="password">4桁のパスワード</param>
        ///<exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        void SuspendParentalControl(uint password);


        /// <summary>
        /// 現在設定されている字幕を取得する.
        ///</summary>
        ///<returns>現在出力中のコンテンツの字幕</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Data.Player.CaptionParameter GetSubtitle();

        /// <summary>
        /// コンテンツが含む字幕のうち、アプリケーションが出力する字幕(Subtitle)を設定する.
        ///</summary>
        ///<param name="parameter">出力する字幕のパラメータ</param>
        ///<exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        ///<exception cref="NotSupportedException">動画系の字幕等、製品がサポートしない場合</exception>
        void SetSubtitle(Data.Player.CaptionParameter parameter);

        /// <summary>
        /// 現在出力中のコンテンツが含む字幕のうち、選択可能な言語について返却する.
        ///</summary>
        ///<returns>出力中のコンテンツが含む字幕のうち、選択可能な言語のリスト</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Data.Player.CaptionLanguage[] GetSelectableSubtitleList();

        /// <summary>
        /// 現在設定されている文字スーパーを取得する.
        ///</summary>
        ///<returns>現在出力中のコンテンツの文字スーパー</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Data.Player.CaptionParameter GetTextSuper();

        /// <summary>
        /// コンテンツが含む字幕のうち、アプリケーションが出力する文字スーパ(JimakuTelop)を設定する.
        ///</summary>
        ///<param name="parameter">出力する文字スーパのパラメータ</param>
        ///<exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        ///<exception cref="NotSupportedException">動画系の字幕等、製品がサポートしない場合</exception>
        void SetTextSuper(Data.Player.CaptionParameter parameter);

        /// <summary>
        /// 現在出力中のコンテンツが含む字幕のうち、選択可能な言語について返却する.
        ///</summary>
        ///<returns>出力中のコンテンツが含む文字スーパーのうち、選択可能な言語のリスト</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Data.Player.CaptionLanguage[] GetSelectableTextSuperList();

        /// <summary>
        /// 放送やコンテンツが含む主映像のを切り替えるためのコンポーネントタグを設定する.
        /// </summary>
        /// <param name="componentTag">コンポーネントタグ</param>
        ///<exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        ///<exception cref="NotSupportedException">主映像の切り替えができないコンテンツの場合</exception>
        void SetVideoComponent(byte componentTag);

        /// <summary>
        /// 現在選択可能なコンポーネントタグをの配列を返す.
        /// </summary>
        /// <returns>コンポーネントタグの配列</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        Data.Player.AudioComponent[] GetAudioComponentList();

        /// <summary>
        /// 放送やコンテンツが含む主音声のを切り替えるためのコンポーネントタグを設定する.
        /// </summary>
        /// <param name="componentTag">コンポーネントタグ</param>
        ///<exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        ///<exception cref="NotSupportedException">主音声の切り替えができないコンテンツの場合</exception>
        void SetAudioComponent(byte componentTag);

        /// <summary>
        /// デュアルモノ音声の切り替え.
        ///</summary>
        ///<param name="dualMono">デュアルモノ音声切り替えの種類</param>
        ///<exception cref="NotSupportedException">コンテンツがデュアルモノ信号をもっていない場合</exception>
        ///<exception cref="NotSupportedException">主音声の切り替えができないコンテンツの場合</exception>
        ///<exception cref="NotSupportedException">指定した値が不正な場合</exception>
        ///<exception cref="IllegalStateException">主音声の切り替えができないコンテンツの場合</exception>
        void SetDualMono(Type.Player.DualMono dualMono);

        /// <summary>
        ///  デュアルモノ出力の取得
        /// </summary>
        /// <returns>現在の主音声出力状態</returns>
        Type.Player.DualMono GetDualMono();

        /// <summary>
        /// DXVAの有効無効を設定する.
        /// </summary>
        /// <param name="dxvaMode">DXVAモード</param>
        ///<exception cref="ArgumentException">指定したパラメータが無効な場合</exception>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        ///<exception cref="NotSupportedException">製品がサポートしない場合</exception>
        ///<remarks>
        ///<para>通知イベント: ConfigUpdatedEventArgs</para>
        ///<para>　通知理由: <see cref="ConfigUpdatedEventArgs.Reason"/>＝<see cref="D9Ex_DxvaModeChanged"/> または <see cref="D9Ex_DxvaModeChanged"/></para>
        ///</remarks>
        void SetDxvaMode(Ixtevik.BMx.Type.Player.DxvaMode dxvaMode);

        /// <summary>
        /// DXVAの有効無効を取得する.
        /// </summary>
        /// <returns>DXVAモード</returns>
        ///<exception cref="IllegalStateException">MediaClientの状態が不正な場合</exception>
        ///<exception cref="NotSupportedException">製品がサポートしない場合</exception>
        Ixtevik.BMx.Type.Player.DxvaMode GetDxvaMode();

    }
}
