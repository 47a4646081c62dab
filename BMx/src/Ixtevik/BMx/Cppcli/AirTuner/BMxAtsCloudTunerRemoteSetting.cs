/*
 * Converts remote P2P connection settings between the form the application edits
 * (CloudTunerConnectParameter) and the fixed-layout native record the tuner SDK reads and writes.
 * The public constructor turns the enabled, automatic, UPnP and port choices into a type mask plus
 * a TCP text of the form "internal::external". The unsafe constructor reads the same mask and
 * texts back from a native record and parses the ports out of the TCP text.
 * GetCloudTunerConnectParameter turns a mask and TCP text back into a parameter object, and
 * CAtcControlWrapper copies TypeMask, UdpStatic and TcpStatic into the native record when sending.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Type;
using Ixtevik.BMx.Data.AirTuner;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    #region BMxAtsCloudTunerRemoteSetting
    /// <summary>
    /// Holds one remote setting as the mask, the UDP and TCP texts and the two parsed TCP ports. It
    /// keeps no native memory, so both Dispose methods release nothing.
    /// </summary>
    public sealed class BMxAtsCloudTunerRemoteSetting : IDisposable
    {
        // リモートP2P接続方法
        private UInt32 at_remoteP2pTypeMask;
        // UDP固定情報
        private String at_udpStatic;
        // TCP固定情報
        private String at_tcpStatic;
        private UInt32 tcpExternalPort;
        private UInt32 tcpInternalPort; 

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="param"></param>
        public BMxAtsCloudTunerRemoteSetting(CloudTunerConnectParameter param)
        {
            // リモートP2P接続方法
            at_remoteP2pTypeMask = 0;

            // Every path starts from a disabled setting: mask 0, empty texts and ports 0, which
            // GetCloudTunerConnectParameter reads back as disabled. Only the manual branch below
            // sets the TCP text or the ports, so a disabled or automatic setting keeps both texts
            // empty.
            at_udpStatic = "";
            at_tcpStatic = "";
            tcpInternalPort = 0;
            tcpExternalPort = 0;

            // 設定
            if (param.IsEnabled)
            {
                if (param.IsAutoSetting)
                {   // 自動設定
                    if (param.IsUseUpnp)
                    {
                        // 0x040B, 0x000B and 0x100B are the only nonzero masks this constructor
                        // writes, and they are exactly the values GetCloudTunerConnectParameter
                        // recognises, so changing one here means changing its case there too.
                        at_remoteP2pTypeMask = 0x040B;
                    }
                    else
                    {   // UPnPの名前を除き完全に同一。
                        at_remoteP2pTypeMask = 0x000B;
                    }
                }
                else
                {   // 手動設定
                    at_remoteP2pTypeMask = 0x100B;

                    // UDP固定情報　常に空
                    // TCP固定情報
                    if (param.InternalPort != 0 && param.ExternalPort != 0)
                    {
                        // A zero port becomes an empty side, but the separator stays. Internal
                        // 5000 and external 6000 give "5000::6000", 0 and 6000 give "::6000", and
                        // 5000 and 0 give "5000::". When both are 0 none of these branches runs
                        // and the text stays empty.
                        this.at_tcpStatic = param.InternalPort + "::" + param.ExternalPort;
                    }
                    else if (param.InternalPort == 0 && param.ExternalPort != 0)
                    {
                        this.at_tcpStatic = "::" + param.ExternalPort;
                    }
                    else if (param.InternalPort != 0 && param.ExternalPort == 0)
                    {
                        this.at_tcpStatic = param.InternalPort + "::";
                    }

                    // The ports are kept as given, zeros included, so GetTcpInternalPort and
                    // GetTcpExternalPort return them without reparsing the text.
                    tcpExternalPort = param.ExternalPort;
                    tcpInternalPort = param.InternalPort;
                }

            }   // if (param.IsEnabled)

        }   // public BMxAtsCloudTunerRemoteSetting(CloudTunerConnectParameter param)

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="setting"></param>
        internal unsafe BMxAtsCloudTunerRemoteSetting(CloudTunerRemoteSettingNative* setting)
        {
            // The native record is read at fixed byte offsets: the mask is the first 4 bytes, the
            // UDP text starts at 4 and the TCP text at 284. SetRemoteSetting copies each text with
            // a 280-byte limit, which is the distance from 4 to 284.
            Encoding enc = Encoding.UTF8;

            // リモートP2P接続方法
            at_remoteP2pTypeMask = *(UInt32*)setting;

            at_udpStatic = Cppcli.Common.Ptr2Str((SByte*)((Byte*)setting + 4), enc);
            at_tcpStatic = Cppcli.Common.Ptr2Str((SByte*)((Byte*)setting + 284), enc);
            // An empty or null TCP text means no ports, which matches what the public constructor
            // writes for two zero ports.
            if (String.IsNullOrEmpty(at_tcpStatic))
            {
                tcpInternalPort = 0;
                tcpExternalPort = 0;
            }
            else
            {
                Int32 pos;

                // The internal port is the text before the first colon. A colon at position 0 (as
                // in "::6000") or no colon at all (IndexOf gives -1) yields 0. Convert.ToInt32
                // throws FormatException on non-digit text and OverflowException above
                // Int32.MaxValue, so a malformed text from the SDK stops construction.
                pos = at_tcpStatic.IndexOf(":");
                if (pos > 0)
                {
                    String port = at_tcpStatic.Substring(0, pos);
                    if (String.IsNullOrEmpty(port))
                    {
                        this.tcpInternalPort = 0;
                    }
                    else
                    {
                        this.tcpInternalPort = (UInt32)Convert.ToInt32(port);
                    }
                }
                else
                {
                    this.tcpInternalPort = 0;
                }

                // The external port is the text after the last colon. In "5000::6000" LastIndexOf
                // gives 5 and Substring(6) gives "6000", while "5000::" leaves an empty tail that
                // becomes 0. A text with no colon, or whose only colon is first, also gives 0.
                pos = at_tcpStatic.LastIndexOf(":");
                if (pos > 0)
                {
                    String port = at_tcpStatic.Substring(pos + 1);
                    if (String.IsNullOrEmpty(port))
                    {
                        this.tcpExternalPort = 0;
                    }
                    else
                    {
                        this.tcpExternalPort = (UInt32)Convert.ToInt32(port);
                    }
                }
                else
                {
                    this.tcpExternalPort = 0;
                }

            }   // ポート番号を取得
        }

        /// <summary>
        /// 取得する
        /// </summary>
        /// <returns></returns>
        public CloudTunerConnectParameter GetCloudTunerConnectParameter()
        {
            CloudTunerConnectParameter param = new CloudTunerConnectParameter();

            // The stored port fields are not used here; the ports are parsed again from the TCP
            // text with the same first-colon and last-colon rules. Mask 0 and every unrecognised
            // value come back as disabled with zero ports, so an unknown mask read from the tuner
            // shows as off.
            switch (TypeMask)
            {
                case 0:
                    param.IsEnabled = false;
                    param.IsAutoSetting = false;
                    param.IsUseUpnp = false;
                    param.InternalPort = 0;
                    param.ExternalPort = 0;
                    break;
                case 0x040B:
                    param.IsEnabled = true;
                    param.IsAutoSetting = true;
                    param.IsUseUpnp = true;
                    param.InternalPort = 0;
                    param.ExternalPort = 0;
                    break;
                case 0x000B:
                    param.IsEnabled = true;
                    param.IsAutoSetting = true;
                    param.IsUseUpnp = false;
                    param.InternalPort = 0;
                    param.ExternalPort = 0;
                    break;
                // Only the manual mask yields ports; the automatic masks report 0 even if a TCP
                // text is present.
                case 0x100B:
                    param.IsEnabled = true;
                    param.IsAutoSetting = false;
                    param.IsUseUpnp = false;

                    if (this.at_tcpStatic.IndexOf(":") > 0)
                    {
                        String port = this.at_tcpStatic.Substring(0, at_tcpStatic.IndexOf(":"));
                        if (String.IsNullOrEmpty(port))
                        {
                            param.InternalPort = 0;
                        }
                        else
                        {
                            param.InternalPort = (UInt32)Convert.ToInt32(port);
                        }
                    }
                    else
                    {
                        param.InternalPort = 0;
                    }
                    if (this.at_tcpStatic.LastIndexOf(":") > 0)
                    {
                        String port = this.at_tcpStatic.Substring(at_tcpStatic.LastIndexOf(":") + 1);
                        if (String.IsNullOrEmpty(port))
                        {
                            param.ExternalPort = 0;
                        }
                        else
                        {
                            param.ExternalPort = (UInt32)Convert.ToInt32(port);
                        }
                    }
                    else
                    {
                        param.ExternalPort = 0;
                    }
                    break;
                default:
                    param.IsEnabled = false;
                    param.IsAutoSetting = false;
                    param.IsUseUpnp = false;
                    param.InternalPort = 0;
                    param.ExternalPort = 0;
                    break;
            }

            return param;
        }

        /// <summary>
        /// TCP内部ボート番号 @since 2.1.0
        /// </summary>
        /// <returns></returns>
        public UInt32 GetTcpInternalPort()
        {
            return this.tcpInternalPort;
        }

        /// <summary>
        /// TCP外部ボート番号 @since 2.1.0
        /// </summary>
        /// <returns></returns>
        public UInt32 GetTcpExternalPort()
        {
            return this.tcpExternalPort;
        }

        // リモートP2P接続方法
        public UInt32 TypeMask { get { return this.at_remoteP2pTypeMask; } }
        // UDP固定情報
        public String UdpStatic{ get { return this.at_udpStatic; } }
        // TCP固定情報
        public String TcpStatic{ get { return this.at_tcpStatic; } }

        #region IDisposable メンバ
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
