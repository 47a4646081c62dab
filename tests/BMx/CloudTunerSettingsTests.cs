/*
 * Checks two conversions. One is between a CloudTunerConnectParameter and the remote setting's
 * type mask plus static TCP and UDP text. The other is reading the XMPP account file named by
 * BMX_XMPP_ACCOUNT_FILE. Each theory row gives the flags and ports, then the mask, text and ports
 * expected on the way back.
 */
using System;
using System.IO;
using Ixtevik.BMx.Cppcli.AirTuner;
using Ixtevik.BMx.Data.AirTuner;
using Xunit;

namespace Ixtevik.Tests.BMx
{
    /// <summary>
    /// Shares the BMxSdk collection with the other SDK tests, so xUnit runs them one after another
    /// while they change process-wide environment variables.
    /// </summary>
    [Collection("BMxSdk")]
    public class CloudTunerSettingsTests
    {
        // A parameter becomes a mask and TCP text and reads back from them; auto and disabled
        // settings keep no ports, manual ones omit a zero port in the text.
        [Theory]
        [InlineData(false, false, false, 8080u, 80u, 0x0000u, "", 0u, 0u)]
        [InlineData(true, true, true, 8080u, 80u, 0x040Bu, "", 0u, 0u)]
        [InlineData(true, true, false, 0u, 0u, 0x000Bu, "", 0u, 0u)]
        [InlineData(true, false, false, 8080u, 80u, 0x100Bu, "8080::80", 8080u, 80u)]
        [InlineData(true, false, false, 0u, 80u, 0x100Bu, "::80", 0u, 80u)]
        [InlineData(true, false, false, 8080u, 0u, 0x100Bu, "8080::", 8080u, 0u)]
        [InlineData(true, false, false, 0u, 0u, 0x100Bu, "", 0u, 0u)]
        public void RemoteSettingRoundTrip(bool enabled, bool auto, bool upnp, uint internalPort, uint externalPort, uint mask, string tcp, uint backInternal, uint backExternal)
        {
            // For example, the manual row with internal port 0 and external port 80 gives "::80",
            // and both ports at 0 give empty text rather than "::".
            var setting = new BMxAtsCloudTunerRemoteSetting(new CloudTunerConnectParameter { IsEnabled = enabled, IsAutoSetting = auto, IsUseUpnp = upnp, InternalPort = internalPort, ExternalPort = externalPort });
            Assert.Equal(mask, setting.TypeMask);
            Assert.Equal(tcp, setting.TcpStatic);
            // The UDP text is empty in every row.
            Assert.Equal("", setting.UdpStatic);

            CloudTunerConnectParameter back = setting.GetCloudTunerConnectParameter();
            Assert.Equal(new object[] { enabled, auto, upnp, backInternal, backExternal }, new object[] { back.IsEnabled, back.IsAutoSetting, back.IsUseUpnp, back.InternalPort, back.ExternalPort });
        }

        [Fact]
        public void XmppAccountIsReadFromTheSettingsFileOnEveryCall()
        {
            const string variable = "BMX_XMPP_ACCOUNT_FILE";
            string file = Path.GetTempFileName();
            try
            {
                // Without the setting, the file that ships beside the library is read.
                Assert.Equal("5222", BMxAtsCloudTunerXmppAccontInfo.GetCloudTunerXmppAccontSettingsfromfile().Port);

                // Spaces around = are dropped and the # line is skipped. Only the first = splits
                // the key from the value, so the password keeps "a=b".
                File.WriteAllText(file, "# account\nserver = xmpp.example.org\nport=5223\nusername=tuner\npassword=a=b\nid=42\n");
                Environment.SetEnvironmentVariable(variable, file);
                var info = BMxAtsCloudTunerXmppAccontInfo.GetCloudTunerXmppAccontSettingsfromfile();
                Assert.Equal(new[] { "xmpp.example.org", "5223", "tuner", "a=b", "42" }, new[] { info.Server, info.Port, info.Username, info.Password, info.Id });

                // The file is read afresh on each call, so a file holding only id leaves the other
                // fields empty.
                File.WriteAllText(file, "id=43\n");
                info = BMxAtsCloudTunerXmppAccontInfo.GetCloudTunerXmppAccontSettingsfromfile();
                Assert.Equal(new[] { "", "43" }, new[] { info.Server, info.Id });

                // Once the named file is gone, the call throws FileNotFoundException rather than
                // falling back to the file beside the library.
                File.Delete(file);
                Assert.Throws<FileNotFoundException>(() => BMxAtsCloudTunerXmppAccontInfo.GetCloudTunerXmppAccontSettingsfromfile());
            }
            finally
            {
                // Clearing the variable brings back the default file for later tests.
                Environment.SetEnvironmentVariable(variable, null);
                File.Delete(file);
            }
        }
    }
}
