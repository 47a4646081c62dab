/*
 * Exposes the SDK's content and status queries as managed methods over one native handle: cache,
 * observation, card, scan, tuner and network info, messages, content and playback state. Query
 * methods pass a native record or locals to the SDK, throw through NativeApi.ThrowIfFailed on a
 * failed status, and copy the result into a managed object. The other calls return the raw status
 * for the caller to check. The handle is stored as given and the disposal helpers are empty, so
 * nothing here frees it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using System.Text;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    /// <summary>
    /// BMxAtsCdsCtrlWrapper ラッパークラス
    /// </summary>
    public sealed class CCdsControlWrapper : ICdsControlWrapper, IDisposable
    {
        /// <summary>
        /// CDSCtrlWrapperインスタンスハンドルポインタ
        /// </summary>
        unsafe private CdsControlHandle* weakPtr;

        #region コンストラクタ(ドキュメント参照)
        /// <summary>
        /// クラスコンストラクタ
        /// </summary>
        unsafe internal CCdsControlWrapper(CdsControlHandle* ptr)
        {
            this.weakPtr = ptr;
        }
        #endregion

        #region ICdsControlWrapper メンバ
        unsafe public Boolean IsCacheEnabled()
        {
            // The result does not go through ThrowIfFailed; any nonzero value counts as true.
            // GetSimpleCertifyState works the same way.
            return Cppcli.Common.BMx_Ats_CDS_IsCacheEnabled(this.weakPtr) != 0;
        }

        unsafe public void GenerateCache()
        {
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_CDS_GenerateCache(this.weakPtr));
        }

        /// <summary>
        /// Returns the SDK status rather than throwing. The object ID is converted by
        /// NativeString.ToNative, and the scan type is passed as its integer.
        /// </summary>
        unsafe public int StartObserve(String objectId, BMxAtsScanType type)
        {
            return Cppcli.Common.BMx_Ats_CDS_StartObserve(this.weakPtr, NativeString.ToNative(objectId), (int)type);
        }

        unsafe public int StopObserve(String objectId)
        {
            return Cppcli.Common.BMx_Ats_CDS_StopObserve(this.weakPtr, NativeString.ToNative(objectId));
        }

        unsafe public BMxCardInfo GetCardInfo(Boolean queryDirect)
        {
            CardInfoNative info = new CardInfoNative();
            // queryDirect goes as 1 or 0. The record is a stack local, so BMxCardInfo copies its
            // fields before this method returns.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_CDS_GetCardInfo(this.weakPtr, queryDirect ? 1 : 0, &info));
            return new BMxCardInfo(&info);
        }

        unsafe public BMxAtsScanProgress GetScanInfo(BMxAtsScanType type, Boolean queryDirect)
        {
            int state;
            uint count;
            uint total;
            // The type passed in is stored in the result as given, next to the state, count and
            // total the SDK wrote.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_CDS_GetScanInfo(this.weakPtr, (int)type, queryDirect ? 1 : 0, &state, &count, &total));
            return new BMxAtsScanProgress(type, (BMxAtsScanState)state, count, total);
        }

        unsafe public BMxAtsTunerInfo GetTunerInfo(Boolean queryDirect)
        {
            TunerInfoNative info = new TunerInfoNative();
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_CDS_GetTunerInfo(this.weakPtr, queryDirect ? 1 : 0, &info));
            return new BMxAtsTunerInfo(&info);
        }

        unsafe public BMxAtsNetworkInfoItem GetNetworkInfo(LanType type, Boolean queryDirect, Int32 timeout_sec)
        {
            NetworkInfoItemNative info = new NetworkInfoItemNative();
            // timeout_sec goes to the SDK unchanged. The network record is copied into
            // BMxAtsNetworkInfoItem before it leaves scope.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_CDS_GetNetworkInfo(this.weakPtr, (int)type, queryDirect ? 1 : 0, timeout_sec, &info));
            return new BMxAtsNetworkInfoItem(&info);
        }

        unsafe public Boolean GetSimpleCertifyState()
        {
            return Cppcli.Common.BMx_Ats_CDS_GetSimpleCertifyState(this.weakPtr) != 0;
        }

        /// <summary>
        /// Asks the SDK for the number of messages, then for the messages.
        /// </summary>
        unsafe public BMxMailList GetMessageList(BMxAtsMessageType type, Boolean queryDirect)
        {
            int count;
            // The first call passes no buffer and size 0, so the SDK only reports the count; the
            // second call fills an array of that size.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_CDS_GetMessageList(this.weakPtr, (int)type, queryDirect ? 1 : 0, null, 0, &count));
            NativeMailRecord[] records = new NativeMailRecord[count];
            fixed (NativeMailRecord* first = records)
            {
                NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_CDS_GetMessageList(this.weakPtr, (int)type, queryDirect ? 1 : 0, first, records.Length, &count));
                // Math.Min keeps the reader inside the array if the second call reports more
                // records than the first: 5 then 7 reads only 5. The list is built inside fixed,
                // while the array is pinned. With a count of 0 the array is empty, and fixed
                // yields a null pointer with length 0.
                return new BMxMailList(first, Math.Min(count, records.Length));
            }
        }

        unsafe public int ReadMessage(BMxAtsMessageType type, UInt32 iD, Boolean isRead)
        {
            // Returns the raw status, with isRead sent as 1 or 0. SetProtection, SetPlayingState
            // and DeleteContent below also pass their values straight through and return the
            // status.
            return Cppcli.Common.BMx_Ats_CDS_ReadMessage(this.weakPtr, (int)type, iD, isRead ? 1 : 0);
        }

        unsafe public int SetProtection(UInt32 iD, Boolean isValid)
        {
            return Cppcli.Common.BMx_Ats_CDS_SetProtection(this.weakPtr, iD, isValid ? 1 : 0);
        }

        unsafe public int SetPlayingState(UInt32 iD, ViewingState currentState, UInt32 currentPosition, ViewingState newState, UInt32 newPosition)
        {
            return Cppcli.Common.BMx_Ats_CDS_SetPlayingState(this.weakPtr, iD, (int)currentState, currentPosition, (int)newState, newPosition);
        }

        unsafe public int DeleteContent(UInt32 iD)
        {
            return Cppcli.Common.BMx_Ats_CDS_DeleteContent(this.weakPtr, iD);
        }

        unsafe public int GetFwUpdateState()
        {
            // Returns the SDK's integer result without a status check.
            return Cppcli.Common.BMx_Ats_CDS_GetFwUpdateState(this.weakPtr);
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
            // With disposing true only the managed helper runs, and with false only the native
            // one; both are empty.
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
