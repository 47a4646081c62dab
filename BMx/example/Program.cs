/*
 * Walks a client through the wrappers from end to end. It collects the devices that the finder
 * reports on one local address and prefix, and opens the first content server. It prints that
 * server's containers and items, then drives the server's tuner control to read tuner details, add
 * and list a recording schedule and start a channel scan. The devices list is shared with the
 * finder's Updated handler and is read only after finding stops. The tuner control, the device and
 * the finder are released in that order, the reverse of their creation.
 */
namespace Ixtevik.BMx.Example
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;

    using Ixtevik.BMx.Cppcli;
    using Ixtevik.BMx.Cppcli.AirTuner;
    using Ixtevik.BMx.Data;
    using Ixtevik.BMx.Type.AirTuner;

    /// <summary>
    /// Ixtevik.BMx.Cppcli を呼び出し側として使う例
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // ネットワーク上の機器を探す (192.168.0.2/24 のネットワークアダプターから)
            var devices = new List<BMxDevInfo>();
            DMxDevManagerWrapper finder = DMxDevManagerWrapper.GetInstance();
            // The handler appends every reported device to the list read below, whatever its
            // action. A device reported more than once therefore appears more than once, and
            // FirstOrDefault still picks the first server among them.
            finder.Updated += (sender, e) =>
            {
                Console.WriteLine(e.Action + ": " + e.DeviceInfo.FriendlyName + " (" + e.DeviceInfo.ModelName + ") " + e.DeviceInfo.Udn
                    + " " + e.DeviceInfo.Ipv4address + " " + e.DeviceInfo.MacAddress + (e.DeviceInfo.IsDMS ? " DMS" : "") + (e.DeviceInfo.IsDMR ? " DMR" : ""));
                devices.Add(e.DeviceInfo);
            };
            finder.StartFinding(new Stubs.UnicastAddress(IPAddress.Parse("192.168.0.2"), 24), false);
            finder.StopFinding();

            // 最初のサーバー機器を開き、コンテンツを一覧する
            BMxDevInfo server = devices.FirstOrDefault(d => d.IsDMS);
            // If no device is flagged as a content server, the example ends before any device is
            // opened.
            if (server == null)
            {
                Console.WriteLine("no content server found");
                return;
            }
            Console.WriteLine("browsing " + server.FriendlyName);
            var device = new DMxPeerDeviceWrapper(server);
            var contents = new ObjContainer();
            device.EnumerateContents(contents);
            foreach (CdsContainer container in contents.foundContainers)
            {
                Console.WriteLine("  [" + container.Dc_title + "] " + container.At_objectId);
            }
            foreach (CdsContainer item in contents.foundObjects)
            {
                // A content with no resources prints no URI: FirstOrDefault gives null, and string
                // concatenation turns null into empty text.
                Console.WriteLine("  " + item.Dc_title + " / " + item.Upnp_channelName + " " + item.Upnp_scheduledStartTime + " " + string.Join(", ", item.Upnp_genre)
                    + " " + item.Res.Select(r => r.Uri).FirstOrDefault());
            }

            // チューナーの ATS コントロール: 受信機情報、録画予約、チャンネルスキャン (完了は AtsUpdated で届く)
            IArthurAtsCtrl ats = CoreATCFactoryWrapper.CreateArthur(device);
            var scanned = new System.Threading.ManualResetEvent(false);
            // Any ATS event sets the signal, not only the scan completion, so the wait below may
            // end on an earlier event.
            ats.AtsUpdated += (sender, e) => { Console.WriteLine("ATS event " + e.DtvEvent + " (" + string.Join(", ", e.Args) + ")"); scanned.Set(); };
            BMxAtsTunerInfo tuner = ats.GetICdsControlWrapper().GetTunerInfo(false);
            Console.WriteLine("tuner " + tuner.At_deviceName + ", firmware " + tuner.At_fwVersion + ", storage " + tuner.At_storageState + " (" + tuner.At_storageFreeByte + " bytes free)");
            ISrControlWrapper recorder = ats.GetISrControlWrapper();
            recorder.SetRecordschedule(new BMxRecScheduleInfo { AtId = 1, Title = "Evening news", Class = ReservationTypes.RecSchedule, ScheduledBroadcastType = BroadcastTypes.Bs,
                ScheduledServiceId = 101, ScheduledStartDateTime = new DateTime(2024, 5, 8, 21, 0, 0), ScheduledDuration = TimeSpan.FromMinutes(30), ScheduleState = RecScheduleState.Waiting });
            // index is zero-based, so the first of three schedules prints as 1/3.
            recorder.BrowseRecordSchedules((index, total, s) => Console.WriteLine("  schedule " + (index + 1) + "/" + total + ": " + s.Title + " " + s.ScheduledStartDateTime.ToString("s") + " " + s.ScheduleState));
            Console.WriteLine("channel scan " + ats.GetIAtcControlWrapper().StartChannelScan(BroadcastTypes.Terrestrial, AreaCode.Kanto).ScanID);
            // Waits at most 10000 ms. On timeout WaitOne returns false, and the example carries on
            // regardless.
            scanned.WaitOne(10000);
            Console.WriteLine("area code " + ats.GetICdsControlWrapper().GetTunerInfo(true).At_areaCode);
            CoreATCFactoryWrapper.DeleteArthur(ats);

            device.Dispose();
            finder.Dispose();
        }
    }
}
