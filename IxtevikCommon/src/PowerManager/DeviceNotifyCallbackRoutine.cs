namespace Ixtevik.Common.PowerManager
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// サスペンド/レジューム通知のコールバック(Context、通知の種別、設定情報)
    /// </summary>
    internal delegate int DeviceNotifyCallbackRoutine(IntPtr context, int type, IntPtr setting);

    /// <summary>
    /// PowerRegisterSuspendResumeNotification に渡すコールバック情報
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS
    {
        /// <summary>
        /// コールバック関数のポインタ
        /// </summary>
        public IntPtr Callback;

        /// <summary>
        /// コールバックの第1引数に渡される値
        /// </summary>
        public IntPtr Context;
    }
}
