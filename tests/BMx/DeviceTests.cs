/*
 * Drives the BMx device finder, peer device and content browsing through the BMxSdk library. Each
 * test writes the devices and contents the SDK should see into a temporary data file named by
 * BMXSDK_DATA, then calls bmxsdk_network_changed or bmxsdk_notify_update to make the SDK react.
 * Reported subscribes to the shared finder's Updated event only while an action runs, and keeps
 * just the events for the test's UDNs. Open runs one start and stop of finding to get a device's
 * info and builds a DMxPeerDeviceWrapper from it. All tests sit in the BMxSdk xUnit collection, so
 * they run one at a time while the environment variable and the singleton finder are in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Cppcli;
using Ixtevik.BMx.Data;
using Ixtevik.BMx.Type;
using Stubs;
using Xunit;

namespace Ixtevik.Tests.BMx
{
    /// <summary>
    /// Device finding, the peer device and content browsing on the stand-in SDK: each test writes
    /// the network that the SDK sees as its data file; bmxsdk_* play the rest of the network.
    /// </summary>
    [Collection("BMxSdk")]
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// UDNs differ only in their final digit; Reported and Open match events against these
        /// exact strings, so a record's udn= key must carry the same text.
        /// </summary>
        private const string Tuner = "4d454930-0500-1000-8001-a4c0e1000001", Renderer = "4d454930-0500-1000-8001-a4c0e1000002",
            Far = "4d454930-0500-1000-8001-a4c0e1000003", Late = "4d454930-0500-1000-8001-a4c0e1000004",
            Recorder = "4d454930-0500-1000-8001-a4c0e1000005", Server = "4d454930-0500-1000-8001-a4c0e1000006",
            Other = "4d454930-0500-1000-8001-a4c0e1000007", Screen = "4d454930-0500-1000-8001-a4c0e1000008";
        /// <summary>
        /// Local address and prefix length passed to StartFinding and PseudoStartFinding; in the
        /// first test Far, whose address lies outside this /24 network, is expected to go
        /// unreported.
        /// </summary>
        private static readonly UnicastAddress Local = new UnicastAddress(IPAddress.Parse("192.168.0.2"), 24);
        /// <summary>
        /// xUnit builds a new instance for every test, so each test writes its own randomly named
        /// file in the temp folder, and Dispose removes it again.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        // The network's side: its devices changed (the data file was rewritten); a device's contents changed.
        [DllImport("BMxSdk")] private static extern void bmxsdk_network_changed();
        /// <summary>
        /// Takes a UDN; a call for a device the peer wrapper was not opened for, or one made after
        /// the wrapper is disposed, must raise no CdsUpdated.
        /// </summary>
        [DllImport("BMxSdk")] private static extern void bmxsdk_notify_update(string udn);

        public void Dispose()
        {
            // BMXSDK_DATA is cleared before the file is deleted, so the next test starts with no
            // data file named; File.Delete does not throw when the test never called Network.
            Environment.SetEnvironmentVariable("BMXSDK_DATA", null);
            File.Delete(this.data);
        }

        private void Network(params string[] records)
        {
            // Records are joined with no separator, which works because Device and the content
            // strings each end with a newline; the file is written before BMXSDK_DATA points at
            // it.
            File.WriteAllText(this.data, string.Concat(records));
            Environment.SetEnvironmentVariable("BMXSDK_DATA", this.data);
        }

        private static string Device(string udn, string keys)
        {
            // Example: Device(Renderer, "type=2;adapter_type=2") gives
            // "[device]\nudn=<Renderer>\ntype=2\nadapter_type=2\n".
            return "[device]\nudn=" + udn + "\n" + keys.Replace(';', '\n') + "\n";
        }

        /// <summary>
        /// What Updated brings about the devices of this test while action runs.
        /// </summary>
        private static List<DevFinderEventArgs> Reported(Action<DMxDevManagerWrapper> action, params string[] udns)
        {
            var reported = new List<DevFinderEventArgs>();
            // The finder is one shared instance, so events for devices outside udns are dropped;
            // matching compares the UDN's ToString with the given strings.
            EventHandler<DevFinderEventArgs> onUpdated = (sender, e) => { if (udns.Contains(e.DeviceInfo.Udn.ToString())) reported.Add(e); };
            DMxDevManagerWrapper finder = DMxDevManagerWrapper.GetInstance();
            finder.Updated += onUpdated;
            try
            {
                action(finder);
            }
            finally
            {
                // Unsubscribing in finally keeps this handler off the singleton even if action
                // throws, so later calls and tests add nothing to this list.
                finder.Updated -= onUpdated;
            }
            return reported;
        }

        private static string[] Actions(List<DevFinderEventArgs> reported)
        {
            // Gives strings such as "AddedInProbing <udn>" in the order the events arrived, so
            // whole sequences can be compared at once.
            return reported.Select(e => e.Action + " " + e.DeviceInfo.Udn).ToArray();
        }

        private DMxPeerDeviceWrapper Open(string udn)
        {
            // Single throws unless exactly one Updated event in this start-and-stop run named the
            // UDN.
            return new DMxPeerDeviceWrapper(Reported(finder => { finder.StartFinding(Local, false); finder.StopFinding(); }, udn).Single().DeviceInfo);
        }

        [Fact]
        public void FinderReportsTheDevicesOfItsNetwork()
        {
            // type=1 yields a server (IsDMS) and type=2 a renderer (IsDMR); the Tuner record fills
            // every key checked below.
            this.Network(Device(Tuner, "type=1;friendly_name=リビング;manufacturer=Maker;model_name=AT-1;serial_number=SN1;manufacturer_id=4000;adapter_type=1;ipv4=192.168.0.10;mac=a4:c0:e1:00:00:01;air_tuner=1"),
                Device(Renderer, "type=2;adapter_type=2"), Device(Far, "type=1;ipv4=10.0.0.5;air_tuner=1"));
            List<DevFinderEventArgs> found = Reported(finder => finder.StartFinding(Local, false), Tuner, Renderer, Far);
            Assert.Equal(new[] { "AddedInProbing " + Tuner, "AddedInProbing " + Renderer }, Actions(found));
            BMxDevInfo tuner = found[0].DeviceInfo, renderer = found[1].DeviceInfo;
            // Shows the mapping: manufacturer_id surfaces as PortNumber, adapter_type 1 as WIRED,
            // and the lower-case, colon-separated mac as the upper-case run A4C0E1000001.
            Assert.Equal(new object[] { true, false, "リビング", "Maker", "AT-1", "SN1", "4000", AdapterType.WIRED, "192.168.0.10", "A4C0E1000001" },
                new object[] { tuner.IsDMS, tuner.IsDMR, tuner.FriendlyName, tuner.Manufacturer, tuner.ModelName, tuner.SerialNumber, tuner.PortNumber, tuner.AType, tuner.Ipv4address.ToString(), tuner.MacAddress.ToString() });
            // Keys absent from a record come back as null.
            Assert.Equal(new object[] { false, true, null, AdapterType.WIRELESS, null, null }, new object[] { renderer.IsDMS, renderer.IsDMR, renderer.FriendlyName, renderer.AType, renderer.Ipv4address, renderer.MacAddress });

            // While probing runs, the network's changes are reported.
            this.Network(Device(Tuner, "type=1;air_tuner=1"), Device(Late, "type=1;ipv4=192.168.0.11"));
            // Renderer is gone and Late is new, so both are reported as in running; Tuner gets no
            // event even though its other keys were dropped.
            Assert.Equal(new[] { "RemovedInRunning " + Renderer, "AddedInRunning " + Late }, Actions(Reported(finder => bmxsdk_network_changed(), Tuner, Renderer, Late)));

            // Stopped, nothing is reported; PseudoStartFinding searches air tuners once.
            this.Network(Device(Tuner, "type=1;air_tuner=1"), Device(Late, "type=1"), Device(Recorder, "type=1;air_tuner=1"));
            // Trace: after StopFinding, the rewritten file brings no report. PseudoStartFinding
            // then reports the known Tuner as UpdatedInProbing and the new Recorder as
            // AddedInProbing, while Late, with no air_tuner key, is not reported. The last rewrite
            // drops Recorder but gives no event.
            Assert.Equal(new[] { "UpdatedInProbing " + Tuner, "AddedInProbing " + Recorder }, Actions(Reported(finder =>
            {
                finder.StopFinding();
                bmxsdk_network_changed();
                finder.PseudoStartFinding(Local);
                this.Network(Device(Tuner, "type=1"));
                bmxsdk_network_changed();
            }, Tuner, Late, Recorder)));

            // Dispose frees the native finder: nothing reaches the wrapper any more.
            this.Network(Device(Tuner, "type=1"), Device(Renderer, "type=2"));
            // StartFinding re-reports the known Tuner as updated and Renderer as added; after
            // Dispose, Renderer's removal from the network produces no RemovedInRunning.
            Assert.Equal(new[] { "UpdatedInProbing " + Tuner, "AddedInProbing " + Renderer }, Actions(Reported(finder =>
            {
                finder.StartFinding(Local, false);
                finder.Dispose();
                this.Network(Device(Tuner, "type=1"));
                bmxsdk_network_changed();
            }, Tuner, Renderer)));
            // GetInstance keeps the disposed instance: the next tests get a new one.
            typeof(DMxDevManagerWrapper).GetField("cInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        [Fact]
        public void PeerDeviceRegistersAndReportsContentUpdates()
        {
            this.Network(Device(Server, "type=1"));
            DMxPeerDeviceWrapper device = this.Open(Server);
            int updates = 0;
            device.CdsUpdated += (sender, e) => updates++;
            // After registering and then unregistering, one notification for Server still raises
            // CdsUpdated once; the notification for Other raises nothing.
            device.SetRegistrateStatus(true);
            device.SetRegistrateStatus(false);
            bmxsdk_notify_update(Server);
            bmxsdk_notify_update(Other);
            Assert.Equal(1, updates);

            // After Dispose, a further notification for Server leaves the count at 1.
            device.Dispose();
            bmxsdk_notify_update(Server);
            Assert.Equal(1, updates);
        }

        [Fact]
        public void BrowsingFillsTheCallersContainer()
        {
            // Two contents of Server, a container and a video item under it, plus one of Other
            // that browsing Server must leave out; list-valued keys separate entries with '|'.
            this.Network(Device(Server, "type=1"),
                "[content]\ndevice=" + Server + "\nis_container=1\nobject_id=0/rec\nparent_id=0\nupnp_class=object.container\ntitle=録画番組\n",
                "[content]\ndevice=" + Server + "\nobject_id=0/rec/1\nparent_id=0/rec\nupnp_class=object.item.videoItem\ntitle=ニュース\n"
                + "arib_object_type=2\narib_copy_control_info=2\narib_ca_program_info=1\nupnp_tuned=0\nchannel_name=BS1\nchannel_nr=101\n"
                + "scheduled_start_time=2024-05-01T21:00:00\ndate=2024-05-01T00:00:00\nicon=http://192.168.0.10/icon.png\n"
                + "genres=ニュース|天気\nlong_descriptions=出演:山田|時間:21:00\nvideo_component_types=0xB3\naudio_component_types=3|2\n"
                + "caption_info=1|0\nres=http://192.168.0.10/1.ts http-get:*:video/mpeg:* 0:30:00 1572864000 1|rec/2.ts http-get:*:video/mp4:*\n",
                "[content]\ndevice=" + Other + "\nobject_id=0/other\n");
            var found = new ObjContainer();
            // EnumerateContents fills the caller's ObjContainer: the container lands in
            // foundContainers and the item in foundObjects.
            this.Open(Server).EnumerateContents(found);

            Assert.Equal(new[] { "0/rec 録画番組" }, found.foundContainers.Select(c => c.At_objectId + " " + c.Dc_title));
            var item = (CdsContainer)found.foundObjects.Single();
            // Coded keys come back typed: arib_object_type 2 as ARIB_BS, arib_copy_control_info 2
            // as "CopyOnce", arib_ca_program_info 1 as true and upnp_tuned 0 as false; keys not
            // given yield null.
            Assert.Equal(new object[] { "0/rec/1", "0/rec", null, "object.item.videoItem", "ニュース", AribObjectType.ARIB_BS, "CopyOnce", true, false, null, "BS1", "101" },
                new object[] { item.At_objectId, item.At_parentId, item.At_refID, item.Upnp_class, item.Dc_title, item.Arib_objectType, item.Arib_copyControlInfo, item.Arib_caProgramInfo, item.Upnp_tuned, item.Arib_multiViewInfo, item.Upnp_channelName, item.Upnp_channelNr });
            // Time and icon strings are parsed to DateTime and Uri; AirTuner_epg, absent like
            // AirTuner_thumbnailURI, is an empty string rather than null.
            Assert.Equal(new object[] { new DateTime(2024, 5, 1, 21, 0, 0), null, new DateTime(2024, 5, 1), new Uri("http://192.168.0.10/icon.png"), null, "" },
                new object[] { item.Upnp_scheduledStartTime, item.Upnp_scheduledEndTime, item.Dc_date, item.Upnp_icon, item.AirTuner_thumbnailURI, item.AirTuner_epg });
            Assert.Equal(new[] { "ニュース", "天気" }, item.Upnp_genre);
            // Each description splits at its first colon only, so "時間:21:00" becomes the key 時間
            // with the value 21:00.
            Assert.Equal(new[] { new KeyValuePair<string, string>("出演", "山田"), new KeyValuePair<string, string>("時間", "21:00") }, item.Arib_longDescription);
            // The text 0xB3 becomes the single byte 0xB3.
            Assert.Equal(new byte[] { 0xB3 }, item.Arib_videoComponentType);
            // Audio codes 3 and 2 map in order to Stereo and DualMono.
            Assert.Equal(new List<AribAudioComponentType> { AribAudioComponentType.Stereo, AribAudioComponentType.DualMono }, item.Arib_audioComponentType);
            Assert.Equal(new[] { true, false }, item.Arib_captionInfo);
            // Resources split at '|', then at spaces into URI, protocol info, duration, size and
            // seek flag. The first entry's flag 1 gives ByteBased. The second has only two fields,
            // so it gets an empty duration, size 0 and NotAvailable, which leaves the double
            // space.
            Assert.Equal(new[] { "http://192.168.0.10/1.ts http-get:*:video/mpeg:* 0:30:00 1572864000 ByteBased", "rec/2.ts http-get:*:video/mp4:*  0 NotAvailable" },
                item.Res.Select(r => r.Uri + " " + r.ProtocolInfo + " " + r.Duration + " " + r.Size + " " + r.SeekAvailability));
        }

        [Fact]
        public void PeerDeviceFailuresThrowTheirExceptions()
        {
            // The registration key sets how the SDK answers a registration; Screen has type=2, so
            // registration and browsing on it are refused as not a CDS device.
            this.Network(Device(Server, "type=1;registration=6"), Device(Screen, "type=2"));
            DMxPeerDeviceWrapper server = this.Open(Server), screen = this.Open(Screen);
            // With registration=6, the SDK's answer surfaces as TimeoutException.
            Assert.Throws<TimeoutException>(() => server.SetRegistrateStatus(true));
            Assert.Equal("Not a CDS Device", Assert.Throws<NotSupportedException>(() => screen.SetRegistrateStatus(true)).Message);
            Assert.Throws<NotSupportedException>(() => screen.EnumerateContents(new ObjContainer()));

            // The rewrite changes Server's registration answer to one that surfaces as
            // InvalidOperationException, and it drops Screen from the network.
            this.Network(Device(Server, "type=1;registration=1"));
            bmxsdk_network_changed();
            Assert.Throws<InvalidOperationException>(() => server.SetRegistrateStatus(true));
            // The screen left the network; an unknown device cannot be opened.
            Assert.Equal(ErrorMessage.DmsNotFoundError, Assert.Throws<InvalidOperationException>(() => screen.SetRegistrateStatus(true)).Message);
            Assert.Equal(ErrorMessage.DmsNotFoundError, Assert.Throws<InvalidOperationException>(() => screen.EnumerateContents(new ObjContainer())).Message);
            // A default BMxDevInfo names no known device, so the constructor itself throws.
            Assert.Equal(ErrorMessage.DmsNotFoundError, Assert.Throws<InvalidOperationException>(() => new DMxPeerDeviceWrapper(new BMxDevInfo())).Message);
            // Both wrappers are disposed even though their calls failed or their device left.
            server.Dispose();
            screen.Dispose();
        }
    }
}
