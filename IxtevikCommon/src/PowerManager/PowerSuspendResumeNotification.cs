namespace Ixtevik.Common.PowerManager
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Raises events from the native suspend/resume callback while registered. Start registers;
    /// Stop and Dispose unregister. Handlers run inside that callback.
    /// </summary>
    public class PowerSuspendResumeNotification : IDisposable
    {
        /// <summary>
        /// コールバック呼出し時のパラメータ情報の種別
        /// </summary>
        private const Int32 DEVICE_NOTIFY_CALLBACK = 2;

        /// <summary>
        /// 成功時のリターンコード
        /// </summary>
        private const UInt32 ERROR_SUCCESS = 0x0;

        /// <summary>
        /// Posted when the power status has changed.
        /// </summary>
        private const Int32 PBT_APMPOWERSTATUSCHANGE = 10;
         
        /// <summary>
        /// Operation is resuming automatically from a low-power state.
        /// This message is sent every time the system resumes.
        /// </summary>
        private const Int32 PBT_APMRESUMEAUTOMATIC = 0x12;

        /// <summary>
        /// Operation is resuming from a low-power state.
        /// This message is sent after PBT_APMRESUMEAUTOMATIC if the resume is triggered by user input, such as pressing a key.
        /// </summary>
        private const Int32 PBT_APMRESUMESUSPEND = 0x7;
        
        /// <summary>
        /// System is suspending operation.
        /// </summary>
        private const Int32 PBT_APMSUSPEND = 0x4;
        
        /// <summary>
        /// A power setting change event has been received. 
        /// </summary>
        private const Int32 PBT_POWERSETTINGCHANGE = 0x8013;

        #region DLL Imports

        /// <summary>
        /// Returns a Win32 error code rather than a bool; 0 (ERROR_SUCCESS) means registered.
        /// </summary>
        [DllImport("Powrprof.dll", SetLastError = true)]
        public static extern UInt32 PowerRegisterSuspendResumeNotification(
            [In] UInt32 flags,
            [In] ref DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS receipient,
            [In, Out] ref IntPtr registrationHandle
            );

        [DllImport("Powrprof.dll", SetLastError = true)]
        public static extern UInt32 PowerUnregisterSuspendResumeNotification(
            [In] IntPtr registrationHandle
            );

        #endregion

        #region Private変数

        /// <summary>
        /// 参照ハンドル
        /// </summary>
        private IntPtr registrationHandle_ = IntPtr.Zero;

        /// <summary>
        /// ネイティブコード解放禁止
        /// </summary>
        private GCHandle delegateHandle_;

        /// <summary>
        /// Win32コールバック処理関数
        /// </summary>
        private DeviceNotifyCallbackRoutine nativeCallback_;

        #endregion

        #region イベント

        /// <summary>
        /// Posted when the power status has changed.
        /// </summary>
        public event EventHandler ApmPowerStatusChange = delegate { };

        /// <summary>
        /// Operation is resuming automatically from a low-power state.
        /// This message is sent every time the system resumes.
        /// </summary>
        public event EventHandler ApmResumeAutomatic = delegate { };

        /// <summary>
        /// Operation is resuming from a low-power state.
        /// This message is sent after PBT_APMRESUMEAUTOMATIC if the resume is triggered by user input, such as pressing a key.
        /// </summary>
        public event EventHandler ApmResumeSuspend = delegate { };

        /// <summary>
        /// System is suspending operation.
        /// Allow the application 2 seconds to close.
        /// </summary>
        public event EventHandler ApmSuspend = delegate { };

        /// <summary>
        /// A power setting change event has been received. 
        /// </summary>
        public event EventHandler PowerSettingChange = delegate { };

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PowerSuspendResumeNotification()
        {
        }

        /// <summary>
        /// The result of Start is discarded here; call Start directly to learn whether registration
        /// failed.
        /// </summary>
        public PowerSuspendResumeNotification(bool start)
        {
            if (start == true)
            {
                this.Start();
            }
        }
        
        #region IDisposable 実装

        /// <summary>
        /// Dispose Default処理
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// リソース解放処理
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                this.Stop();
            }
        }

        #endregion

        #region ハンドラ操作

        /// <summary>
        /// Win32APIのイベントハンドラを起動する
        /// </summary>
        public bool Start()
        {
            // Already registered: returns false without allocating another callback.
            if (this.registrationHandle_ != IntPtr.Zero)
            {
                return false;
            }

            const uint FAILED = 0xFFFFFFFF;
            // Preset to FAILED so the exception path also returns false.
            uint result = FAILED;

            // The delegate is kept in a field and held by a GCHandle so the GC cannot collect it
            // while native code holds its function pointer; Stop releases both.
            this.nativeCallback_ = new DeviceNotifyCallbackRoutine(this.DeviceNotifyCallback);

            // ポインタ退避
            delegateHandle_ = GCHandle.Alloc(this.nativeCallback_);

            // コールバック情報として登録
            DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS notificationSettings = new DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS();
            notificationSettings.Callback = Marshal.GetFunctionPointerForDelegate(this.nativeCallback_);
            notificationSettings.Context = IntPtr.Zero;

            // OSAPI組込み用にポインタ情報に入れ込む
            IntPtr recipient = Marshal.AllocHGlobal(Marshal.SizeOf(notificationSettings));
            Marshal.StructureToPtr(notificationSettings, recipient, false);

            try
            {
                // Flag 2 (DEVICE_NOTIFY_CALLBACK) makes the API treat the recipient as these
                // subscribe parameters and call Callback with Context as its first argument.
                result = PowerRegisterSuspendResumeNotification(DEVICE_NOTIFY_CALLBACK, ref notificationSettings, ref this.registrationHandle_);
            }
            catch (System.Exception)
            {
                result = FAILED;
            }
            finally
            {
                // Freed in finally on every path.
                Marshal.FreeHGlobal(recipient);
            }

            if (result != ERROR_SUCCESS)
            {
                // Nothing was registered: the handle is released so that a retry allocates anew.
                this.delegateHandle_.Free();
            }

            return (result == ERROR_SUCCESS);
        }

        /// <summary>
        /// メッセージ受信監視待機しているOSAPIコールバック待ちを解放する
        /// </summary>
        public void Stop()
        {
            // Each step checks its own state, so Stop can run before Start or more than once with
            // no effect. The callback is unregistered first, so native code never calls a released
            // delegate.
            if (this.registrationHandle_ != IntPtr.Zero)
            {
                PowerUnregisterSuspendResumeNotification(this.registrationHandle_);
                // Cleared so Start can register again.
                this.registrationHandle_ = IntPtr.Zero;
            }

            if (this.delegateHandle_.IsAllocated == true)
            {
                delegateHandle_.Free();
            }

            if (this.nativeCallback_ != null)
            {
                this.nativeCallback_ = null;
            }
        }

        #endregion

        /// <summary>
        /// スリープ/スタンバイイベント動作
        /// </summary>
        /// <param name="context">アプリケーションに置いた変数ポインタ値</param>
        /// <param name="type">The device notification</param>
        /// <param name="setting">パワー設定に変化がある場合のみの参照情報</param>
        /// <returns></returns>
        private int DeviceNotifyCallback(IntPtr context, int type, IntPtr setting)
        {
            EventArgs empty = new EventArgs();
            // The events start as empty delegates, so they are raised without a null check; other
            // notification types are ignored.
            switch (type)
            {
                case PBT_APMPOWERSTATUSCHANGE:
                    this.ApmPowerStatusChange(this, empty);
                    break;

                case PBT_POWERSETTINGCHANGE:
                    // The calling process provides PBT_POWERSETTINGCHANGE requests to the RegisterPowerSettingNotification function. 
                    this.PowerSettingChange(this, empty);
                    break;

                case PBT_APMSUSPEND:
                    this.ApmSuspend(this, empty);
                    break;

                case PBT_APMRESUMEAUTOMATIC:
                    this.ApmResumeAutomatic(this, empty);
                    break;

                case PBT_APMRESUMESUSPEND:
                    this.ApmResumeSuspend(this, empty);
                    break;
            }

            // Returns 0 for every type.
            return 0;
        }
    }
}
