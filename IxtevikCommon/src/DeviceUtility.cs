/*
 * Reads the DPI of a monitor in one of two ways chosen by PixUtility.IsMoreThanWin8_1. On newer
 * systems it finds the monitor nearest a rectangle, or the primary monitor when none is given, and
 * asks for its effective DPI. Otherwise it reads the logical pixels per inch from a device context
 * for the display. The Window overload turns the window into its physical rectangle through
 * WindowUtility and then calls the Rect overload; both return false on failure, and DCSafeHandle
 * deletes the display context when its using block ends.
 */
namespace Ixtevik.Common
{
    using System;
    using System.Windows;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// The four constants are the DPI steps for 100, 125, 150 and 200 percent scaling, 96 being the
    /// base.
    /// </summary>
    public static class DeviceUtility
    {
        /// <summary>
        /// 96ppiが標準設定
        /// </summary>
        public const double DEFAULT_DPI = 96.0;

        /// <summary>
        /// 120ppi設定
        /// </summary>
        public const double LARGE_DPI = 120.0;

        /// <summary>
        /// 144ppi設定
        /// </summary>
        public const double XLARGE_DPI = 144.0;

        /// <summary>
        /// 192ppi設定
        /// </summary>
        public const double ULTRALARGE_DPI = 192.0;

        /// <summary>
        /// DPI情報構造体
        /// </summary>
        public struct DpiSetting
        {
            /// <summary>
            /// DPIx指定(横DPI)
            /// </summary>
            public double x;

            /// <summary>
            /// DPIy指定(縦DPI)
            /// </summary>
            public double y;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="x">画面横DPI</param>
            /// <param name="y">画面縦DPI</param>
            public DpiSetting(double x, double y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// DPI設定の取得
        /// 引数が取得できなかった場合は、プライマリ　モニターの設定を取得しようと試みる
        /// </summary>
        /// <param name="rect">対象のウィンドウ矩形座標</param>
        /// <param name="dpiSetting">DPI設定情報</param>
        /// <returns>取得成功時は、trueを返す</returns>
        public static bool GetDpiSetting(Nullable<System.Windows.Rect> rect, out DpiSetting dpiSetting)
        {
            // 取得出来なかった時の初期値
            dpiSetting = new DpiSetting(DEFAULT_DPI, DEFAULT_DPI);

            try
            {
                if (PixUtility.IsMoreThanWin8_1() == true)
                {
                    // Win8.1 over System
                    IntPtr monitor = IntPtr.Zero;

                    if (rect != null)
                    {
                        // The double coordinates are cast to int, which truncates toward zero, so
                        // a Left of 10.7 becomes 10.
                        Win32API.RECT tmpRect = new Win32API.RECT((int)rect.Value.Left, (int)rect.Value.Top, (int)rect.Value.Right, (int)rect.Value.Bottom);
                        // MONITOR_DEFAULTTONEAREST maps a rectangle lying off every monitor to the
                        // nearest one instead of returning zero.
                        monitor = Win32API.MonitorFromRect(ref tmpRect, Win32API.MonitorDefaultTo.MONITOR_DEFAULTTONEAREST);
                    }
                    else
                    {
                        Win32API.POINTSTRUCT point = new Win32API.POINTSTRUCT(0, 0);
                        // The primary monitor has its top-left corner at (0,0), so this point with
                        // MONITOR_DEFAULTTOPRIMARY picks it.
                        monitor = Win32API.MonitorFromPoint(point, Win32API.MonitorDefaultTo.MONITOR_DEFAULTTOPRIMARY);
                    }

                    if (monitor == IntPtr.Zero)
                    {
                        return false;
                    }

                    // プラットフォーム SDK: DPI 認識、ビットマップの解像度
                    // http://msdn.microsoft.com/ja-JP/library/windows/desktop/dn469266.aspx
                    UInt32 dpiX, dpiY;
                    // Both are preset to 96 before being passed by ref, so they start from the
                    // default value.
                    dpiX = (UInt32)DEFAULT_DPI;
                    dpiY = (UInt32)DEFAULT_DPI;
                    Win32API.GetDpiForMonitor(monitor, Win32API.MonitorDpiType.MDT_EFFECTIVE_DPI, ref dpiX, ref dpiY);
                    dpiSetting.x = dpiX;
                    dpiSetting.y = dpiY;

                }
                else
                {
                    // Win8.0(まあ8.1も含んではいるが、この環境の場合の処理がboot時に行われているので)
                    // デバイスコンテキストを取得することで、ディスプレイ情報を取得する
                    using (var hdc = UnsafeNativeMethods.CreateDC("DISPLAY"))
                    {
                        // まともにDCを取れなかった場合
                        if (hdc.IsInvalid)
                        {
                            return false;
                        }

                        // LOGPIXELSX and LOGPIXELSY give the system DPI for the whole display
                        // rather than a per-monitor value.
                        dpiSetting.x = UnsafeNativeMethods.GetDeviceCaps(hdc, UnsafeNativeMethods.LOGPIXELSX);
                        dpiSetting.y = UnsafeNativeMethods.GetDeviceCaps(hdc, UnsafeNativeMethods.LOGPIXELSY);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is only written to debug output and reported as false.
                System.Diagnostics.Debug.WriteLine(ex);

                // 取得失敗したので初期化情況で返す
                return false;
            }

            return true;
        }

        // Declared after the Rect overload: Mono matches a call from another assembly against the
        // overloads in order, and the WPF types of this one do not load where WPF is absent.
        /// <summary>
        /// ウィンドウ表示範囲におけるDPI設定取得
        /// </summary>
        /// <param name="window"></param>
        /// <param name="dpiSetting"></param>
        /// <returns></returns>
        public static bool GetDpiSetting(Window window, out DpiSetting dpiSetting)
        {
            // 取得出来なかった時の初期値
            dpiSetting = new DpiSetting(DEFAULT_DPI, DEFAULT_DPI);

            // A null window falls back to the primary monitor through the Rect overload.
            if (window == null)
            {
                return GetDpiSetting((Nullable<System.Windows.Rect>)null, out dpiSetting);
            }

            bool retStatus = false;

            // 取得する時は、物理サイズに戻して呼出しを行う
            System.Windows.Rect tmpRect;
            // The rectangle is taken in physical pixels, as MonitorFromRect works in device
            // coordinates; on failure dpiSetting keeps the 96 by 96 preset.
            retStatus = WindowUtility.GetWindowRectPhysical(window, out tmpRect);
            if (retStatus == false)
            {
                return false;
            }

            retStatus = DeviceUtility.GetDpiSetting(tmpRect, out dpiSetting);
            if (retStatus == false)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// UnsafeNativeMethodsから移設
    /// </summary>
    internal sealed class DCSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The marshaller builds the handle through this private constructor when CreateDC returns;
        /// true makes the handle owned, so ReleaseHandle runs when it is disposed.
        /// </summary>
        private DCSafeHandle() : base(true)
        {                
        }

        protected override bool ReleaseHandle()
        {
            // Runs once, when the owned handle is released at the end of the using block or on
            // finalization.
            return UnsafeNativeMethods.DeleteDC(handle);
        }
    }
}
