/*
 * Holds two unrelated static helpers. One parses a separator-delimited list of hexadecimal bytes.
 * The other asks kernel32 GetVersionEx for the OS version and compares it with 6.3.
 */
namespace Ixtevik.Common
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// 変換・環境判定の共通機能
    /// </summary>
    public static class PixUtility
    {
        /// <summary>
        /// OS バージョン情報
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFO
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool GetVersionEx(ref OSVERSIONINFO osvi);

        /// <summary>
        /// 区切り文字で区切った16進数の文字列("AB,01,...")をバイト配列に戻す
        /// </summary>
        /// <param name="source">変換元文字列</param>
        /// <param name="separator">区切り文字</param>
        /// <returns>バイト配列</returns>
        public static byte[] StringToByteArray(string source, char separator)
        {
            // Each piece is parsed as base 16, so "AB,01" with ',' gives {0xAB, 0x01}; a piece
            // above FF, such as "100", overflows and throws.
            return source.Split(separator).Select(s => Convert.ToByte(s, 16)).ToArray();
        }

        /// <summary>
        /// Windows 8.1(6.3)以降か
        /// </summary>
        /// <returns>8.1 以降なら true</returns>
        public static bool IsMoreThanWin8_1()
        {
            OSVERSIONINFO osvi = new OSVERSIONINFO();
            // GetVersionEx reads this size to tell which structure it was given; five ints plus
            // 128 UTF-16 chars make 276 bytes.
            osvi.dwOSVersionInfoSize = Marshal.SizeOf(osvi);
            if (GetVersionEx(ref osvi) == false)
            {
                // A failed call is reported as "not 8.1 or later" rather than thrown.
                return false;
            }

            // Version compares major, then minor: 6.3 and 10.0 pass, 6.2 does not.
            return new Version(osvi.dwMajorVersion, osvi.dwMinorVersion) >= new Version(6, 3);
        }
    }
}
