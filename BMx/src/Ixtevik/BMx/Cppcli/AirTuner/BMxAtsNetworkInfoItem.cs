/*
 * Copies one network interface's status out of a native record into managed fields: signal
 * figures, connection and LAN type, MAC address, Wi-Fi channel, DHCP flag, the four address
 * values, and the station SSID and band. CCdsControlWrapper.GetNetworkInfo fills the native record
 * as a local on its stack and builds this object before returning. Every value must therefore be
 * copied here, and no field points back into native memory.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    #region BMxAtsNetworkInfoItem
    /// <summary>
    /// BMxAtsNetworkInfoItem　クラス
    /// </summary>
    public sealed class BMxAtsNetworkInfoItem : IDisposable
    {
        private Int32 at_signalQuality;
        private Int32 at_signalLevel;
        private Int32 at_signalNoise;
        private ConnectionMode at_connectionMode;
        private String at_macAddress_;
        private LanType at_lanType;
        private Int32 at_wlanChannel;
        private Boolean at_dhcp;
        private Byte[] at_ipAddress;
        private Byte[] at_subnetMask;
        private Byte[] at_gateWay;
        private Byte[] at_dns;
        private String at_stationSSID;
        private StationBand at_stationBand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="at_networkInfoItem"></param>
        internal unsafe BMxAtsNetworkInfoItem(NetworkInfoItemNative* at_networkInfoItem)
        {
            // A null pointer leaves every field at its default (0, false, null), so callers get
            // null strings and arrays rather than an exception.
            if (new IntPtr(at_networkInfoItem) != IntPtr.Zero)
            {
                Encoding enc = Encoding.UTF8;
                
                {
                    // Offsets are byte counts because sizeof(SByte) is 1. The first field read is
                    // at 1028, and the integers sit 4 bytes apart up to 1040.
                    this.at_signalQuality = *(Int32*)((Byte*)at_networkInfoItem + 1028 * sizeof(SByte));
                    this.at_signalLevel = *(Int32*)((Byte*)at_networkInfoItem + 1032 * sizeof(SByte));
                    this.at_signalNoise = *(Int32*)((Byte*)at_networkInfoItem + 1036 * sizeof(SByte));
                    this.at_connectionMode = (ConnectionMode)(*(Int32*)((Byte*)at_networkInfoItem + 1040 * sizeof(SByte)));
                    // The MAC text field spans 256 bytes, from 1044 up to the LAN type at 1300.
                    this.at_macAddress_ = Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_networkInfoItem + 1044 * sizeof(SByte)), enc);
                    // Casting to an enum accepts any integer, so a value the enum doesn't define
                    // is kept as is rather than rejected; the same holds for the connection mode
                    // and station band.
                    this.at_lanType = (LanType)(*(Int32*)((Byte*)at_networkInfoItem + 1300 * sizeof(SByte)));
                    this.at_wlanChannel = *(Int32*)((Byte*)at_networkInfoItem + 1304 * sizeof(SByte));
                    // Any nonzero integer counts as DHCP on.
                    this.at_dhcp = ((0 == (*(Int32*)((Byte*)at_networkInfoItem + 1308 * sizeof(SByte)))) ? (false) : (true));
                    // The IP address, subnet mask, gateway and DNS are each decoded from a
                    // 256-byte text field (at 1312, 1568, 1824 and 2080) and then passed through
                    // Utf8toHexArray. Their properties therefore expose byte arrays, not text.
                    this.at_ipAddress = Cppcli.Common.Utf8toHexArray(Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_networkInfoItem + 1312 * sizeof(SByte)), enc));
                    this.at_subnetMask = Cppcli.Common.Utf8toHexArray(Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_networkInfoItem + 1568 * sizeof(SByte)), enc));
                    this.at_gateWay = Cppcli.Common.Utf8toHexArray(Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_networkInfoItem + 1824 * sizeof(SByte)), enc));
                    this.at_dns = Cppcli.Common.Utf8toHexArray(Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_networkInfoItem + 2080 * sizeof(SByte)), enc));
                    // The SSID text follows the DNS field at 2336, and the band integer comes 256
                    // bytes later at 2592.
                    this.at_stationSSID = Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_networkInfoItem + 2336 * sizeof(SByte)), enc);
                    this.at_stationBand = (StationBand)(*(Int32*)((Byte*)at_networkInfoItem + 2592 * sizeof(SByte)));
                }
            }
        }

        public Int32 At_signalQuality { get { return this.at_signalQuality; } }
        public Int32 At_signalLevel { get { return this.at_signalLevel; } }
        public Int32 At_signalNoise { get { return this.at_signalNoise; } }
        public ConnectionMode At_connectionMode { get { return this.at_connectionMode; } }
        public String At_macAddress_ { get { return this.at_macAddress_; } }
        public LanType At_lanType { get { return this.at_lanType; } }
        public Int32 At_wlanChannel { get { return this.at_wlanChannel; } }
        public Boolean Dhcp { [return: MarshalAs(UnmanagedType.U1)] get { return this.at_dhcp; } }
        public Byte[] At_ipAddress { get { return this.at_ipAddress; } }
        public Byte[] At_subnetMask { get { return this.at_subnetMask; } }
        public Byte[] At_gateWay { get { return this.at_gateWay; } }
        public Byte[] At_dns { get { return this.at_dns; } }
        public String At_stationSSID { get { return this.at_stationSSID; } }
        public StationBand At_stationBand { get { return this.at_stationBand; } }

        #region IDisposable メンバ

        /// <summary>
        /// Empty, because the object holds only managed copies.
        /// </summary>
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
    #endregion
}
