/*
 * Holds the P/Invoke signatures and marshalled structs for clipboard-chain handling, monitor
 * lookup and DPI queries, and power request reasons. Field order and sizes follow the Win32
 * layouts, because the marshaller copies these structs field by field into native memory.
 * MonitorList is the one custom piece: it lets a managed array pass through EnumDisplayMonitors as
 * a single pointer-sized GCHandle value. The constants carry the Win32 message and flag numbers
 * unchanged.
 */
namespace Ixtevik.Common
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClipboardUtility、DeviceUtility、PowerRequest が呼び出す Win32 API 宣言
    /// </summary>
    internal static class Win32API
    {
        #region 定数

        /// <summary>
        /// クリップボードチェーンからウィンドウが外れる時に送られる
        /// </summary>
        public const uint WM_CHANGECBCHAIN = 0x030D;

        /// <summary>
        /// クリップボードの内容が変わった時に送られる
        /// </summary>
        public const uint WM_DRAWCLIPBOARD = 0x0308;

        /// <summary>
        /// POWER_REQUEST_CONTEXT のバージョン
        /// </summary>
        public const uint POWER_REQUEST_CONTEXT_VERSION = 0;

        /// <summary>
        /// SimpleReasonString を理由の文字列として使う
        /// </summary>
        public const uint POWER_REQUEST_CONTEXT_SIMPLE_STRING = 0x1;

        #endregion

        #region 構造体・列挙型・デリゲート

        /// <summary>
        /// 矩形座標
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>
            /// Right and Bottom lie one past the last pixel, so width is Right minus Left.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.Left = left;
                this.Top = top;
                this.Right = right;
                this.Bottom = bottom;
            }
        }

        /// <summary>
        /// モニター情報
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            /// <summary>
            /// Must be set to the struct size before GetMonitorInfo is called: 4 + 16 + 16 + 4 = 40
            /// bytes.
            /// </summary>
            public UInt32 size;
            public RECT monitor;
            public RECT work;
            public UInt32 flags;
        }

        /// <summary>
        /// EnumDisplayMonitors のコールバックへ渡すモニターハンドル一覧。
        /// 配列は GCHandle で保持し、ネイティブメモリにはそのハンドルだけを書くので、
        /// PtrToStructure / StructureToPtr を経ても増えた配列がそのまま戻る。
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MonitorList
        {
            /// <summary>
            /// This is the only field, so native code sees just one pointer; zero means no array
            /// has been stored yet.
            /// </summary>
            private IntPtr listHandle;

            public IntPtr[] ptrList
            {
                get
                {
                    // Reading before any assignment passes a zero handle to FromIntPtr, which
                    // throws.
                    return (IntPtr[])GCHandle.FromIntPtr(this.listHandle).Target;
                }

                set
                {
                    // The first assignment allocates a handle that keeps the array alive. Later
                    // assignments retarget it, so every copy of this struct holding the same
                    // handle sees the latest array, even after a round trip through native memory.
                    if (this.listHandle == IntPtr.Zero)
                    {
                        this.listHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value));
                    }
                    else
                    {
                        GCHandle handle = GCHandle.FromIntPtr(this.listHandle);
                        handle.Target = value;
                    }
                }
            }
        }

        /// <summary>
        /// 座標
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINTSTRUCT
        {
            public int x;
            public int y;

            public POINTSTRUCT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// PowerCreateRequest に渡す理由情報
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct POWER_REQUEST_CONTEXT
        {
            /// <summary>
            /// Set to POWER_REQUEST_CONTEXT_VERSION, with Flags set to
            /// POWER_REQUEST_CONTEXT_SIMPLE_STRING, so that Windows reads SimpleReasonString as the
            /// reason text.
            /// </summary>
            public UInt32 Version;
            public UInt32 Flags;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string SimpleReasonString;
        }

        /// <summary>
        /// 該当するモニターがない時にどのモニターを返すか
        /// </summary>
        public enum MonitorDefaultTo : uint
        {
            /// <summary>
            /// These are the Win32 MONITOR_DEFAULTTO flags; the zero flag, which returns no
            /// monitor, has no member here.
            /// </summary>
            MONITOR_DEFAULTTOPRIMARY = 0x00000001,
            MONITOR_DEFAULTTONEAREST = 0x00000002,
        }

        /// <summary>
        /// GetDpiForMonitor で取得する DPI の種類
        /// </summary>
        public enum MonitorDpiType
        {
            MDT_EFFECTIVE_DPI = 0,
        }

        /// <summary>
        /// EnumDisplayMonitors のコールバック。false で列挙をやめる
        /// </summary>
        public delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT lprcMonitor, ref IntPtr dwData);

        #endregion

        #region user32.dll

        /// <summary>
        /// Returns the next window in the chain. The caller keeps it to forward WM_DRAWCLIPBOARD
        /// and WM_CHANGECBCHAIN, and to pass it to ChangeClipboardChain when leaving.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Each successful OpenClipboard must be matched by CloseClipboard, or other windows cannot
        /// open the clipboard.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetClipboardData(uint uFormat);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool EmptyClipboard();

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool CloseClipboard();

        /// <summary>
        /// dwData is passed by reference into every callback, so a value stored there reaches each
        /// call during the enumeration.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, ref IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromRect(ref RECT lprc, MonitorDefaultTo dwFlags);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint(POINTSTRUCT pt, MonitorDefaultTo dwFlags);

        #endregion

        #region shcore.dll / kernel32.dll

        /// <summary>
        /// Returns an HRESULT, 0 on success; shcore.dll and this export exist only from Windows 8.1
        /// on, so calling it earlier fails to load.
        /// </summary>
        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr hmonitor, MonitorDpiType dpiType, ref UInt32 dpiX, ref UInt32 dpiY);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        #endregion
    }
}
