/*
 * Binds the ATC, CDS and SR entry points of the native SDK and supplies the conversions and
 * callback bookkeeping that the ATS wrappers build on. Each entry point takes the handle of one
 * sub-control first. Most return a NativeStatus, but some return a bare int, which
 * NativeApi.ThrowIfFailed cannot take without a cast. Text outputs are decoded with Ptr2Str, and
 * byte outputs are copied out with ToArray. SR callbacks live as GCHandles in an
 * SrNativeBufferHeader, which is cleared with SetClearCallback, filled through SetCallback, read
 * with GetCallback and emptied with ReleaseCallback.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Ixtevik.BMx.Cppcli
{
    /// <summary>
    /// ATC, CDS and SR control entry points of the native SDK, and the helpers the ATS wrappers
    /// share. Text outputs are caller buffers of TextSize bytes, byte outputs caller buffers whose
    /// capacity goes in and whose length comes out through the length pointer.
    /// </summary>
    internal static unsafe class Common
    {
        /// <summary>
        /// Taken from NativeMethods, so these declarations and the finder and device ones bind to
        /// one and the same native library.
        /// </summary>
        private const string Library = NativeMethods.Library;
        private const CallingConvention Cdecl = CallingConvention.Cdecl;

        /// <summary>
        /// テキスト出力バッファのサイズ
        /// </summary>
        internal const int TextSize = 256;

        /// <summary>
        /// バイト列出力バッファのサイズ
        /// </summary>
        internal const int BytesSize = 1024;

        #region ATC
        /// <summary>
        /// Both texts are outputs written into caller buffers. The single size argument caps each
        /// of them, so both buffers must be at least size bytes, which is TextSize by the class's
        /// convention.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_StartChannelScan(AtcControlHandle* atc, int broadcastType, int areaCode, sbyte* reportContainerId, sbyte* scanId, int size);

        /// <summary>
        /// Unlike the start call, the scan id goes in as a managed byte array, and the result is a
        /// plain int rather than a NativeStatus.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_ATC_CancelChannelScan(AtcControlHandle* atc, byte[] scanId);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_StartProgramScan(AtcControlHandle* atc, sbyte* reportContainerId, sbyte* scanId, int size);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_ATC_CancelProgramScan(AtcControlHandle* atc, byte[] scanId);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_ATC_ResetAll(AtcControlHandle* atc);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetLastChannel(AtcControlHandle* atc, sbyte* objectId, int size);

        /// <summary>
        /// The URI goes in as bytes with an explicit length, so the count travels with the bytes.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_UpdateFirmware(AtcControlHandle* atc, byte[] uri, int length);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_ATC_ExecutePairing(AtcControlHandle* atc, int authentication);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_FormatDrive(AtcControlHandle* atc);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_SetLoggingLevel(AtcControlHandle* atc, int level);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetLoggingLevel(AtcControlHandle* atc, int* level);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetSystemTime(AtcControlHandle* atc, sbyte* time, int size);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_SetRemoteSetting(AtcControlHandle* atc, CloudTunerRemoteSettingNative* setting);

        /// <summary>
        /// Fills a caller-owned CloudTunerRemoteSettingNative, the same layout that the set call
        /// reads.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetRemoteSetting(AtcControlHandle* atc, CloudTunerRemoteSettingNative* setting);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetXmppAccount(AtcControlHandle* atc, CloudTunerXmppAccountNative* account);

        /// <summary>
        /// Three text outputs share the one size argument, so each of the three buffers needs at
        /// least size bytes. The storage state comes back separately as an int.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetStateVersatile(AtcControlHandle* atc, sbyte* lastChannel, sbyte* currentRecordChannel, int* storageState, sbyte* fwVersion, int size);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_ATC_SetTunerSetting(AtcControlHandle* atc, int attenuator, int powerSupply);

        /// <summary>
        /// res and clnum are outputs, and the client id goes in as bytes with its length.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_RegistClientID(AtcControlHandle* atc, byte[] clid, int length, int* res, uint* clnum);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_VerifyClientID(AtcControlHandle* atc, byte[] clid, int length, int* res, uint* clnum);

        /// <summary>
        /// tunerStringLength carries the buffer capacity in and the written length out, per the
        /// class's byte-output rule. Copy exactly that many bytes with ToArray.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetTunerString(AtcControlHandle* atc, byte[] clid, int length, byte* tunerString, int* tunerStringLength);

        /// <summary>
        /// There are two byte outputs, each with its own pointer that takes the capacity in and
        /// gives the length out. Both lengths must therefore be set separately before every call.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_GetRemoteLimit(AtcControlHandle* atc, byte[] clid, int length, byte* date, int* dateLength, byte* remaining, int* remainingLength);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_DeleteClientID(AtcControlHandle* atc, byte[] clid, int length);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_ResetClientID(AtcControlHandle* atc);

        /// <summary>
        /// Takes the client id and the tuner string as inputs with their lengths and writes the
        /// result to encrypted. Its length pointer follows the same in-out rule, with BytesSize as
        /// the class's byte-buffer capacity.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_ATC_EncryptClientID(AtcControlHandle* atc, byte[] clid, int length, byte[] tunerString, int tunerStringLength, byte* encrypted, int* encryptedLength);
        #endregion

        #region CDS
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_IsCacheEnabled(CdsControlHandle* cds);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_CDS_GenerateCache(CdsControlHandle* cds);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_StartObserve(CdsControlHandle* cds, byte[] objectId, int scanType);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_StopObserve(CdsControlHandle* cds, byte[] objectId);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_CDS_GetCardInfo(CdsControlHandle* cds, int queryDirect, CardInfoNative* info);

        /// <summary>
        /// Gives three outputs: the scan state and a progress pair, progressCount out of
        /// progressTotal.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_CDS_GetScanInfo(CdsControlHandle* cds, int scanType, int queryDirect, int* scanState, uint* progressCount, uint* progressTotal);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_CDS_GetTunerInfo(CdsControlHandle* cds, int queryDirect, TunerInfoNative* info);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_CDS_GetNetworkInfo(CdsControlHandle* cds, int lanType, int queryDirect, int timeoutSec, NetworkInfoItemNative* info);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_GetSimpleCertifyState(CdsControlHandle* cds);

        /// <summary>
        /// Writes the number of messages to count and fills at most capacity records.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_CDS_GetMessageList(CdsControlHandle* cds, int messageType, int queryDirect, NativeMailRecord* records, int capacity, int* count);

        /// <summary>
        /// Contents are addressed by a uint id here, not by the text object id of CdsObject.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_ReadMessage(CdsControlHandle* cds, int messageType, uint id, int isRead);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_SetProtection(CdsControlHandle* cds, uint id, int isValid);

        /// <summary>
        /// The current state and position are sent along with the new ones, so the caller has to
        /// know the content's present state, not only the state it should take.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_SetPlayingState(CdsControlHandle* cds, uint id, int currentState, uint currentPosition, int newState, uint newPosition);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_DeleteContent(CdsControlHandle* cds, uint id);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern int BMx_Ats_CDS_GetFwUpdateState(CdsControlHandle* cds);
        #endregion

        #region SR
        /// <summary>
        /// The schedule goes in as one NativeRecSchedule that the caller fills, while the delete
        /// call below takes only its uint id.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_SR_SetRecordSchedule(SrControlHandle* sr, NativeRecSchedule* schedule);

        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_SR_DeleteRecordSchedule(SrControlHandle* sr, uint id);

        /// <summary>
        /// Calls callback(currentIdx, totalCount, NativeRecSchedule*, context) for every schedule.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_SR_BrowseRecordSchedules(SrControlHandle* sr, IntPtr callback, SrNativeBuffer* context);

        /// <summary>
        /// Writes the number of schedules to count and fills at most capacity records.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_SR_GetRecordScheduleList(SrControlHandle* sr, NativeRecSchedule* schedules, int capacity, int* count);

        /// <summary>
        /// Gives three outputs. The service id is a ushort, so it holds 0 to 65535: a managed value
        /// such as 101 fits, while one above 65535 cannot be represented.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_SR_GetRecordState(SrControlHandle* sr, int* isRecording, int* broadcastType, ushort* serviceId);

        /// <summary>
        /// Registers callback(context) for schedule state changes.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern NativeStatus BMx_Ats_SR_SetStateChangeCallback(SrControlHandle* sr, IntPtr callback, SrNativeBuffer* context);

        /// <summary>
        /// Drops the SR control's callbacks; the handle stays owned by the ATS control.
        /// </summary>
        [DllImport(Library, CallingConvention = Cdecl)]
        internal static extern void BMx_Ats_SRCtrlWrapper_Destruct(SrControlHandle* sr);
        #endregion

        #region Helpers
        /// <summary>
        /// Forwards to NativeString.ToManagedString, which reads up to the first zero byte. A null
        /// pointer gives null, and the caller picks the encoding.
        /// </summary>
        internal static string Ptr2Str(sbyte* text, Encoding encoding)
        {
            return NativeString.ToManagedString(text, encoding);
        }

        /// <summary>
        /// The UTF-8 bytes of a text; null stays null.
        /// </summary>
        internal static byte[] Utf8toHexArray(string text)
        {
            // No terminating zero is added, unlike NativeString.ToNative: "abc" gives 3 bytes here
            // and 4 there. This suits the calls that take an explicit length.
            return text == null ? null : Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Copies length bytes of a native output buffer.
        /// </summary>
        internal static byte[] ToArray(byte* buffer, int length)
        {
            // A length of 0 gives an empty array. A negative length throws here before any copy,
            // and the buffer must hold at least length bytes.
            byte[] bytes = new byte[length];
            Marshal.Copy((IntPtr)buffer, bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// Starts a callback buffer with no callbacks.
        /// </summary>
        internal static void SetClearCallback(SrNativeBufferHeader* header)
        {
            // Must run on a new header before SetCallback, because SetCallback frees any non-zero
            // slot as a GCHandle. An uncleared slot would be taken for a handle.
            header->browseCallback = IntPtr.Zero;
            header->stateChangeCallback = IntPtr.Zero;
        }

        /// <summary>
        /// Frees the callbacks that the buffer carries and clears them.
        /// </summary>
        internal static void ReleaseCallback(SrNativeBufferHeader* header)
        {
            // Passing null frees each held handle and zeroes its slot, so a second call finds
            // zeros and does nothing.
            Common.SetCallback(&header->browseCallback, null);
            Common.SetCallback(&header->stateChangeCallback, null);
        }

        /// <summary>
        /// Replaces the callback held in a header slot (a GCHandle as IntPtr) with callback, freeing
        /// the old one; null leaves the slot zero.
        /// </summary>
        internal static void SetCallback(IntPtr* slot, Delegate callback)
        {
            if (*slot != IntPtr.Zero)
            {
                // Freeing the old handle lets the replaced delegate be collected. Without this
                // step, each replacement would keep one delegate alive.
                GCHandle.FromIntPtr(*slot).Free();
            }
            *slot = callback == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        }

        /// <summary>
        /// The callback held in a header slot, or null.
        /// </summary>
        internal static Delegate GetCallback(IntPtr slot)
        {
            // The slot must come from SetCallback. Target is cast back to Delegate, and the caller
            // casts it further to the delegate type it stored.
            return slot == IntPtr.Zero ? null : (Delegate)GCHandle.FromIntPtr(slot).Target;
        }
        #endregion
    }
}
