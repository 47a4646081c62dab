/*
 * Copies a tuner's identity, settings and storage figures out of a native record into managed
 * fields. The remote control block becomes a nested BMxAtsRemoteControl.
 * CCdsControlWrapper.GetTunerInfo fills the record as a local on its stack and builds this object
 * before returning, so every value, the nested object included, must be copied here.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    #region BMxAtsTunerInfo
    /// <summary>
    /// BMxAtsTunerInfo　クラス
    /// </summary>
    public sealed class BMxAtsTunerInfo : IDisposable
    {
        private String at_deviceName;
        private String at_fwVersion;
        private String at_serialNumber;
        private Boolean at_attenuator;
        private Boolean at_powerSupply;
        private StorageState at_storageState;
	    private Int32 at_storageTotal;
	    private Int32 at_storageUsed;
	    private Int32 at_storageFree;
	    private Int64 at_storageTotalByte;
	    private Int64 at_storageUsedByte;
	    private Int64 at_storageFreeByte;
	    private Int32 at_storageAssumeBitrate;
	    private Int32 at_areaCode;
        private BMxAtsRemoteControl at_remoteControl;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="at_tunerInfo">チューナーインフォ取得ポインタ</param>
        internal unsafe BMxAtsTunerInfo(TunerInfoNative* at_tunerInfo)
        {
            // With a null pointer no field is set: texts are null, flags false, numbers 0 and
            // At_remoteControl null.
            if (new IntPtr(at_tunerInfo) != IntPtr.Zero)
            {
                // The three texts are 256-byte UTF-8 fields at 1028, 1284 and 1540. In the record
                // the serial number comes before the firmware version, even though the fields are
                // declared the other way round.
                this.at_deviceName = Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_tunerInfo + 1028 * sizeof(SByte)), Encoding.UTF8);
                this.at_serialNumber = Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_tunerInfo + 1284 * sizeof(SByte)), Encoding.UTF8);
                this.at_fwVersion = Cppcli.Common.Ptr2Str((SByte*)((Byte*)at_tunerInfo + 1540 * sizeof(SByte)), Encoding.UTF8);
                // A nonzero integer means on, for both the attenuator and the power supply flag.
                this.at_attenuator = ((0 == (*(Int32*)((Byte*)at_tunerInfo + 1796 * sizeof(SByte)))) ? (false) : (true));
                this.at_powerSupply = ((0 == (*(Int32*)((Byte*)at_tunerInfo + 1800 * sizeof(SByte)))) ? (false) : (true));
                this.at_storageState = (StorageState)(*(Int32*)((Byte*)at_tunerInfo + 1804 * sizeof(SByte)));    // 強制的に列挙型にキャストします。
                // Storage figures come twice: as Int32 at 1808, 1812 and 1816, and as Int64 at
                // 1824, 1832 and 1840. The properties return each set as read, without converting
                // one into the other.
                this.at_storageTotal = *(Int32*)((Byte*)at_tunerInfo + 1808 * sizeof(SByte));
                this.at_storageUsed = *(Int32*)((Byte*)at_tunerInfo + 1812 * sizeof(SByte));
                this.at_storageFree = *(Int32*)((Byte*)at_tunerInfo + 1816 * sizeof(SByte));
                // The 4 bytes after the Int32 at 1816 (1820 to 1823) are skipped, so the first
                // Int64 starts at 1824, a multiple of 8.
                this.at_storageTotalByte = *(Int64*)((Byte*)at_tunerInfo + 1824 * sizeof(SByte));
                this.at_storageUsedByte = *(Int64*)((Byte*)at_tunerInfo + 1832 * sizeof(SByte));
                this.at_storageFreeByte = *(Int64*)((Byte*)at_tunerInfo + 1840 * sizeof(SByte));
                this.at_storageAssumeBitrate = *(Int32*)((Byte*)at_tunerInfo + 1848 * sizeof(SByte));
                this.at_areaCode = *(Int32*)((Byte*)at_tunerInfo + 1852 * sizeof(SByte));
                // The nested reader takes the block at 1856, so its category is read at 1856, its
                // type at 1860 and its account text from 1864.
                this.at_remoteControl = new BMxAtsRemoteControl((RemoteControlNative*)((Byte*)at_tunerInfo + 1856 * sizeof(SByte)));
            }
        }

        public String At_deviceName { get { return this.at_deviceName; } }
        public String At_serialNumber { get { return this.at_serialNumber; } }
        public String At_fwVersion { get { return this.at_fwVersion; } }
        public Boolean At_attenuator { [return: MarshalAs(UnmanagedType.U1)] get { return this.at_attenuator; } }
        public Boolean At_powerSupply { [return: MarshalAs(UnmanagedType.U1)] get { return this.at_powerSupply; } }
        public StorageState At_storageState { get { return this.at_storageState; } }
        public Int32 At_storageTotal { get { return this.at_storageTotal; } }
        public Int32 At_storageFree { get { return this.at_storageFree; } }
        public Int32 At_storageUsed { get { return this.at_storageUsed; } }
        public Int64 At_storageTotalByte { get { return this.at_storageTotalByte; } }
        public Int64 At_storageFreeByte { get { return this.at_storageFreeByte; } }
        public Int64 At_storageUsedByte { get { return this.at_storageUsedByte; } }
        public Int32 At_storageAssumeBitrate { get { return this.at_storageAssumeBitrate; } }
        public Int32 At_areaCode { get { return this.at_areaCode; } }
        public BMxAtsRemoteControl At_remoteControl { get { return this.at_remoteControl; } }

        #region IDisposable メンバ

        /// <summary>
        /// Empty, and At_remoteControl is not disposed along with this object.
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
