/*
 * Keeps windows registered in the Windows clipboard viewer chain and, when the clipboard changes,
 * clears a bitmap from it in either of two cases: its size is within 20 pixels of the caller's
 * viewer size, or it is exactly the size of the rectangle bounding all monitors.
 * InitClipboardViewer registers a handle and records the next viewer that SetClipboardViewer
 * returns. CheckClipboard must then be given each window message of that handle, so the recorded
 * next viewer stays current and change notices are passed on down the chain.
 * RemoveFromClipboardChain takes the handle out again. GetDisplaySize finds the monitors through
 * MonitorEnumFunc, which grows a handle array kept in unmanaged memory between callbacks.
 */
namespace Ixtevik.Common
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// All members are static, so registrations and chain links are held per process and shared by
    /// every caller.
    /// </summary>
    public class ClipboardUtility
    {
        /// <summary>
        /// Next window in the viewer chain of each registered handle, as returned by
        /// SetClipboardViewer.
        /// </summary>
        private static Dictionary<IntPtr, IntPtr> chainHandles = new Dictionary<IntPtr, IntPtr>();

        /// <summary>
        /// Handles registered and not yet removed; it is checked before SetClipboardViewer so that
        /// one handle is not inserted into the chain twice.
        /// </summary>
        private static List<IntPtr> registeredHandles = new List<IntPtr>();

        /// <summary>
        /// Standard clipboard format identifier for a device-dependent bitmap, passed to
        /// GetClipboardData.
        /// </summary>
        private const int CF_BITMAP = 2;

        /// <summary>
        /// Margin in pixels for one side; CheckClipboard doubles it, so a bitmap up to 20 px wider,
        /// narrower, taller or shorter than the viewer still counts as a match.
        /// </summary>
        private const int PADDING_SIZE = 10;

        #region クリップボードチェーン

        /// <summary>
        /// クリップボードチェーン操作
        /// </summary>
        /// <param name="handle">ビューワーのハンドル</param>
        public static void InitClipboardViewer(IntPtr handle)
        {
            // 重複して登録されないようにチェックする
            if (!registeredHandles.Contains(handle))
            {
                // リストに追加する
                registeredHandles.Add(handle);

                // クリップボードビューワーとして登録し、クリップボードチェーンのビューワーを得る
                chainHandles[handle] = Win32API.SetClipboardViewer(handle);
            }
        }

        /// <summary>
        /// クリップボードチェーン操作
        /// クリップボードチェーンから削除する
        /// </summary>
        /// <param name="handle">ビューワーのハンドル</param>
        public static void RemoveFromClipboardChain(IntPtr handle)
        {
            // すでにリストに登録されているか調べる
            if (registeredHandles.Contains(handle))
            {
                // リストから削除する
                registeredHandles.Remove(handle);

                // クリップボードチェーンから削除する
                Win32API.ChangeClipboardChain(handle, chainHandles[handle]);
            }
        }

        /// <summary>
        /// クリップボードチェーン内の処理
        /// 自身のスキップ処理
        /// </summary>
        /// <param name="handle">ビューワーのハンドル</param>
        /// <param name="msg">受信したウィンドウメッセージ</param>
        /// <param name="wParam">パラメータ1</param>
        /// <param name="lParam">パラメータ2</param>
        /// <param name="viewerSize">ビューワーの表示サイズ</param>
        public static void CheckClipboard(IntPtr handle, uint msg, IntPtr wParam, IntPtr lParam, System.Drawing.Size viewerSize)
        {
            IntPtr chainHandle;
            // TryGetValue leaves chainHandle as IntPtr.Zero for a handle that was never
            // registered, and neither case below then forwards anything.
            chainHandles.TryGetValue(handle, out chainHandle);
            switch (msg)
            {
                // A window is leaving the chain, with wParam the window removed and lParam the one
                // after it. If it is our next viewer we link past it; otherwise the notice goes
                // on, unless there is no next viewer or the next one is this window itself.
                case Win32API.WM_CHANGECBCHAIN:
                    // (注) lParamはIntPtr型なので、64bit OSではみ出した値が来る可能性がある。
                    // ※Windows7 32bit-OS(混在データ)参照場合はすり抜ける
                    if (wParam == chainHandle)
                    {
                        // 次のビューワーのハンドルを格納する
                        chainHandles[handle] = lParam;
                    }
                    else if (chainHandle != IntPtr.Zero && handle != chainHandle)
                    {
                        // 次のビューワーに通知する
                        Win32API.SendMessage(chainHandle, msg, wParam, lParam);
                    }

                    break;

                // The clipboard content changed. The bitmap check runs first and the notice is
                // forwarded afterwards, so the next viewer sees the clipboard after any clearing
                // done here.
                case Win32API.WM_DRAWCLIPBOARD:

                    var hClipData = System.IntPtr.Zero;
                    System.Drawing.Bitmap img = null;
                    // rc carries success from step to step; once it is false the later steps are
                    // skipped, but the finally block and the forwarding still run.
                    var rc = false;

                    {
                        try
                        {
                            // クリップボードにデータがない場合は何もしない
                            rc = Win32API.OpenClipboard(handle);

                            if (rc)
                            {
                                // Zero means the clipboard holds no bitmap, which ends the check.
                                hClipData = Win32API.GetClipboardData(CF_BITMAP);

                                if (hClipData == System.IntPtr.Zero)
                                {
                                    rc = false;
                                }
                            }

                            // ビットマップに変換できないなら何もしない
                            if (rc)
                            {
                                // The managed Bitmap built here is disposed in the finally block.
                                img = Image.FromHbitmap(hClipData);
                                if (img == null)
                                {
                                    rc = false;
                                }
                            }

                            if (rc)
                            {
                                // Example: a viewer of 800x600 and a bitmap of 790x615 differ by
                                // 10 and 15, both within 20, so the clipboard is emptied; a
                                // 760x600 bitmap differs by 40 in width and goes on to the
                                // display-size test.
                                uint paddingSize = PADDING_SIZE * 2; // 左右に余白があるため、2倍

                                // プレビューしている表示サイズからの差が10px以内なら自分の保存データと推定し、クリップボードを削除する
                                // プレビューしている表示サイズの幅/高さよりも小さいクリップボード情報はアプリの関係ないPrintScreen情報と推定し、クリップボードを削除する
                                if (Math.Abs(viewerSize.Width - img.Width) <= paddingSize && Math.Abs(viewerSize.Height - img.Height) <= paddingSize)
                                {
                                    // このアプリで操作したスクリーンショットであるためクリアする
                                    Win32API.EmptyClipboard();
                                    System.Diagnostics.Debug.WriteLine("Clear ClipData");
                                }
                                else
                                {
                                    uint width = 0;
                                    uint height = 0;
                                    // If the monitor query fails nothing is cleared; otherwise
                                    // only a bitmap exactly the size of the rectangle bounding all
                                    // monitors is cleared.
                                    if (GetDisplaySize(ref width, ref height))
                                    {
                                        // 画面サイズ分フルで切り取った場合の処理
                                        if (width == img.Width && height == img.Height)
                                        {
                                            // このアプリで操作したスクリーンショットであるためクリアする
                                            Win32API.EmptyClipboard();
                                            System.Diagnostics.Debug.WriteLine("Clear ClipData");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            if (img != null)
                            {
                                img.Dispose();
                            }

                            // CloseClipboard runs on every path, including when OpenClipboard
                            // failed or the empty catch absorbed an exception.
                            Win32API.CloseClipboard();
                        }
                    }

                    {
                        // 次のビューワーに通知する
                        if (chainHandle != System.IntPtr.Zero && handle != chainHandle)
                        {
                            // Forwarded whether or not the check above succeeded, so viewers
                            // further down the chain still receive each change notice.
                            Win32API.SendMessage(chainHandle, msg, wParam, lParam);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// 全モニターを処理するコールバック関数
        /// </summary>
        /// <param name="hMonitor"></param>
        /// <param name="hdcMonitor"></param>
        /// <param name="lprcMonitor"></param>
        /// <param name="dwData"></param>
        /// <returns>列挙を続けるなら true、やめるなら false</returns>
        static bool MonitorEnumFunc(IntPtr hMonitor, IntPtr hdcMonitor, ref Win32API.RECT lprcMonitor, ref IntPtr dwData)
        {
            bool retStatus = false;
            try
            {
                // Callback for EnumDisplayMonitors, called per monitor; dwData points at the
                // unmanaged MonitorList that GetDisplaySize allocated, read here into a managed
                // copy.
                Win32API.MonitorList list = (Win32API.MonitorList)Marshal.PtrToStructure(dwData, typeof(Win32API.MonitorList));

                // monitorList に hMonitor を追加する
                int size = list.ptrList.Length;
                // Appends hMonitor by copying the current handles into an array one element longer
                // and writing that back to dwData, so the list grows by one handle per call.
                IntPtr[] tmpPtrList = new IntPtr[size + 1];
                Array.Copy(list.ptrList, tmpPtrList, size);
                tmpPtrList[size] = hMonitor;
                list.ptrList = tmpPtrList;

                // 更新した monitorList を dwData に格納する
                Marshal.StructureToPtr(list, dwData, true);

                retStatus = true;
            }
            catch (Exception)
            {
                // Returning false on an exception makes EnumDisplayMonitors stop calling back.
                retStatus = false;
            }

            return retStatus;
        }

        /// <summary>
        /// 全てのモニターを表示させた領域の取得
        /// </summary>
        /// <param name="width"></param>
        /// <param name="hight"></param>
        static bool GetDisplaySize(ref uint width, ref uint hight)
        {
            // Returns true with width and hight set to the size of the rectangle spanning all
            // monitors; when it returns false before that point, both keep the values the caller
            // passed in.
            bool retStatus = false;
            bool rc;
            Win32API.MonitorList list = new Win32API.MonitorList();
            // An empty array lets the callback read ptrList.Length on its first call.
            list.ptrList = new IntPtr[0];
            IntPtr dwData = IntPtr.Zero;

            try
            {
                // The list lives in unmanaged memory so the callback can read and rewrite it
                // between calls; the block is freed in the finally block.
                dwData = Marshal.AllocHGlobal(Marshal.SizeOf(list));
                // fDeleteOld is false because the newly allocated block holds no earlier structure
                // to free; the callback passes true when it overwrites.
                Marshal.StructureToPtr(list, dwData, false);
                Win32API.MonitorEnumDelegate deleg = new Win32API.MonitorEnumDelegate(MonitorEnumFunc);

                // 全てのモニターを処理する(ミラーリングしているモニターはカウントしない)
                rc = Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, deleg, ref dwData);
                if (rc == true)
                {
                    // Reads back the list the callback built up.
                    list = (Win32API.MonitorList)Marshal.PtrToStructure(dwData, typeof(Win32API.MonitorList));
                }

                if (rc == true)
                {
                    // 全てのモニターを包含する矩形を計算する
                    Win32API.RECT bounds = new Win32API.RECT();
                    // bounds starts as the all-zero rectangle, so the origin always lies inside
                    // it. Example: monitors at (0,0)-(1920,1080) and (-1280,0)-(0,1024) give Left
                    // -1280, Right 1920, Top 0, Bottom 1080, so 3200 by 1080.
                    foreach (var hMonitor in list.ptrList)
                    {
                        Win32API.MONITORINFO monitorInfo = new Win32API.MONITORINFO();
                        // GetMonitorInfo reads size to know which structure version to fill, so it
                        // is set first.
                        monitorInfo.size = (UInt32)Marshal.SizeOf(monitorInfo);
                        rc = Win32API.GetMonitorInfo(hMonitor, ref monitorInfo);
                        // A monitor whose info cannot be read is left out of the bounds.
                        if (rc == true)
                        {
                            bounds.Left = Math.Min(bounds.Left, monitorInfo.monitor.Left);
                            bounds.Right = Math.Max(bounds.Right, monitorInfo.monitor.Right);
                            bounds.Top = Math.Min(bounds.Top, monitorInfo.monitor.Top);
                            bounds.Bottom = Math.Max(bounds.Bottom, monitorInfo.monitor.Bottom);
                        }
                    }

                    width = (uint)(bounds.Right - bounds.Left);
                    hight = (uint)(bounds.Bottom - bounds.Top);
                    retStatus = true;
                }
            }
            catch (Exception)
            {
                retStatus = false;
            }
            finally
            {
                if (dwData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(dwData);
                    dwData = IntPtr.Zero;
                }
            }

            return retStatus;
        }

        #endregion
    }
}
