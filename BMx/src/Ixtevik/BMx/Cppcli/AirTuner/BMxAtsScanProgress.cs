/*
 * Holds one snapshot of a channel or program scan's progress as returned by
 * CCdsControlWrapper.GetScanInfo: the scan type asked for, the scan state, and the done and
 * planned counts. The internal constructor sets the values once; after that they are only read.
 */
using System;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    #region BMxAtsScanProgress
    public sealed class BMxAtsScanProgress : IDisposable
    {
        // 走査タイプ
        BMxAtsScanType scanType;
        // 走査状態
        BMxAtsScanState scanState;
        // 走査済みの数
        uint progressCount;
        // 走査予定の数(-1:不明)
        uint progressTotal;

        /// <summary>
        /// ProgressTotal is unsigned, so the -1 meaning an unknown total arrives as 4294967295
        /// (UInt32.MaxValue). Callers must compare against that value, not -1.
        /// </summary>
        internal BMxAtsScanProgress(
            BMxAtsScanType _scanType,
            BMxAtsScanState _scanState,
            uint _progressCount,
            uint _progressTotal)
        {
            scanType = _scanType;
            scanState = _scanState;
            progressCount = _progressCount;
            progressTotal = _progressTotal;
        }

        // 走査タイプ
        public BMxAtsScanType ScanType { get { return this.scanType; } }
        // 走査状態
        public BMxAtsScanState ScanState { get { return this.scanState; } }
        // 走査済みの数
        public UInt32 ProgressCount { get { return this.progressCount; } }
        // 走査予定の数(-1:不明)
        public UInt32 ProgressTotal { get { return this.progressTotal; } }
#region IDisposable メンバ

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion

    }
#endregion
}
