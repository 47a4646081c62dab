/*
 * Tests the XMPP cloud tunnel manager. The constructor writes an account file and points
 * BMX_XMPP_ACCOUNT_FILE at it and BMXSDK_DATA at a data file; each test writes that data file to
 * set how the server answers. Events collects the manager's Updated events while an action runs
 * and renders each as text, so a test compares a whole sequence at once. bmxsdk_xmpp_event pushes
 * an event code from the network's side. The manager is a shared instance from GetInstance, so the
 * last test resets its static field after disposing it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Ixtevik.BMx.Cppcli;
using Xunit;

namespace Ixtevik.Tests.BMx
{
    /// <summary>
    /// The cloud tunnel on the stand-in SDK: the test's data file says what the cloud server answers,
    /// the XMPP settings file holds the account.
    /// </summary>
    [Collection("BMxSdk")]
    public class CloudTunnelTests : IDisposable
    {
        /// <summary>
        /// Tests that need the data file write it themselves; File.Delete in Dispose doesn't throw
        /// if it was never written.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string account = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        // The network's side: an event that the server or the network pushes.
        [DllImport("BMxSdk")] private static extern void bmxsdk_xmpp_event(int code, int[] entry);

        public CloudTunnelTests()
        {
            File.WriteAllText(this.account, "server=xmpp.example.org\nport=5222\nusername=tuner01\npassword=secret\nid=7\n");
            Environment.SetEnvironmentVariable("BMX_XMPP_ACCOUNT_FILE", this.account);
            Environment.SetEnvironmentVariable("BMXSDK_DATA", this.data);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("BMX_XMPP_ACCOUNT_FILE", null);
            Environment.SetEnvironmentVariable("BMXSDK_DATA", null);
            File.Delete(this.account);
            File.Delete(this.data);
        }

        /// <summary>
        /// The Updated events while action runs, as "action details entry" (details left at None
        /// are not shown).
        /// </summary>
        private static string[] Events(Action<DMxPxjfManagerWrapper> action)
        {
            var events = new List<string>();
            // Each event renders as its action, then any of its three details that isn't None,
            // then its entry. For example, a tunnel start success with entry 50001 gives "Tunnel
            // StartSuccess 50001", and an event with everything None gives only its entry, such as
            // "0".
            EventHandler<PxBCTEventArgs> onUpdated = (sender, e) => events.Add(string.Join(" ",
                new object[] { e.Action, e.Ldetail, e.Pdetail, e.Tdetail }.Select(v => v.ToString()).Where(v => v != "None").Concat(new[] { e.Entry.ToString() })));
            DMxPxjfManagerWrapper manager = DMxPxjfManagerWrapper.GetInstance();
            // The handler is removed in finally so that a throwing action can't leave it attached
            // to the shared manager.
            manager.Updated += onUpdated;
            try
            {
                action(manager);
            }
            finally
            {
                manager.Updated -= onUpdated;
            }
            return events.ToArray();
        }

        [Fact]
        public void TunnelLogsInAndStartsTheTunnel()
        {
            // entry=50001 becomes the entry of the tunnel start event.
            File.WriteAllText(this.data, "[tunnel]\nusername=tuner01\nentry=50001\n");
            // The second tunnel call reports AlreadyAuthenticated and StartAlreadyBegun instead of
            // logging in again. destroy ends with an event that carries only entry 0.
            Assert.Equal(new[] { "Login Success 0", "Presence ToOnline 0", "Tunnel StartSuccess 50001", "Login AlreadyAuthenticated 0", "Tunnel StartAlreadyBegun 50001", "0" },
                Events(manager => { manager.tunnel(3); manager.tunnel(3); manager.destroy(); }));
        }

        [Fact]
        public void EventCodesMapToActionAndDetail()
        {
            // Codes come in blocks of ten: login results, then presence, then tunnel start. A code
            // with an empty name still raises an event, but its action and details are None, so it
            // renders as just the entry, such as "8".
            string[] expected =
            {
                "Login Success", "Login AlreadyAuthenticated", "Login IncorrectUsername", "Login IncorrectPassword",
                "Login InvalidResponse", "Login NoResponse", "Login SocketError", "Login UnexpectedError", "", "",
                "Presence ToOnline", "Presence ToChat", "Presence ToDnd", "Presence ToXa", "Presence ToAway", "Presence ToInvisible", "Presence ToCustom", "", "", "",
                "Tunnel StartSuccess", "Tunnel StartAlreadyBegun", "Tunnel StartGettingNumber", "Tunnel StartNotAuthenticated", "Tunnel StartGetTunnelNumberFailed",
                "Tunnel StartTunnelNumberAlreadyInUse", "Tunnel StartInitializationFailed", "Tunnel StartUnexpectedError", "Tunnel StartSocketError", "",
            };
            // Each code is sent with itself as the entry, so code 11 must render as "Presence
            // ToChat 11".
            Assert.Equal(expected.Select((e, code) => (e + " " + code).Trim()),
                Events(manager => { for (int code = 0; code < expected.Length; code++) bmxsdk_xmpp_event(code, new[] { code }); }));
            // A null entry array gives entry 0.
            Assert.Equal(new[] { "Presence ToAway 0" }, Events(manager => bmxsdk_xmpp_event(14, null)));
        }

        [Fact]
        public void FailedStartsAreReportedNotThrown()
        {
            // Failed starts are written to the trace rather than thrown, and this listener
            // collects them.
            var errors = new ErrorLog();
            Trace.Listeners.Add(errors);
            try
            {
                // The server refuses an unknown account, a wrong password and a tunnel number in use.
                File.WriteAllText(this.data, "[tunnel]\nusername=other\n");
                Assert.Equal(new[] { "Login IncorrectUsername 0" }, Events(manager => manager.tunnel(1)));
                // login=3 and result=25 are codes from the table in
                // EventCodesMapToActionAndDetail: Login IncorrectPassword, and Tunnel
                // StartTunnelNumberAlreadyInUse. The refused tunnel still logs in first and
                // reports the requested number 1 as its entry.
                File.WriteAllText(this.data, "[tunnel]\nusername=tuner01\nlogin=3\n");
                Assert.Equal(new[] { "Login IncorrectPassword 0" }, Events(manager => manager.tunnel(1)));
                File.WriteAllText(this.data, "[tunnel]\nusername=tuner01\nresult=25\n");
                Assert.Equal(new[] { "Login Success 0", "Presence ToOnline 0", "Tunnel StartTunnelNumberAlreadyInUse 1", "0" },
                    Events(manager => { manager.tunnel(1); manager.destroy(); }));

                // An account without id does not start: the error goes to the trace.
                File.WriteAllText(this.account, "username=tuner01\nid=\n");
                // The empty id makes the SDK return InvalidArgument (2), which reaches the trace
                // as that text, and no event is raised.
                Assert.Empty(Events(manager => manager.tunnel(1)));
                Assert.Contains("BMx SDK error: InvalidArgument (2)", errors.Text.ToString());

                // Dispose releases the manager: the SDK gets no manager any more.
                File.WriteAllText(this.account, "username=tuner01\nid=7\n");
                // Cleared so that the count below sees only the disposed manager's errors.
                errors.Text.Clear();
                Assert.Empty(Events(manager => { manager.Dispose(); manager.tunnel(1); manager.destroy(); bmxsdk_xmpp_event(0, null); }));
                // Splitting on the message and subtracting one counts how often it occurs, which
                // must be exactly twice.
                Assert.Equal(2, errors.Text.ToString().Split(new[] { "BMx SDK error: InvalidArgument" }, StringSplitOptions.None).Length - 1);
            }
            finally
            {
                // Removing the listener keeps later tests' trace output out of this log.
                Trace.Listeners.Remove(errors);
                // GetInstance keeps the disposed instance: the next tests get a new one.
                typeof(DMxPxjfManagerWrapper).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
        }

        /// <summary>
        /// Gathers everything written to the trace into one string that assertions can search.
        /// Write and WriteLine are the members a TraceListener subclass has to override.
        /// </summary>
        private sealed class ErrorLog : TraceListener
        {
            public readonly StringBuilder Text = new StringBuilder();

            public override void Write(string message)
            {
                this.Text.Append(message);
            }

            public override void WriteLine(string message)
            {
                this.Text.AppendLine(message);
            }
        }
    }
}
