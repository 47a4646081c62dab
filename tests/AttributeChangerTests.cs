/*
 * Runs AttributeChanger.exe under mono with a new temporary folder as its working directory and
 * checks the exit codes. The first run has no desktop.ini and must exit 1. The second run has a
 * read-only one and must exit 0 and clear the ReadOnly attribute.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Ixtevik.Tests
{
    public class AttributeChangerTests
    {
        // Under Mono on Linux the all-users desktop is "", so the program works on "\desktop.ini"
        // in its working directory.
        private static int RunIn(string folder)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(AttributeChangerTests).Assembly.Location), "AttributeChanger.exe");
            // The executable path is quoted so that a directory containing spaces stays one
            // argument. With UseShellExecute off, WorkingDirectory becomes the child's current
            // directory, which is where the program looks for the file.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = folder, UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                // Waits without a timeout, so a program that never exits makes the test hang
                // rather than fail.
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void ClearsReadOnlyOfDesktopIniAndExitsOneWhenItIsMissing()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                Assert.Equal(1, RunIn(folder));

                // On Linux a backslash is an ordinary file-name character, so this names a file
                // called \desktop.ini inside the folder.
                string ini = folder + "/\\desktop.ini";
                File.WriteAllText(ini, "[.ShellClassInfo]");
                File.SetAttributes(ini, FileAttributes.ReadOnly | FileAttributes.Archive);
                Assert.Equal(0, RunIn(folder));
                Assert.False(File.GetAttributes(ini).HasFlag(FileAttributes.ReadOnly));
            }
            finally
            {
                // The recursive delete also removes the ini file the test wrote.
                Directory.Delete(folder, true);
            }
        }
    }
}
