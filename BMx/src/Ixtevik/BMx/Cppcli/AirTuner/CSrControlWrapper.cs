/*
 * Wraps the SDK's recording schedule calls and relays the SDK's callbacks to managed delegates.
 * The constructor allocates an unmanaged buffer whose header holds the managed callbacks, and that
 * buffer is passed as the context of every callback registration. Two static thunks are what the
 * SDK actually calls, and they read the delegates back out of the context. Disposal destroys the
 * native object before freeing the buffer, so the buffer outlives every registration that points
 * at it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    /// <summary>
    /// BMxAtsSrCtrlWrapper ラッパークラス
    /// </summary>
    public sealed class CSrControlWrapper : ISrControlWrapper, IDisposable
    {
        /// <summary>
        /// SRCtrlWrapperインスタンスハンドルポインタ
        /// </summary>
        unsafe private SrControlHandle* weakPtr;
        /// <summary>
        /// 自身のGCHandle
        /// </summary>
        private GCHandle gch;
        /// <summary>
        /// ネイティブ側に渡すバッファのポインタ
        /// </summary>
        unsafe SrNativeBuffer* cbPtr;

        /// <summary>
        /// Cdecl tells the marshaller how the native side calls the function pointer made from this
        /// delegate type; the context argument is the buffer given at registration.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void NativeBrowseCallback(UInt32 currentIdx, UInt32 totalCount, NativeRecSchedule* schedule, SrNativeBuffer* context);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void NativeStateChangeCallback(SrNativeBuffer* context);

        /// <summary>
        /// SDK から呼ばれる関数 (they find the managed callbacks in the buffer passed as context)
        /// </summary>
        private static unsafe readonly NativeBrowseCallback browseThunk = CSrControlWrapper.OnBrowse;
        /// <summary>
        /// Static readonly fields keep both delegates reachable for the life of the process, so the
        /// garbage collector never frees them while the SDK holds their function pointers. Being
        /// static, they need no reference to a wrapper and find everything through the context.
        /// </summary>
        private static unsafe readonly NativeStateChangeCallback stateChangeThunk = CSrControlWrapper.OnStateChange;

        #region コンストラクタ(ドキュメント参照)
        /// <summary>
        /// クラスコンストラクタ
        /// </summary>
        unsafe internal CSrControlWrapper(SrControlHandle* ptr)
        {
            this.weakPtr = ptr;
            // Unmanagedのメモリーを確保する
            SrNativeBuffer* buffer = (SrNativeBuffer*)Marshal.AllocHGlobal(sizeof(SrNativeBuffer));
            bool initialized = false;
            try
            {   // 上で確保したメモリーを初期化する
                if (buffer != null)
                {
                    Cppcli.Common.SetClearCallback((SrNativeBufferHeader*)buffer);
                    this.cbPtr = buffer;  // ポインタ保存
                }
                else
                {
                    this.cbPtr = null;
                }
                // The flag is set only after initialisation succeeds. If SetClearCallback throws,
                // the finally block frees the buffer and cbPtr never points at it.
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {   //例外発生の場合は確保したメモリーをMarshalで解放する
                    Marshal.FreeHGlobal((IntPtr)buffer);
                }
            }
        }
        #endregion

        #region ISrControlWrapper メンバ
        unsafe public void SetRecordschedule(BMxRecScheduleInfo info)
        {
            // The enum values are the native codes that BMxRecScheduleInfo maps back.
            NativeRecSchedule schedule = new NativeRecSchedule();
            // Each field is copied into a zeroed native record. Enums and unsigned values are cast
            // to int, and the title, label and keyword are copied with a 256-byte limit.
            schedule.at_id = (int)info.AtId;
            NativeString.Copy(info.Title, schedule.title, 256);
            NativeString.Copy(info.Label, schedule.label, 256);
            schedule.reservation_class = (int)info.Class;
            schedule.desired_priority = (int)info.DesiredPriority;
            schedule.desired_record_quality = (int)info.DesiredRecordQuality;
            schedule.scheduled_event_id = (int)info.ScheduledEventId;
            schedule.scheduled_network_id = (int)info.ScheduledNetworkId;
            schedule.scheduled_transport_stream_id = (int)info.ScheduledTransportStreamId;
            schedule.scheduled_service_id = info.ScheduledServiceId;
            schedule.scheduled_broadcast_type = (int)info.ScheduledBroadcastType;
            // The "s" format gives the sortable pattern yyyy-MM-ddTHH:mm:ss with no fraction or
            // zone, and the invariant culture keeps it independent of the locale.
            NativeString.Copy(info.ScheduledStartDateTime.ToString("s", System.Globalization.CultureInfo.InvariantCulture), schedule.scheduled_start_date_time, 256);
            // The duration is cut to whole seconds, so 90.7 s becomes 90.
            schedule.scheduled_duration_sec = (int)info.ScheduledDuration.TotalSeconds;
            schedule.total_desired_record_count = (int)info.TotalDesiredRecordCount;
            schedule.time_migration = info.TimeMigration ? 1 : 0;
            schedule.schedule_state = (int)info.ScheduleState;
            schedule.current_record_count = (int)info.CurrentRecordCount;
            schedule.fail_record_count = (int)info.FailRecordCount;
            schedule.fail_record_state = (int)info.FailRecordState;
            schedule.repeat_day_of_the_week = (int)info.RepeatDayOfTheWeek;
            NativeString.Copy(info.Keyword, schedule.keyword, 256);
            schedule.genre_code = (int)info.GenreCode;
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_SR_SetRecordSchedule(this.weakPtr, &schedule));
        }

        unsafe public void DeleteRecordschedule(UInt32 id)
        {
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_SR_DeleteRecordSchedule(this.weakPtr, id));
        }

        /// <summary>
        /// The callback joins those set before; the SDK's schedules go to all of them.
        /// </summary>
        unsafe public void BrowseRecordSchedules(BrowseRecShedulesCallback callback)
        {
            // Delegate.Combine appends the new callback to the one already stored. After browsing
            // with A and then with B, each schedule of the second browse goes to both A and B.
            // Stored delegates are only released at disposal.
            Cppcli.Common.SetCallback(&this.cbPtr->header.browseCallback, Delegate.Combine(Cppcli.Common.GetCallback(this.cbPtr->header.browseCallback), callback));
            // The static thunk's pointer and the buffer are passed on every call. The SDK hands
            // the buffer back as context, which is how OnBrowse finds the delegates.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_SR_BrowseRecordSchedules(this.weakPtr, Marshal.GetFunctionPointerForDelegate(CSrControlWrapper.browseThunk), this.cbPtr));
        }

        /// <summary>
        /// Asks the SDK for the number of schedules, then for the schedules.
        /// </summary>
        unsafe public void GetRecordScheduleList(out ReadOnlyCollection<BMxRecScheduleInfo> list)
        {
            int count;
            // Follows the same two-call pattern as GetMessageList, with Math.Min guarding a count
            // that grew. Each BMxRecScheduleInfo is built while the array is pinned, and with 0
            // schedules the result is an empty read-only list.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_SR_GetRecordScheduleList(this.weakPtr, null, 0, &count));
            NativeRecSchedule[] schedules = new NativeRecSchedule[count];
            List<BMxRecScheduleInfo> infos = new List<BMxRecScheduleInfo>();
            fixed (NativeRecSchedule* first = schedules)
            {
                NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_SR_GetRecordScheduleList(this.weakPtr, first, schedules.Length, &count));
                for (int i = 0; i < Math.Min(count, schedules.Length); i++)
                {
                    infos.Add(new BMxRecScheduleInfo(first + i));
                }
            }
            list = new ReadOnlyCollection<BMxRecScheduleInfo>(infos);
        }

        unsafe public void GetRecordState(out Boolean isRecording, out BroadcastTypes waveType, out UInt16 serviceId)
        {
            int recording;
            int type;
            ushort service;
            // isRecording is true for any nonzero value; the type is cast to BroadcastTypes
            // unchecked.
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_SR_GetRecordState(this.weakPtr, &recording, &type, &service));
            isRecording = recording != 0;
            waveType = (BroadcastTypes)type;
            serviceId = service;
        }

        unsafe public void SetStateChangeCallback(SrStateChangeCallback callback)
        {
            // Unlike the browse callback, this replaces the stored delegate instead of combining,
            // so only the latest callback is notified.
            Cppcli.Common.SetCallback(&this.cbPtr->header.stateChangeCallback, callback);
            NativeApi.ThrowIfFailed(Cppcli.Common.BMx_Ats_SR_SetStateChangeCallback(this.weakPtr, Marshal.GetFunctionPointerForDelegate(CSrControlWrapper.stateChangeThunk), this.cbPtr));
        }

        private static unsafe void OnBrowse(UInt32 currentIdx, UInt32 totalCount, NativeRecSchedule* schedule, SrNativeBuffer* context)
        {
            // If no delegate is stored, the call does nothing. Otherwise each schedule the SDK
            // reports is wrapped in a new BMxRecScheduleInfo and passed on with its index and the
            // total.
            BrowseRecShedulesCallback callback = (BrowseRecShedulesCallback)Cppcli.Common.GetCallback(context->header.browseCallback);
            if (callback != null)
            {
                callback(currentIdx, totalCount, new BMxRecScheduleInfo(schedule));
            }
        }

        private static unsafe void OnStateChange(SrNativeBuffer* context)
        {
            SrStateChangeCallback callback = (SrStateChangeCallback)Cppcli.Common.GetCallback(context->header.stateChangeCallback);
            if (callback != null)
            {
                callback();
            }
        }
        #endregion

        #region ネイティブ側のオブジェクトを破棄する(IDisposable ドキュメント参照)
        /// <summary>
        /// ネイティブ側のオブジェクトを破棄する
        /// </summary>
        unsafe private void DisposeNativeObject()
        {
            // Setting weakPtr to null after the destruct call makes a second dispose skip it.
            if (this.weakPtr != null)
            {
                Cppcli.Common.BMx_Ats_SRCtrlWrapper_Destruct(this.weakPtr);  // ネイティブ側で確保したメモリを解放する
                this.weakPtr = null;
            }

            if (gch.IsAllocated)
            {
                gch.Free();
            }
        }

        #endregion

        #region マネージ部のオブジェクトを破棄する(IDisposable ドキュメント参照)
        /// <summary>
        /// マネージ部のオブジェクトを破棄する
        /// </summary>
        unsafe private void DisposeManagedResource()
        {
            // ReleaseCallback runs on the header while the buffer is still allocated, and cbPtr is
            // then nulled so a repeat dispose does nothing.
            if (cbPtr != null)
            {
                Cppcli.Common.ReleaseCallback((SrNativeBufferHeader*)cbPtr);

                Marshal.FreeHGlobal((IntPtr)cbPtr);    // Unmanagedのメモリー解放
                cbPtr = null;
            }
        }
        #endregion

        #region IDisposable メンバ

        #region オブジェクトを破棄する(IDisposableドキュメント参照)
        /// <summary>
        /// オブジェクトを破棄する。
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            // Destroying the native object first means no registration with the SDK still points
            // at the buffer when it is freed. Freeing the buffer first could let a callback read
            // released memory. On the false path the buffer is left allocated.
            if (disposing)
            {
                // ネイティブ側でのクラスインスタンスを先に破棄し、コールバックを止める。
                DisposeNativeObject();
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

        #endregion
    }
}
