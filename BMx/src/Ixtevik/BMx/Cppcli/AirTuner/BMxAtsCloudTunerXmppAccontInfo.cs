/*
 * Builds a read-only snapshot of the cloud tuner's XMPP account: server, port, user name, password
 * and ID, all kept as text. The unsafe constructor copies them out of a native record filled by
 * CAtcControlWrapper.GetXmppAccount. The static factory fills them from a
 * CloudTunerXmppAccountSettings object instead.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Ixtevik.BMx.Type;
using Ixtevik.BMx.Type.AirTuner;
using Ixtevik.BMx.Data.AirTuner;

namespace Ixtevik.BMx.Cppcli.AirTuner
{
    #region BMxAtsCloudTunerXmppAccontInfo
    public sealed class BMxAtsCloudTunerXmppAccontInfo : IDisposable
    {
        private String at_server;
        private String at_port;
        private String at_username;
        private String at_password;
        private String at_id;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="account"></param>
        internal unsafe BMxAtsCloudTunerXmppAccontInfo(CloudTunerXmppAccountNative* account)
        {
            // Each field is decoded as UTF-8 from a fixed byte offset into the native record (0,
            // 160, 192, 4312, 4472), so these numbers must change together with the native layout.
            // The port is kept as text, not a number.
            Encoding enc = Encoding.UTF8;

            at_server = Cppcli.Common.Ptr2Str((SByte*)account, enc);
            at_port = Cppcli.Common.Ptr2Str((SByte*)((Byte*)account + 160), enc);
            at_username = Cppcli.Common.Ptr2Str((SByte*)((Byte*)account + 192), enc);
            at_password = Cppcli.Common.Ptr2Str((SByte*)((Byte*)account + 4312), enc);
            at_id = Cppcli.Common.Ptr2Str((SByte*)((Byte*)account + 4472), enc);
        }

        /// <summary>
        /// Leaves every field null; only the factory below, which sets all five, uses it.
        /// </summary>
        internal BMxAtsCloudTunerXmppAccontInfo()
        {
        }

        public static BMxAtsCloudTunerXmppAccontInfo GetCloudTunerXmppAccontSettingsfromfile()
        {
            BMxAtsCloudTunerXmppAccontInfo info = new BMxAtsCloudTunerXmppAccontInfo();

            CloudTunerXmppAccountSettings settings = new CloudTunerXmppAccountSettings();

            info.at_server = settings.Server;
            info.at_port = settings.Port;
            info.at_username = settings.Username;
            info.at_password = settings.Password;
            info.at_id = settings.Id;

            return info;

        }
        public String Server { get { return this.at_server; } }
        public String Port { get { return this.at_port; } }
        public String Username { get { return this.at_username; } }
        public String Password { get { return this.at_password; } }
        public String Id { get { return this.at_id; } }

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
