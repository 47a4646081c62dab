/*
 * Keeps the playback state of one content device behind the IContentsControl contract. Each
 * current value (resource, same-format flag, start position, current time, force-pause, deleted
 * state) is paired with a separate pending field. Disposal is passed on to the DeviceEventHandler
 * base.
 */
using System;
using System.Runtime.ExceptionServices;
using Ixtevik.BMx.Cppcli.Player;
using Ixtevik.BMx.Data;
using Ixtevik.BMx.Data.AirTuner;

/// <summary>
/// コンテンツ制御の実装
/// </summary>
internal sealed partial class PlayerContentsControl : DeviceEventHandler, IContentsControl
{
    /// <summary>最小オフセット</summary>
    public const int MinOffset = -120;
    /// <summary>最大オフセット</summary>
    public const int MaxOffset = 120;
    /// <summary>ステップ幅</summary>
    public const int StepSize = 8;
    /// <summary>ページ幅</summary>
    public const int PageSize = 20;

    private const uint MillisecondsPerSecond = 1000u;

    private static long instanceCount = 0L;

    private uint deletedState;
    private Res currentRes;
    private bool? isSameFormat;
    private uint startPosition;
    private uint currentPosition;
    private CdsObject pendingCds;
    private Res pendingRes;
    private bool? pendingSameFormat;
    private uint pendingStartPosition;
    private TranscodeParameter pendingTranscodeParameter;
    private int stepRate;
    private int playRate;
    private bool isPlaying;
    private bool isPaused;
    private bool isStopping;
    private uint pendingDeletedState;
    private DateTime? currentTime;
    private DateTime? pendingCurrentTime;
    private bool isForcePause;
    private bool pendingForcePause;
    private string objectId;

    private void Initialize()
    {
    }

    internal uint _Deleted
    {
        set
        {
            // The setter writes pendingDeletedState while the getter reads deletedState, so a
            // value just set is not what the getter returns.
            this.pendingDeletedState = value;
        }
        get
        {
            return deletedState;
        }
    }

    /// <summary>
    /// 2つのリソースのメディアフォーマットが同じか判定する.
    /// </summary>
    /// <param name="first">比較元のリソース</param>
    /// <param name="second">比較先のリソース</param>
    /// <returns>同じフォーマットならtrue</returns>
    private bool IsSameFormat(Res first, Res second)
    {
        // Two resources count as the same format only when their DLNA media format values are
        // equal; nothing else about them is compared.
        return first.DlnaMediaFormat == second.DlnaMediaFormat;
    }

    [HandleProcessCorruptedStateExceptions]
    protected sealed override void Dispose(bool disposing)
    {
        // Each branch passes the same disposing flag on to the base class, which decides what
        // cleanup follows.
        if (disposing)
        {
            base.Dispose(true);
        }
        else
        {
            base.Dispose(false);
        }
    }
}
