using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ixtevik.BMx.Data.AirTuner
{
    /// <summary>
    /// クラウドチューナーのリモート接続パラメータ
    /// </summary>
    public sealed class CloudTunerConnectParameter
    {
        /// <summary>リモート接続を使う</summary>
        public bool IsEnabled { get; set; }

        /// <summary>自動設定</summary>
        public bool IsAutoSetting { get; set; }

        /// <summary>自動設定で UPnP を使う</summary>
        public bool IsUseUpnp { get; set; }

        /// <summary>TCP 内部ポート番号 (手動設定)</summary>
        public uint InternalPort { get; set; }

        /// <summary>TCP 外部ポート番号 (手動設定)</summary>
        public uint ExternalPort { get; set; }
    }

    /// <summary>
    /// XMPP アカウント設定. Each construction reads the settings file: lines of key=value (server,
    /// port, username, password, id), '#' starts a comment line. The file is the one that the
    /// environment variable BMX_XMPP_ACCOUNT_FILE names, else CloudTunerXmppAccount.txt beside
    /// this assembly.
    /// </summary>
    internal sealed class CloudTunerXmppAccountSettings
    {
        internal const string FileName = "CloudTunerXmppAccount.txt";
        internal const string PathVariable = "BMX_XMPP_ACCOUNT_FILE";

        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public CloudTunerXmppAccountSettings()
        {
            foreach (string line in File.ReadAllLines(CloudTunerXmppAccountSettings.GetPath(), Encoding.UTF8))
            {
                int pos = line.IndexOf('=');
                if (pos > 0 && !line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                {
                    this.values[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The settings file: the environment variable's path when set, else the file beside the
        /// assembly.
        /// </summary>
        internal static string GetPath()
        {
            string path = Environment.GetEnvironmentVariable(CloudTunerXmppAccountSettings.PathVariable);
            if (String.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(CloudTunerXmppAccountSettings).Assembly.Location), CloudTunerXmppAccountSettings.FileName);
            }
            return path;
        }

        /// <summary>サーバー</summary>
        public string Server { get { return this.Get("server"); } }

        /// <summary>ポート</summary>
        public string Port { get { return this.Get("port"); } }

        /// <summary>ユーザー名</summary>
        public string Username { get { return this.Get("username"); } }

        /// <summary>パスワード</summary>
        public string Password { get { return this.Get("password"); } }

        /// <summary>ID</summary>
        public string Id { get { return this.Get("id"); } }

        /// <summary>
        /// A key that the file does not set reads as empty text.
        /// </summary>
        private string Get(string key)
        {
            string value;
            return this.values.TryGetValue(key, out value) ? value : String.Empty;
        }
    }
}
