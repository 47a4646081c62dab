/*
 * Reads the pixels per logical inch of a display. CreateDC opens a device context as a
 * DCSafeHandle, and GetDeviceCaps takes LOGPIXELSX or LOGPIXELSY as its index. DeleteDC takes a
 * raw IntPtr rather than that safe handle.
 */
namespace Ixtevik.Common
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// デバイスコンテキスト(gdi32.dll)の API 宣言
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// 横方向の論理インチあたりのピクセル数
        /// </summary>
        public const int LOGPIXELSX = 88;

        /// <summary>
        /// 縦方向の論理インチあたりのピクセル数
        /// </summary>
        public const int LOGPIXELSY = 90;

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        public static extern DCSafeHandle CreateDC(string lpszDriver, string lpszDevice = null, string lpszOutput = null, IntPtr lpInitData = default(IntPtr));

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(DCSafeHandle hdc, int nIndex);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hdc);
    }
}
