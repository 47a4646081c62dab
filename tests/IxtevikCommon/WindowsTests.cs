/*
 * Each test sets the state the native libraries report through their stub_* exports, then calls
 * ClipboardUtility, DeviceUtility, PowerRequest or PowerSuspendResumeNotification. It then reads
 * the libraries' counters or recorded messages to see what the helper did. The clipboard test
 * registers window procedures by handle, so messages forwarded down the viewer chain reach test
 * delegates. Those delegates are kept alive to the end because native code holds them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using Ixtevik.Common;
using Ixtevik.Common.PowerManager;
using Xunit;

namespace Ixtevik.Tests.IxtevikCommon
{
    // Runs against the Windows stand-ins of stubs/ (user32, gdi32, kernel32, shcore, Powrprof); the
    // stand-ins' stub_* functions set what the rest of Windows would.
    public class WindowsTests
    {
        /// <summary>
        /// 0x0308 is 776 and 0x030D is 781, the numbers seen in the recorded message strings.
        /// </summary>
        private const uint WM_DRAWCLIPBOARD = 0x0308, WM_CHANGECBCHAIN = 0x030D;

        /// <summary>
        /// Signature the user32 library calls for handles registered with stub_set_window_proc.
        /// </summary>
        private delegate IntPtr WndProc(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("libuser32.so")] private static extern IntPtr SetClipboardViewer(IntPtr hwnd);
        [DllImport("libuser32.so")] private static extern void stub_set_window_proc(IntPtr hwnd, WndProc proc);
        [DllImport("libuser32.so")] private static extern void stub_set_clipboard_bitmap(IntPtr hbitmap);
        [DllImport("libuser32.so")] private static extern IntPtr stub_clipboard_bitmap();
        [DllImport("libuser32.so")] private static extern void stub_clear_monitors();
        [DllImport("libuser32.so")] private static extern IntPtr stub_add_monitor(int left, int top, int right, int bottom, uint dpiX, uint dpiY);
        [DllImport("libgdi32.so")] private static extern void stub_set_system_dpi(int dpiX, int dpiY);
        [DllImport("libgdi32.so")] private static extern int stub_open_dcs();
        [DllImport("libkernel32.so")] private static extern void stub_set_version(uint major, uint minor, uint build);
        [DllImport("libkernel32.so")] private static extern int stub_open_power_requests();
        [DllImport("libkernel32.so")] private static extern int stub_power_request_count(int type);
        [DllImport("libPowrprof.so")] private static extern int stub_fire_power_event(uint type, IntPtr setting);

        /// <summary>
        /// Each monitor is {left, top, right, bottom, dpi}, with the one dpi used for both axes;
        /// earlier monitors are cleared first.
        /// </summary>
        private static void SetMonitors(params int[][] monitors)
        {
            stub_clear_monitors();
            foreach (int[] m in monitors)
            {
                stub_add_monitor(m[0], m[1], m[2], m[3], (uint)m[4], (uint)m[4]);
            }
        }

        private static bool Clears(int width, int height, IntPtr viewer)
        {
            // Puts a width×height bitmap on the clipboard and sends viewer WM_DRAWCLIPBOARD for an
            // 800×600 viewer; the result is true when CheckClipboard emptied the clipboard.
            stub_set_clipboard_bitmap(new Bitmap(width, height).GetHbitmap());
            ClipboardUtility.CheckClipboard(viewer, WM_DRAWCLIPBOARD, IntPtr.Zero, IntPtr.Zero, new System.Drawing.Size(800, 600));
            return stub_clipboard_bitmap() == IntPtr.Zero;
        }

        [Fact]
        public void ClipboardViewerClearsItsScreenshotsAndPassesMessagesOn()
        {
            IntPtr viewer = (IntPtr)0x1001, next = (IntPtr)0x1002, later = (IntPtr)0x1003, second = (IntPtr)0x1004;
            var received = new List<string>();
            // next records each message it receives as msg:wParam:lParam in decimal.
            WndProc nextProc = (h, m, w, l) => { received.Add(m + ":" + w + ":" + l); return IntPtr.Zero; };
            // Both viewer handles run CheckClipboard, so a message reaching viewer is passed to
            // second and from there to next.
            WndProc viewerProc = (h, m, w, l) => { ClipboardUtility.CheckClipboard(h, m, w, l, new System.Drawing.Size(800, 600)); return IntPtr.Zero; };
            stub_set_window_proc(next, nextProc);
            stub_set_window_proc(viewer, viewerProc);
            stub_set_window_proc(second, viewerProc);
            // A 1920×1080 primary plus a 1280×1024 monitor to its left.
            SetMonitors(new[] { 0, 0, 1920, 1080, 96 }, new[] { -1280, 0, 0, 1024, 96 });

            // Two viewers of this process, each with its own next viewer: viewer, second, next.
            SetClipboardViewer(next);
            // Each InitClipboardViewer puts the window at the chain's head and keeps the former
            // head as its successor. The second call for viewer adds no link, as the single record
            // per draw below shows.
            ClipboardUtility.InitClipboardViewer(second);
            ClipboardUtility.InitClipboardViewer(viewer);
            ClipboardUtility.InitClipboardViewer(viewer);

            Assert.True(Clears(815, 590, viewer));      // the viewer size within 20 pixels
            // 815×590 was 15 and 10 pixels off 800×600; 825 is 25 pixels wider, past the margin,
            // so this bitmap stays.
            Assert.False(Clears(825, 600, viewer));
            // 3200×1080 matches the monitors' union: x runs from -1280 to 1920, which is 3200
            // wide, and y from 0 to 1080.
            Assert.True(Clears(3200, 1080, viewer));    // all monitors together
            // Each draw message passed through second and reached next exactly once, with zero
            // wParam and lParam.
            Assert.Equal(new[] { "776:0:0", "776:0:0", "776:0:0" }, received);

            // A chain change for later, which is not viewer's successor, is passed on unchanged:
            // 781 is WM_CHANGECBCHAIN, 4099 is later (0x1003) and 4098 is next (0x1002).
            ClipboardUtility.CheckClipboard(viewer, WM_CHANGECBCHAIN, later, next, new System.Drawing.Size(800, 600));
            Assert.Equal("781:4099:4098", received[3]);

            // The second viewer leaves with its own successor: the viewer links to next.
            ClipboardUtility.RemoveFromClipboardChain(second);
            // Removing second sends nothing to next.
            Assert.Equal(4, received.Count);
            ClipboardUtility.RemoveFromClipboardChain(viewer);
            // Removing viewer tells the chain that viewer (0x1001 = 4097) leaves and that next
            // follows it.
            Assert.Equal("781:4097:4098", received[4]);
            // SetClipboardViewer returns the former head, so next is first in the chain again.
            Assert.Equal(next, SetClipboardViewer(later));
            // Native code holds these delegates, so GC.KeepAlive stops them from being collected
            // before the test ends.
            GC.KeepAlive(nextProc);
            GC.KeepAlive(viewerProc);
        }

        [Fact]
        public void GetDpiSettingReadsTheMonitorUnderTheRectangle()
        {
            // Two 1920×1080 monitors side by side, at 96 and 144 DPI.
            SetMonitors(new[] { 0, 0, 1920, 1080, 96 }, new[] { 1920, 0, 3840, 1080, 144 });
            DeviceUtility.DpiSetting dpi;

            // The rectangle spans x from 1800 to 2600: 120 pixels on the first monitor and 680 on
            // the second, whose 144 is expected.
            Assert.True(DeviceUtility.GetDpiSetting(new Rect(1800, 100, 800, 600), out dpi));
            Assert.Equal(144.0, dpi.x);
            Assert.True(DeviceUtility.GetDpiSetting(new Rect(5000, -900, 800, 600), out dpi));   // off screen: the nearest
            Assert.Equal(144.0, dpi.y);
            Assert.True(DeviceUtility.GetDpiSetting((Rect?)null, out dpi));                        // none: the primary
            Assert.Equal(96.0, dpi.x);

            stub_clear_monitors();
            // With no monitors the call fails and still leaves 96 in dpi.
            Assert.False(DeviceUtility.GetDpiSetting(new Rect(0, 0, 10, 10), out dpi));
            Assert.Equal(96.0, dpi.x);

            // Before Windows 8.1 it is the system DPI of a display DC, which is deleted again.
            stub_set_version(6, 2, 9200);
            // A system DPI of 120 matches no monitor value, so a result of 120 shows this path was
            // taken.
            stub_set_system_dpi(120, 120);
            try
            {
                Assert.True(DeviceUtility.GetDpiSetting(new Rect(0, 0, 10, 10), out dpi));
                Assert.Equal(120.0, dpi.y);
                // No display DC is left open after the call.
                Assert.Equal(0, stub_open_dcs());
            }
            finally
            {
                // Restores the version and system DPI the other tests expect, even if an assertion
                // fails.
                stub_set_version(10, 0, 19045);
                stub_set_system_dpi(96, 96);
            }
        }

        [Fact]
        public void PowerRequestSetsAndClearsEachRequestOnceAndDisposeClosesIt()
        {
            // Open request handles are counted first so the checks compare against this baseline
            // rather than zero.
            int open = stub_open_power_requests();
            using (var request = new PowerRequest("recording"))
            {
                // Setting all four true, then Display again, leaves each request type 0 to 3
                // counted once: repeated sets do not stack.
                request.DisplayRequired = request.SystemRequired = request.AwayModeRequired = request.ExecutionRequired = true;
                request.DisplayRequired = true;
                for (int type = 0; type < 4; type++)
                {
                    Assert.Equal(1, stub_power_request_count(type));
                }

                // Clearing twice leaves System's count (type 1) at 0, not below it.
                request.SystemRequired = false;
                request.SystemRequired = false;
                Assert.Equal(0, stub_power_request_count(1));
                Assert.False(request.SystemRequired);
                // One handle is open while the request lives.
                Assert.Equal(open + 1, stub_open_power_requests());
                // Dispose runs here and again at the end of using; the count returning exactly to
                // open shows the handle was closed once, and Display's request is cleared.
                request.Dispose();
            }

            Assert.Equal(open, stub_open_power_requests());
            Assert.Equal(0, stub_power_request_count(0));
        }

        [Fact]
        public void SuspendResumeNotificationRaisesAnEventPerPowerEventWhileStarted()
        {
            var raised = new List<string>();
            using (var notification = new PowerSuspendResumeNotification())
            {
                notification.ApmPowerStatusChange += (s, e) => raised.Add("status");
                notification.ApmResumeAutomatic += (s, e) => raised.Add("resume automatic");
                notification.ApmResumeSuspend += (s, e) => raised.Add("resume suspend");
                notification.ApmSuspend += (s, e) => raised.Add("suspend");
                notification.PowerSettingChange += (s, e) => raised.Add("setting");

                // A second Start while started returns false.
                Assert.True(notification.Start());
                Assert.False(notification.Start());
                // In order, 4, 0x12, 7, 10 and 0x8013 raise suspend, resume automatic, resume
                // suspend, status and setting, and 0x99 raises nothing. The stub returns 1 while a
                // callback is registered and 0 otherwise.
                foreach (uint type in new uint[] { 4, 0x12, 7, 10, 0x8013, 0x99 })
                {
                    Assert.Equal(1, stub_fire_power_event(type, IntPtr.Zero));
                }

                Assert.Equal(new[] { "suspend", "resume automatic", "resume suspend", "status", "setting" }, raised);
                // Stop unregisters, so firing reaches no callback; Start then succeeds again.
                notification.Stop();
                Assert.Equal(0, stub_fire_power_event(4, IntPtr.Zero));
                Assert.True(notification.Start());
            }

            // Dispose at the end of using unregisters the restarted notification.
            Assert.Equal(0, stub_fire_power_event(4, IntPtr.Zero));
        }
    }
}
