/*
 * Drives the tuner control end to end against the native BMxSdk library. The constructor writes a
 * data file describing one device (its tuner, storage, firmware, card, network, messages, XMPP
 * account and recordings) and points BMXSDK_DATA at it. It then finds the device through the
 * device finder, wraps it as a peer device and creates its ATS control. Tests call the ATC, CDS
 * and SR wrappers and compare what comes back with the data file's values. P/Invoke entry points
 * act as the device, raising ATS events and changing schedule states. The AtsUpdated handler
 * queues events, and AssertEvent takes them in order; Dispose undoes the setup in reverse.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Ixtevik.BMx.Cppcli;
using Ixtevik.BMx.Cppcli.AirTuner;
using Ixtevik.BMx.Data.AirTuner;
using Ixtevik.BMx.Type.AirTuner;
using Stubs;
using Xunit;

namespace Ixtevik.Tests.BMx
{
    /// <summary>
    /// The ATS control of a tuner that the stand-in SDK's data file describes, opened as a caller
    /// opens it: found by the device finder, its peer device, CreateArthur.
    /// </summary>
    [Collection("BMxSdk")]
    public class AtsTests : IDisposable
    {
        /// <summary>
        /// The same UDN keys the device section, ties every other section to it through device=,
        /// picks this device out of finder updates once parsed as a Guid, and addresses it in the
        /// native calls.
        /// </summary>
        private const string Udn = "6f1c2a3b-4d5e-4f60-8a9b-0c1d2e3f4a5b";
        /// <summary>
        /// Each value is something a test below expects back. For example, storage total 500 and
        /// used 120 give free 380; channels=30 gives a 30 of 30 scan progress; client_max=2 gives
        /// two client slots; the second message is already read; and recording 100 is protected.
        /// </summary>
        private const string Data = "[device]\nudn=" + Udn + "\ntype=1\nfriendly_name=Tuner\nair_tuner=1\n"
            + "[tuner]\ndevice=" + Udn + "\nname=Living room\nserial=SN-0042\nfirmware=1.2.0\narea_code=3\npower_supply=1\n"
            + "remote_category=2\nremote_type=1\nremote_account=tuner@example.org\nlast_channel=ch/0/1024\nrecord_channel=ch/0/1032\n"
            + "logging_level=1\ntuid=TUID-42\nclient_max=2\nremote_limit=720:00\nchannels=30\nprograms=3\nscan_ms=300\n"
            + "[storage]\ndevice=" + Udn + "\nstate=1\ntotal=500\nused=120\ntotal_byte=500000000000\nused_byte=120000000000\nbitrate=17000\n"
            + "[firmware]\ndevice=" + Udn + "\nuri=http://update.example.org/fw-1.3.0.bin\nversion=1.3.0\n"
            + "[card]\ndevice=" + Udn + "\nenable=1\nca_system_id=5\ncard_id=0000-1111-2222\nmaker_id=7\nversion=3\noriginal_rmp_maker_id=rmp-9\n"
            + "[network]\ndevice=" + Udn + "\nlan=1\nsignal_quality=80\nsignal_level=-40\nsignal_noise=-90\nconnection_mode=1\nmac=00:11:22:33:44:55\n"
            + "wlan_channel=36\ndhcp=1\nip=192.168.0.10\nmask=255.255.255.0\ngateway=192.168.0.1\ndns=192.168.0.53\nssid=home\nband=2\n"
            + "[message]\ndevice=" + Udn + "\ntype=0\nid=7\nobject_id=emm/7\ndate=2024-05-01\ntext=Card expires\ngroup_id=3\n"
            + "[message]\ndevice=" + Udn + "\ntype=1\nid=8\nobject_id=rcv/8\ndate=2024-05-02\ntext=Update ready\nreceiver_type=firmware\nread=1\n"
            + "[xmpp]\ndevice=" + Udn + "\nserver=xmpp.example.org\nport=5222\nusername=tuner42\npassword=secret\nid=42\n"
            + "[recorded]\ndevice=" + Udn + "\nid=100\nprotected=1\n[recorded]\ndevice=" + Udn + "\nid=101\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own data file, device
        /// and ATS control.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly DMxPeerDeviceWrapper device;
        private readonly IArthurAtsCtrl ats;
        /// <summary>
        /// Lets AssertEvent block until the handler adds the next event or the timeout runs out,
        /// instead of polling.
        /// </summary>
        private readonly BlockingCollection<BMxAtsEventArgs> events = new BlockingCollection<BMxAtsEventArgs>();

        // The device's side: raise an ATS event, move a schedule's state.
        [DllImport("BMxSdk")] private static extern int bmxsdk_raise_ats_event(string udn, int atsEvent, int atsResult, int[] info);
        /// <summary>
        /// Overloads of one native entry point that differ only in the element type of info: each
        /// event's arguments go down as the 32-bit signed, 32-bit unsigned or 64-bit array that
        /// event takes.
        /// </summary>
        [DllImport("BMxSdk")] private static extern int bmxsdk_raise_ats_event(string udn, int atsEvent, int atsResult, uint[] info);
        [DllImport("BMxSdk")] private static extern int bmxsdk_raise_ats_event(string udn, int atsEvent, int atsResult, long[] info);
        /// <summary>
        /// Changes a stored schedule's state from the device's side; the SR state-change callback
        /// reports such changes.
        /// </summary>
        [DllImport("BMxSdk")] private static extern int bmxsdk_set_schedule_state(string udn, uint id, RecScheduleState state);

        public AtsTests()
        {
            // The data file and the variable are in place before the finder runs, so the device it
            // reports is the one this file describes.
            File.WriteAllText(this.data, Data);
            Environment.SetEnvironmentVariable("BMXSDK_DATA", this.data);
            BMxDevInfo found = null;
            // An update either replaces found with a matching device info or leaves it as it was,
            // so updates for other devices or with no info never clear an earlier match.
            EventHandler<DevFinderEventArgs> onUpdated = (sender, e) => found = e.DeviceInfo != null && e.DeviceInfo.Udn == new Guid(Udn) ? e.DeviceInfo : found;
            DMxDevManagerWrapper finder = DMxDevManagerWrapper.GetInstance();
            finder.Updated += onUpdated;
            // The interface address passed here carries its own prefix length of 24. The handler
            // is removed as soon as the call returns, so the test relies on the matching update
            // arriving during the call.
            finder.PseudoStartFinding(new UnicastAddress(IPAddress.Parse("192.168.0.2"), 24));
            finder.Updated -= onUpdated;
            this.device = new DMxPeerDeviceWrapper(found);
            // AtsUpdated is subscribed only after CreateArthur, so events raised while the control
            // is being created are not queued.
            this.ats = CoreATCFactoryWrapper.CreateArthur(this.device);
            this.ats.AtsUpdated += (sender, e) => this.events.Add(e);
        }

        /// <summary>
        /// The ATS control is deleted through the factory before its peer device is disposed. Then
        /// the variable is cleared and the file removed, so the next test starts from nothing.
        /// </summary>
        public void Dispose()
        {
            CoreATCFactoryWrapper.DeleteArthur(this.ats);
            this.device.Dispose();
            Environment.SetEnvironmentVariable("BMXSDK_DATA", null);
            File.Delete(this.data);
        }

        /// <summary>
        /// Takes the next queued event, waiting up to 10 seconds, then compares its DTV event and
        /// its Args in order. Boxed values must match in type as well, so int 1, uint 1u and bool
        /// true are all different.
        /// </summary>
        private void AssertEvent(DTVEvent expected, params object[] args)
        {
            BMxAtsEventArgs e;
            Assert.True(this.events.TryTake(out e, 10000));
            Assert.Equal(expected, e.DtvEvent);
            Assert.Equal(args, e.Args.ToArray());
        }

        [Fact]
        public void AtsUpdatedCarriesTheArgsOfItsEvent()
        {
            // VOLUME's single int comes back as an int, and the raise call returns 1 for a known
            // device.
            Assert.Equal(1, bmxsdk_raise_ats_event(Udn, (int)DTVEvent.BMxATS_VOLUME, 0, new[] { 12 }));
            this.AssertEvent(DTVEvent.BMxATS_VOLUME, 12);
            bmxsdk_raise_ats_event(Udn, (int)DTVEvent.BMxATS_MUTE, 0, new[] { 1 });
            // MUTE is raised with int 1 but arrives as bool true, so this event's argument is
            // converted to a bool.
            this.AssertEvent(DTVEvent.BMxATS_MUTE, true);
            bmxsdk_raise_ats_event(Udn, (int)DTVEvent.BMxATS_SRVC_STATUS, 0, new uint[] { 0x100, 0x110, 1 });
            // SRVC_STATUS and RECVIEW_STATUS take unsigned arrays, so their arguments are compared
            // as uint.
            this.AssertEvent(DTVEvent.BMxATS_SRVC_STATUS, 0x100u, 0x110u, 1u);
            bmxsdk_raise_ats_event(Udn, (int)DTVEvent.BMxATS_RECVIEW_STATUS, 0, new uint[] { 95, 1, 0, 0 });
            this.AssertEvent(DTVEvent.BMxATS_RECVIEW_STATUS, 95u, 1u, 0u, 0u);
            // RECVIEW_RESUME and CURRENTTIME_CHANGE take 64-bit arrays, and their values stay
            // long.
            bmxsdk_raise_ats_event(Udn, (int)DTVEvent.BMxATS_RECVIEW_RESUME, 0, new[] { 17000000L, 5400L });
            this.AssertEvent(DTVEvent.BMxATS_RECVIEW_RESUME, 17000000L, 5400L);
            bmxsdk_raise_ats_event(Udn, (int)DTVEvent.BMxATS_CURRENTTIME_CHANGE, 0, new[] { 1714564800L });
            this.AssertEvent(DTVEvent.BMxATS_CURRENTTIME_CHANGE, 1714564800L);
            // Any other event carries the SDK's result.
            bmxsdk_raise_ats_event(Udn, (int)DTVEvent.BMxATS_EPGSCAN, 4, (int[])null);
            // The call above casts null to int[] because a bare null would match all three
            // overloads. With no info array, Args hold only the result 4.
            this.AssertEvent(DTVEvent.BMxATS_EPGSCAN, 4);
        }

        [Fact]
        public void ScansReportTheirEndAsAtsEvents()
        {
            IAtcControlWrapper atc = this.ats.GetIAtcControlWrapper();
            ICdsControlWrapper cds = this.ats.GetICdsControlWrapper();
            // No scan has run yet, so the channel scan state reads UNKNOWN.
            Assert.Equal(BMxAtsScanState.UNKNOWN, cds.GetScanInfo(BMxAtsScanType.CHANNEL_SCAN, false).ScanState);

            // The returned ScanID identifies this scan for cancellation, and the state reads
            // PROGRESS while it runs.
            BMxScanInfo scan = atc.StartChannelScan(BroadcastTypes.Terrestrial, AreaCode.Kinki);
            Assert.Equal(BMxAtsScanState.PROGRESS, cds.GetScanInfo(BMxAtsScanType.CHANNEL_SCAN, true).ScanState);
            // A cancel returns 0, and the end arrives as a CHANNELSCAN event whose single argument
            // is the CANCELED state as an int.
            Assert.Equal(0, atc.CancelChannelScan(scan.ScanID));
            this.AssertEvent(DTVEvent.BMxATS_CHANNELSCAN, (int)BMxAtsScanState.CANCELED);
            // A cancelled scan leaves the area code at the data file's 3, not the Kinki the scan
            // asked for.
            Assert.Equal(3, cds.GetTunerInfo(false).At_areaCode);

            // A second scan gets a different ID and, left alone, completes within AssertEvent's
            // wait.
            BMxScanInfo again = atc.StartChannelScan(BroadcastTypes.Bs, AreaCode.Kinki);
            Assert.NotEqual(scan.ScanID, again.ScanID);
            this.AssertEvent(DTVEvent.BMxATS_CHANNELSCAN, (int)BMxAtsScanState.COMPLETE);
            BMxAtsScanProgress progress = cds.GetScanInfo(BMxAtsScanType.CHANNEL_SCAN, false);
            // Completion reports the full progress: the data file's 30 channels as both count and
            // total.
            Assert.Equal(new object[] { BMxAtsScanType.CHANNEL_SCAN, BMxAtsScanState.COMPLETE, 30u, 30u }, new object[] { progress.ScanType, progress.ScanState, progress.ProgressCount, progress.ProgressTotal });
            // Only a completed scan writes its area code into the tuner info.
            Assert.Equal((int)AreaCode.Kinki, cds.GetTunerInfo(false).At_areaCode);

            // Program scans follow the same pattern, reporting their end through EPGSCAN events.
            BMxScanInfo programs = atc.StartProgramScan();
            Assert.Equal(0, atc.CancelProgramScan(programs.ScanID));
            this.AssertEvent(DTVEvent.BMxATS_EPGSCAN, (int)BMxAtsScanState.CANCELED);
            atc.StartProgramScan();
            this.AssertEvent(DTVEvent.BMxATS_EPGSCAN, (int)BMxAtsScanState.COMPLETE);
        }

        [Fact]
        public void AtcSettingsAreKeptAndReadBack()
        {
            IAtcControlWrapper atc = this.ats.GetIAtcControlWrapper();
            ICdsControlWrapper cds = this.ats.GetICdsControlWrapper();
            string last, recording, firmware;
            StorageState storage;

            // The last channel comes from the data file, and the firmware update state is 0 until
            // an update is asked for.
            atc.GetLastChannel(out last);
            Assert.Equal("ch/0/1024", last);
            Assert.Equal(0, cds.GetFwUpdateState());
            // The URI goes down as UTF-8 bytes and must equal the firmware section's uri; the
            // failure test shows another URI throws. Afterwards the update state reads 1.
            atc.UpdateFirmware(Encoding.UTF8.GetBytes("http://update.example.org/fw-1.3.0.bin"));
            Assert.Equal(1, cds.GetFwUpdateState());
            // After FormatDrive and the update, the versatile state still holds the data file's
            // channels and Ready storage, while the firmware version is now 1.3.0 from the
            // firmware section instead of 1.2.0.
            atc.FormatDrive();
            atc.GetStateVersatile(out last, out recording, out storage, out firmware);
            Assert.Equal(new object[] { "ch/0/1024", "ch/0/1032", StorageState.Ready, "1.3.0" }, new object[] { last, recording, storage, firmware });

            Assert.False(cds.GetSimpleCertifyState());
            // Pairing returns 0 and turns the simple-certify state on.
            Assert.Equal(0, atc.ExecutePairing(true));
            Assert.True(cds.GetSimpleCertifyState());
            // logging_level=1 in the data file reads back as Error, and a set level is read back
            // as set.
            Assert.Equal(LoggingLevel.Error, atc.GetLoggingLevel());
            atc.SetLoggingLevel(LoggingLevel.Debug);
            Assert.Equal(LoggingLevel.Debug, atc.GetLoggingLevel());
            // System time is only checked to be within a minute of the local clock.
            Assert.InRange(atc.GetSystemTime(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            // An enabled, manual, non-UPnP setting with ports 8080 and 80 gives mask 0x100B and
            // TCP text "8080::80". The port helpers parse the numbers back out of that text.
            atc.SetRemoteSetting(new BMxAtsCloudTunerRemoteSetting(new CloudTunerConnectParameter { IsEnabled = true, InternalPort = 8080, ExternalPort = 80 }));
            BMxAtsCloudTunerRemoteSetting remote = atc.GetRemoteSetting();
            Assert.Equal(new object[] { 0x100Bu, "8080::80", 8080u, 80u }, new object[] { remote.TypeMask, remote.TcpStatic, remote.GetTcpInternalPort(), remote.GetTcpExternalPort() });

            // The two flags land as attenuator true and power supply false. The same read shows
            // FormatDrive's effect: used 0, and free equal to the total of 500 and 500000000000
            // bytes.
            Assert.Equal(0, atc.SetTunerSetting(true, false));
            BMxAtsTunerInfo tuner = cds.GetTunerInfo(true);
            Assert.Equal(new object[] { true, false, 0, 500, 0L, 500000000000L, "1.3.0" }, new object[] { tuner.At_attenuator, tuner.At_powerSupply, tuner.At_storageUsed, tuner.At_storageFree, tuner.At_storageUsedByte, tuner.At_storageFreeByte, tuner.At_fwVersion });
        }

        [Fact]
        public void ClientIdsAreRegisteredAndEnciphered()
        {
            IAtcControlWrapper atc = this.ats.GetIAtcControlWrapper();
            byte[] first = { 1, 2, 3 }, second = { 4, 5 };
            bool registrable;
            uint free;

            // client_max=2 gives two slots, so an unregistered ID verifies as registrable with 2
            // free.
            atc.VerifyClientID(first, out registrable, out free);
            Assert.Equal(new object[] { true, 2u }, new object[] { registrable, free });
            // Registering takes a slot, leaving 1 free. Registering the same ID again reports it
            // as not registrable and takes nothing.
            atc.RegistClientID(first, out registrable, out free);
            Assert.Equal(new object[] { true, 1u }, new object[] { registrable, free });
            atc.RegistClientID(first, out registrable, out free);
            Assert.Equal(new object[] { false, 1u }, new object[] { registrable, free });
            // The second ID fills the last slot, so a third ID is not registrable and 0 slots are
            // free.
            atc.RegistClientID(second, out registrable, out free);
            atc.VerifyClientID(new byte[] { 6 }, out registrable, out free);
            Assert.Equal(new object[] { false, 0u }, new object[] { registrable, free });

            // The tuner string enciphers the device's TUID for the client; EncryptClientID gives it back.
            byte[] tunerString = atc.GetTunerString(first);
            Assert.NotEqual(Encoding.UTF8.GetBytes("TUID-42"), tunerString);
            Assert.Equal(Encoding.UTF8.GetBytes("TUID-42"), atc.EncryptClientID(first, tunerString));
            byte[] date, remaining;
            // Both outputs are UTF-8 bytes: today's date as yyyy-MM-dd and the data file's
            // remote_limit text.
            atc.GetRemoteLimit(first, out date, out remaining);
            Assert.Equal(new[] { DateTime.Now.ToString("yyyy-MM-dd"), "720:00" }, new[] { Encoding.UTF8.GetString(date), Encoding.UTF8.GetString(remaining) });

            // A deleted ID is unknown, so asking for its tuner string throws ArgumentException.
            atc.DeleteClientID(first);
            Assert.Throws<ArgumentException>(() => atc.GetTunerString(first));
            // ResetClientID frees every slot, so the second ID that was still registered verifies
            // as registrable again with 2 free.
            atc.ResetClientID();
            atc.VerifyClientID(second, out registrable, out free);
            Assert.Equal(new object[] { true, 2u }, new object[] { registrable, free });
        }

        [Fact]
        public void CdsKeepsCacheObservationsReadStatesAndContentStates()
        {
            ICdsControlWrapper cds = this.ats.GetICdsControlWrapper();
            // The cache starts disabled, and GenerateCache turns it on.
            Assert.False(cds.IsCacheEnabled());
            cds.GenerateCache();
            Assert.True(cds.IsCacheEnabled());
            // Stopping an observed object returns 0; stopping it again, once it is no longer
            // observed, returns -1.
            Assert.Equal(0, cds.StartObserve("ch/0/1024", BMxAtsScanType.CHANNEL_SCAN));
            Assert.Equal(0, cds.StopObserve("ch/0/1024"));
            Assert.Equal(-1, cds.StopObserve("ch/0/1024"));

            // The EMM message starts unread, and reading it by id 7 marks it read. The same id
            // under RECEIVER_MESSAGE returns -1 because message 7 is an EMM message.
            Assert.False(cds.GetMessageList(BMxAtsMessageType.EMM_MESSAGE, false).Mails.Single().Reading);
            Assert.Equal(0, cds.ReadMessage(BMxAtsMessageType.EMM_MESSAGE, 7, true));
            Assert.True(cds.GetMessageList(BMxAtsMessageType.EMM_MESSAGE, true).Mails.Single().Reading);
            Assert.Equal(-1, cds.ReadMessage(BMxAtsMessageType.RECEIVER_MESSAGE, 7, true));

            // The first change of recording 101 with first state NotViewed returns 0; a second
            // call that again gives NotViewed returns -1.
            Assert.Equal(0, cds.SetPlayingState(101, ViewingState.NotViewed, 0, ViewingState.Viewing, 30));
            Assert.Equal(-1, cds.SetPlayingState(101, ViewingState.NotViewed, 0, ViewingState.Viewed, 60));
            // A protected recording cannot be deleted (-1). Once unprotected it deletes (0), and a
            // deleted recording cannot be protected (-1).
            Assert.Equal(0, cds.SetProtection(101, true));
            Assert.Equal(-1, cds.DeleteContent(101));
            Assert.Equal(0, cds.SetProtection(101, false));
            Assert.Equal(0, cds.DeleteContent(101));
            Assert.Equal(-1, cds.SetProtection(101, true));
        }

        [Fact]
        public void NativeRecordsAreReadAtTheirOffsets()
        {
            ICdsControlWrapper cds = this.ats.GetICdsControlWrapper();
            // The expected values are the data file's tuner and storage entries, plus free storage
            // computed as total minus used: 500 - 120 = 380, and 500000000000 - 120000000000 =
            // 380000000000.
            BMxAtsTunerInfo t = cds.GetTunerInfo(false);
            Assert.Equal(new object[] { "Living room", "SN-0042", "1.2.0", false, true, StorageState.Ready, 500, 120, 380, 500000000000L, 120000000000L, 380000000000L, 17000, 3 },
                new object[] { t.At_deviceName, t.At_serialNumber, t.At_fwVersion, t.At_attenuator, t.At_powerSupply, t.At_storageState, t.At_storageTotal, t.At_storageUsed, t.At_storageFree, t.At_storageTotalByte, t.At_storageUsedByte, t.At_storageFreeByte, t.At_storageAssumeBitrate, t.At_areaCode });
            // remote_category, remote_type and remote_account come back through the nested
            // At_remoteControl.
            Assert.Equal(new object[] { RemoteControlCategory.Remote, RemoteControlType.Xmpp, "tuner@example.org" }, new object[] { t.At_remoteControl.RemoteControl, t.At_remoteControl.Type, t.At_remoteControl.Account });

            // card_id, maker_id and version come back nested in At_cardID; enable=1 reads as true.
            BMxCardInfo c = cds.GetCardInfo(false);
            Assert.Equal(new object[] { true, 5, "0000-1111-2222", 7, 3, "rmp-9" }, new object[] { c.At_enable, c.At_caSystemID, c.At_cardID.CardID, c.At_cardID.MakerID, c.At_cardID.Version, c.At_originalRmpMakerID });

            // The network section's codes come back as their enums, and dhcp=1 reads as Dhcp true.
            BMxAtsNetworkInfoItem n = cds.GetNetworkInfo(LanType.Wireless, false, 5);
            Assert.Equal(new object[] { 80, -40, -90, ConnectionMode.Infrastructure, "00:11:22:33:44:55", LanType.Wireless, 36, true, "home", StationBand.Band5GHz },
                new object[] { n.At_signalQuality, n.At_signalLevel, n.At_signalNoise, n.At_connectionMode, n.At_macAddress_, n.At_lanType, n.At_wlanChannel, n.Dhcp, n.At_stationSSID, n.At_stationBand });
            // Address fields are UTF-8 bytes of the dotted text, so the expected strings are
            // encoded before comparing.
            Assert.Equal(new[] { "192.168.0.10", "255.255.255.0", "192.168.0.1", "192.168.0.53" }.Select(Encoding.UTF8.GetBytes), new[] { n.At_ipAddress, n.At_subnetMask, n.At_gateWay, n.At_dns });

            // An EMM message carries its group and message IDs, a receiver message its type.
            BMxMailInfo emm = cds.GetMessageList(BMxAtsMessageType.EMM_MESSAGE, false).Mails.Single();
            // Fields a message type lacks come back empty: the EMM message has a null receiver
            // type, and the receiver message has group and message IDs of 0 even though its id is
            // 8.
            Assert.Equal(new object[] { "emm/7", "2024-05-01", "Card expires", 3, 7, false, null }, new object[] { emm.ObjectID, emm.Date, emm.Discription, emm.CaBroadcasterGroupID, emm.MessageID, emm.Reading, emm.ReceiverMessageType });
            BMxMailInfo receiver = cds.GetMessageList(BMxAtsMessageType.RECEIVER_MESSAGE, false).Mails.Single();
            Assert.Equal(new object[] { "rcv/8", "Update ready", 0, 0, true, "firmware" }, new object[] { receiver.ObjectID, receiver.Discription, receiver.CaBroadcasterGroupID, receiver.MessageID, receiver.Reading, receiver.ReceiverMessageType });

            // The account fields all come back as strings, port and id included.
            BMxAtsCloudTunerXmppAccontInfo x = this.ats.GetIAtcControlWrapper().GetXmppAccount();
            Assert.Equal(new[] { "xmpp.example.org", "5222", "tuner42", "secret", "42" }, new[] { x.Server, x.Port, x.Username, x.Password, x.Id });
        }

        /// <summary>
        /// Sets every field, varying the title and service ID by id so that two schedules differ;
        /// for example, id 2 gives service 0x0402.
        /// </summary>
        private static BMxRecScheduleInfo Schedule(uint id, RecScheduleState state)
        {
            return new BMxRecScheduleInfo
            {
                AtId = id, Title = "News " + id, Label = "label", Class = ReservationTypes.RecSchedule, DesiredPriority = RecordProtection.High,
                DesiredRecordQuality = VideoQuality.HdP, ScheduledEventId = 0x1234, ScheduledNetworkId = 4, ScheduledTransportStreamId = 0x4010,
                ScheduledServiceId = (ushort)(0x0400 + id), ScheduledBroadcastType = BroadcastTypes.Bs, ScheduledStartDateTime = new DateTime(2024, 5, 1, 21, 0, 0),
                ScheduledDuration = TimeSpan.FromMinutes(54), TotalDesiredRecordCount = 3, TimeMigration = true, ScheduleState = state,
                CurrentRecordCount = 1, FailRecordCount = 2, FailRecordState = 5, RepeatDayOfTheWeek = 0x3E, Keyword = "ニュース", GenreCode = 0x0100,
            };
        }

        /// <summary>
        /// Reads every public property by reflection so a comparison covers all of them. Both sides
        /// use the same GetProperties order.
        /// </summary>
        private static object[] Fields(BMxRecScheduleInfo schedule)
        {
            return typeof(BMxRecScheduleInfo).GetProperties().Select(p => p.GetValue(schedule)).ToArray();
        }

        [Fact]
        public void SchedulesAreStoredReadBackAndReportStateChanges()
        {
            ISrControlWrapper sr = this.ats.GetISrControlWrapper();
            int changes = 0;
            // The callback only counts calls, so the count shows which state changes are reported.
            sr.SetStateChangeCallback(() => changes++);
            sr.SetRecordschedule(Schedule(1, RecScheduleState.Waiting));
            sr.SetRecordschedule(Schedule(2, RecScheduleState.Waiting));
            ReadOnlyCollection<BMxRecScheduleInfo> list;
            sr.GetRecordScheduleList(out list);
            // Both schedules come back with every property intact, in the order they were set.
            Assert.Equal(new[] { Fields(Schedule(1, RecScheduleState.Waiting)), Fields(Schedule(2, RecScheduleState.Waiting)) }, list.Select(Fields));
            var browsed = new List<object[]>();
            // Browsing calls back once per schedule with its zero-based index and the total.
            sr.BrowseRecordSchedules((index, total, schedule) => browsed.Add(new object[] { index, total, schedule.AtId }));
            Assert.Equal(new[] { new object[] { 0u, 2u, 1u }, new object[] { 1u, 2u, 2u } }, browsed);

            bool recording;
            BroadcastTypes type;
            ushort service;
            // Nothing is recording while both schedules are Waiting.
            sr.GetRecordState(out recording, out type, out service);
            Assert.False(recording);
            // Moving schedule 2 to Recording from the device's side fires the callback once. The
            // record state then shows that schedule's Bs broadcast type and service 0x0402.
            Assert.Equal(0, bmxsdk_set_schedule_state(Udn, 2, RecScheduleState.Recording));
            Assert.Equal(1, changes);
            sr.GetRecordState(out recording, out type, out service);
            Assert.Equal(new object[] { true, BroadcastTypes.Bs, (ushort)0x0402 }, new object[] { recording, type, service });
            // Setting the state the schedule already has fires nothing; moving it on to
            // SuccessToRecord fires once more.
            sr.SetRecordschedule(Schedule(2, RecScheduleState.Recording));
            Assert.Equal(1, changes);
            sr.SetRecordschedule(Schedule(2, RecScheduleState.SuccessToRecord));
            Assert.Equal(2, changes);

            // Deleting schedule 1 leaves only schedule 2, and ResetAll returns 0 and removes every
            // schedule.
            sr.DeleteRecordschedule(1);
            sr.GetRecordScheduleList(out list);
            Assert.Equal(2u, list.Single().AtId);
            Assert.Equal(0, this.ats.GetIAtcControlWrapper().ResetAll());
            sr.GetRecordScheduleList(out list);
            Assert.Empty(list);
        }

        // Each native code maps to its enum value; a code with none leaves the type's default.
        [Theory]
        [InlineData(ReservationTypes.KeywordRecSchedule, RecordProtection.High, VideoQuality.D4P, BroadcastTypes.Cs, RecScheduleState.FailToRecord, false)]
        [InlineData((ReservationTypes)5, (RecordProtection)2, (VideoQuality)3, (BroadcastTypes)7, (RecScheduleState)9, true)]
        public void ScheduleCodesMapToTheirEnums(ReservationTypes reservation, RecordProtection priority, VideoQuality quality, BroadcastTypes broadcast, RecScheduleState state, bool unmapped)
        {
            ISrControlWrapper sr = this.ats.GetISrControlWrapper();
            // Only the five coded fields are set, and the rest keep the type's defaults.
            sr.SetRecordschedule(new BMxRecScheduleInfo { Class = reservation, DesiredPriority = priority, DesiredRecordQuality = quality, ScheduledBroadcastType = broadcast, ScheduleState = state });
            ReadOnlyCollection<BMxRecScheduleInfo> list;
            sr.GetRecordScheduleList(out list);
            // Single also checks that this is the only schedule, since the data file holds none.
            BMxRecScheduleInfo back = list.Single();
            object[] expected = unmapped ? new object[] { ReservationTypes.ViewSchedule, RecordProtection.Normal, VideoQuality.Default, BroadcastTypes.Terrestrial, RecScheduleState.NotObtained }
                : new object[] { reservation, priority, quality, broadcast, state };
            Assert.Equal(expected, new object[] { back.Class, back.DesiredPriority, back.DesiredRecordQuality, back.ScheduledBroadcastType, back.ScheduleState });
        }

        [Fact]
        public void FailuresThrowOrComeBackAsResults()
        {
            IAtcControlWrapper atc = this.ats.GetIAtcControlWrapper();
            ICdsControlWrapper cds = this.ats.GetICdsControlWrapper();
            // SDK statuses: 2 InvalidArgument, 3 NotSupported, 1 Failed.
            Assert.Throws<ArgumentException>(() => atc.SetLoggingLevel((LoggingLevel)9));
            // InvalidArgument statuses surface as ArgumentException: an undefined logging level, a
            // firmware URI other than the data file's, and a schedule id that isn't stored.
            Assert.Throws<ArgumentException>(() => atc.UpdateFirmware(Encoding.UTF8.GetBytes("http://elsewhere.example.org/fw.bin")));
            Assert.Throws<ArgumentException>(() => this.ats.GetISrControlWrapper().DeleteRecordschedule(5));
            // Wired LAN info comes back NotSupported and throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => cds.GetNetworkInfo(LanType.Wired, false, 5));
            atc.StartProgramScan();
            // A second program scan while one is running fails and throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => atc.StartProgramScan());
            // Int results come back as they are.
            Assert.Equal(-1, atc.CancelChannelScan("channelscan-9"));
            // Methods that return int don't throw: an unknown scan ID, the protected recording 100
            // and the unknown recording 999 all give -1.
            Assert.Equal(-1, cds.DeleteContent(100));
            Assert.Equal(-1, cds.DeleteContent(999));
        }
    }
}
