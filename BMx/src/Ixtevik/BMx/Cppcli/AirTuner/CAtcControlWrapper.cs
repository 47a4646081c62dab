/*
 * Exposes the native SDK's tuner control calls as managed methods over one native handle: scans,
 * firmware, pairing, logging, remote setting, XMPP account and client IDs. Most calls pass the
 * handle, let the SDK write results into stack buffers or locals, send the status to
 * NativeApi.ThrowIfFailed, and convert the results into strings, byte arrays or the BMxAts types
 * before returning. A few methods return the raw status code for the caller to check instead. The
 * handle is given at construction and never released here, since both disposal helpers are empty.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Text;
using System.Xml.Serialization;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;
using Ixtevik.BMx.Cppcli.AirTuner;


namespace Ixtevik.BMx.Cppcli.AirTuner
{
    /// <summary>
    /// BMxAtsATCCtrlWrapper ラッパークラス
    /// </summary>
    public sealed class CAtcControlWrapper : IAtcControlWrapper, IDisposable
    {
        /// <summary>
        /// ATCCtrlWrapperインスタンスハンドルポインタ
        /// </summary>
        unsafe private AtcControlHandle* weakPtr;

        /// <summary>
        /// クラスコンストラクタ
        /// </summary>
        unsafe internal CAtcControlWrapper(AtcControlHandle* ptr)
        {
            // Stores the pointer without checking it, so a null handle first reaches the SDK on
            // the first call.
            this.weakPtr = ptr;
        }

        #region IAtcControlWrapper メンバ
        /// <summary>
        /// チャンネルスキャンを開始する
        /// </summary>
        unsafe public BMxScanInfo StartChannelScan(BroadcastTypes bType, AreaCode areaCode)
        {
            // Both buffers are TextSize bytes on the stack and vanish when the method returns, so
            // the texts are decoded into a BMxScanInfo first. TextSize is passed to the SDK once
            // as the buffer size.
            sbyte* reportContainerId = stackalloc sbyte[Cppcli.Common.TextSize];
            sbyte* scanId = stackalloc sbyte[Cppcli.Common.TextSize];
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_StartChannelScan(this.weakPtr, (int)bType, (int)areaCode, reportContainerId, scanId, Cppcli.Common.TextSize));
            return new BMxScanInfo(Cppcli.Common.Ptr2Str(reportContainerId, Encoding.UTF8), Cppcli.Common.Ptr2Str(scanId, Encoding.UTF8));
        }

        /// <summary>
        /// Returns the SDK status instead of throwing, so a failed cancel shows only in the return
        /// value. The scan ID is converted by NativeString.ToNative.
        /// </summary>
        unsafe public int CancelChannelScan(String scanID)
        {
            return Cppcli.Common.BMx_Ats_ATC_CancelChannelScan(this.weakPtr, NativeString.ToNative(scanID));
        }

        /// <summary>
        /// EPG取得を開始する
        /// </summary>
        unsafe public BMxScanInfo StartProgramScan()
        {
            sbyte* reportContainerId = stackalloc sbyte[Cppcli.Common.TextSize];
            sbyte* scanId = stackalloc sbyte[Cppcli.Common.TextSize];
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_StartProgramScan(this.weakPtr, reportContainerId, scanId, Cppcli.Common.TextSize));
            return new BMxScanInfo(Cppcli.Common.Ptr2Str(reportContainerId, Encoding.UTF8), Cppcli.Common.Ptr2Str(scanId, Encoding.UTF8));
        }

        unsafe public int CancelProgramScan(String scanID)
        {
            return Cppcli.Common.BMx_Ats_ATC_CancelProgramScan(this.weakPtr, NativeString.ToNative(scanID));
        }

        /// <summary>
        /// Like the cancel calls, returns the raw status code without throwing.
        /// </summary>
        unsafe public int ResetAll()
        {
            return Cppcli.Common.BMx_Ats_ATC_ResetAll(this.weakPtr);
        }

        unsafe public void GetLastChannel(out String objectId)
        {
            sbyte* buffer = stackalloc sbyte[Cppcli.Common.TextSize];
            // ThrowIfFailed runs before decoding, so on failure the exception leaves objectId
            // unassigned.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetLastChannel(this.weakPtr, buffer, Cppcli.Common.TextSize));
            objectId = Cppcli.Common.Ptr2Str(buffer, Encoding.UTF8);
        }

        unsafe public void UpdateFirmware(Byte[] uri)
        {
            // The URI goes to the SDK as raw bytes with their length, so the caller chooses its
            // encoding. A null array throws NullReferenceException at uri.Length before the SDK is
            // called.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_UpdateFirmware(this.weakPtr, uri, uri.Length));
        }

        unsafe public int ExecutePairing(Boolean authentication)
        {
            // The SDK takes integers for flags, so true becomes 1 and false 0; SetTunerSetting
            // maps its two flags the same way and also returns the raw status.
            return Cppcli.Common.BMx_Ats_ATC_ExecutePairing(this.weakPtr, authentication ? 1 : 0);
        }

        unsafe public void FormatDrive()
        {
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_FormatDrive(this.weakPtr));
        }

        unsafe public void SetLoggingLevel(LoggingLevel loggingLevel)
        {
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_SetLoggingLevel(this.weakPtr, (int)loggingLevel));
        }

        unsafe public LoggingLevel GetLoggingLevel()
        {
            int level;
            // The integer is cast to LoggingLevel unchecked, so an undefined level passes through.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetLoggingLevel(this.weakPtr, &level));
            return (LoggingLevel)level;
        }

        /// <summary>
        /// The SDK gives the time as an ISO 8601 text.
        /// </summary>
        unsafe public DateTime GetSystemTime()
        {
            sbyte* buffer = stackalloc sbyte[Cppcli.Common.TextSize];
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetSystemTime(this.weakPtr, buffer, Cppcli.Common.TextSize));
            // Parsing with the invariant culture keeps the result independent of the machine's
            // locale. RoundtripKind makes a trailing Z give a UTC DateTime, and text without a
            // zone gives one of unspecified kind. Text that can't be parsed throws
            // FormatException.
            return DateTime.Parse(Cppcli.Common.Ptr2Str(buffer, Encoding.UTF8), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
        }

        unsafe public void SetRemoteSetting(BMxAtsCloudTunerRemoteSetting param)
        {
            // The new record starts zeroed, so a text shorter than the 280-byte limit leaves the
            // rest of its field zero.
            CloudTunerRemoteSettingNative setting = new CloudTunerRemoteSettingNative();
            setting.type_mask = param.TypeMask;
            NativeString.Copy(param.UdpStatic, setting.udp_static, 280);
            NativeString.Copy(param.TcpStatic, setting.tcp_static, 280);
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_SetRemoteSetting(this.weakPtr, &setting));
        }

        unsafe public BMxAtsCloudTunerRemoteSetting GetRemoteSetting()
        {
            CloudTunerRemoteSettingNative setting = new CloudTunerRemoteSettingNative();
            // The record is a stack local, so the BMxAtsCloudTunerRemoteSetting constructor copies
            // everything out of it before this method returns.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetRemoteSetting(this.weakPtr, &setting));
            return new BMxAtsCloudTunerRemoteSetting(&setting);
        }

        unsafe public BMxAtsCloudTunerXmppAccontInfo GetXmppAccount()
        {
            CloudTunerXmppAccountNative account = new CloudTunerXmppAccountNative();
            // Same pattern: the account texts become managed strings before the local record goes
            // out of scope.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetXmppAccount(this.weakPtr, &account));
            return new BMxAtsCloudTunerXmppAccontInfo(&account);
        }

        unsafe public void GetStateVersatile(out String objectId_lastChannel, out String objectId_currentRecordChannel, out StorageState storageState, out String fwVersion)
        {
            sbyte* lastChannel = stackalloc sbyte[Cppcli.Common.TextSize];
            sbyte* currentRecordChannel = stackalloc sbyte[Cppcli.Common.TextSize];
            sbyte* version = stackalloc sbyte[Cppcli.Common.TextSize];
            int state;
            // One call fills three text buffers and the state integer. All three texts are decoded
            // before the stack buffers are released, and the state is cast to StorageState
            // unchecked.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetStateVersatile(this.weakPtr, lastChannel, currentRecordChannel, &state, version, Cppcli.Common.TextSize));
            objectId_lastChannel = Cppcli.Common.Ptr2Str(lastChannel, Encoding.UTF8);
            objectId_currentRecordChannel = Cppcli.Common.Ptr2Str(currentRecordChannel, Encoding.UTF8);
            storageState = (StorageState)state;
            fwVersion = Cppcli.Common.Ptr2Str(version, Encoding.UTF8);
        }

        unsafe public int SetTunerSetting(Boolean attenuator, Boolean powerSupply)
        {
            return Cppcli.Common.BMx_Ats_ATC_SetTunerSetting(this.weakPtr, attenuator ? 1 : 0, powerSupply ? 1 : 0);
        }

        unsafe public void RegistClientID(Byte[] clid, out Boolean res, out UInt32 clnum)
        {
            int registrable;
            uint count;
            // The SDK reports through two integers: a nonzero registrable value becomes true, and
            // the count is passed on unchanged. VerifyClientID follows the same steps.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_RegistClientID(this.weakPtr, clid, clid.Length, &registrable, &count));
            res = registrable != 0;
            clnum = count;
        }

        unsafe public Byte[] GetTunerString(Byte[] clid)
        {
            byte* buffer = stackalloc byte[Cppcli.Common.BytesSize];
            // length goes in as the buffer capacity (BytesSize) and comes back as the number of
            // bytes the SDK wrote. ToArray copies that many bytes into a new managed array, which
            // outlives the stack buffer.
            int length = Cppcli.Common.BytesSize;
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetTunerString(this.weakPtr, clid, clid.Length, buffer, &length));
            return Cppcli.Common.ToArray(buffer, length);
        }

        unsafe public void VerifyClientID(Byte[] clid, out Boolean res, out UInt32 clnum)
        {
            int registrable;
            uint count;
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_VerifyClientID(this.weakPtr, clid, clid.Length, &registrable, &count));
            res = registrable != 0;
            clnum = count;
        }

        unsafe public void GetRemoteLimit(Byte[] clid, out Byte[] date, out Byte[] remaining)
        {
            byte* dateBuffer = stackalloc byte[Cppcli.Common.BytesSize];
            byte* remainingBuffer = stackalloc byte[Cppcli.Common.BytesSize];
            // Each output buffer has its own length, set to BytesSize before the call and read
            // back afterwards.
            int dateLength = Cppcli.Common.BytesSize;
            int remainingLength = Cppcli.Common.BytesSize;
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_GetRemoteLimit(this.weakPtr, clid, clid.Length, dateBuffer, &dateLength, remainingBuffer, &remainingLength));
            date = Cppcli.Common.ToArray(dateBuffer, dateLength);
            remaining = Cppcli.Common.ToArray(remainingBuffer, remainingLength);
        }

        unsafe public void DeleteClientID(Byte[] clid)
        {
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_DeleteClientID(this.weakPtr, clid, clid.Length));
        }

        unsafe public void ResetClientID()
        {
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_ResetClientID(this.weakPtr));
        }

        unsafe public Byte[] EncryptClientID(Byte[] clid, Byte[] tunerString)
        {
            byte* buffer = stackalloc byte[Cppcli.Common.BytesSize];
            int length = Cppcli.Common.BytesSize;
            // Uses the same in-out length as GetTunerString, and each input array is sent with its
            // own length.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_ATC_EncryptClientID(this.weakPtr, clid, clid.Length, tunerString, tunerString.Length, buffer, &length));
            return Cppcli.Common.ToArray(buffer, length);
        }
        #endregion

        #region IDisposable メンバ

        #region オブジェクトを破棄する(IDisposableドキュメント参照)
        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing true only DisposeManagedResource runs, and DisposeNativeObject runs
            // only on the false path. Both are empty, so neither path releases the handle.
            if (disposing)
            {
                DisposeManagedResource();   // マネージ部でnewされたオブジェクトを破棄。
            }
            else
            {
                // ネイティブ側でのクラスインスタンスを破棄。
                DisposeNativeObject();
            }
        }
        #endregion

        #region オブジェクトを破棄する(IDisposable ドキュメント)
        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region マネージ部のオブジェクトを破棄する(IDisposable ドキュメント参照)
        /// <summary>
        /// マネージ部のオブジェクトを破棄する
        /// </summary>
        private void DisposeManagedResource()
        {
        }
        #endregion

        #region ネイティブ側のオブジェクトを破棄する(IDisposable ドキュメント参照)
        unsafe private void DisposeNativeObject()
        {
        }
        #endregion

        #endregion
    }
}
