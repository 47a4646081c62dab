/*
 * Checks shared helpers of Ixtevik.Common. StringMap looks strings up through a settable static
 * ResourceManager and culture. CryptUtility turns strings into comma-separated hex and back. The
 * FindMin and FindMax extensions pick extremes from sequences, and ReadWriteLocker holds a
 * ReaderWriterLock for a using block. StringMap's settings are static, so its test sets both the
 * manager and the culture before each read it checks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Ixtevik.Common;
using Ixtevik.Common.Extensions;
using Ixtevik.Common.ThreadHelper;
using Xunit;

namespace Ixtevik.Tests.IxtevikCommon
{
    public class CommonTests
    {
        [Fact]
        public void StringMapReadsTheCallersResourcesInTheSetCulture()
        {
            // With no ResourceManager set, a lookup throws InvalidOperationException rather than
            // returning null.
            StringMap.ResourceManager = null;
            Assert.Throws<InvalidOperationException>(() => StringMap.Instance["Title"]);

            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Disposing a ResourceWriter writes its .resources file, so each writer is closed
            // before the manager reads the folder.
            using (var writer = new ResourceWriter(Path.Combine(folder, "Strings.resources")))
            {
                writer.AddResource("Title", "Recorder");
            }

            using (var writer = new ResourceWriter(Path.Combine(folder, "Strings.ja.resources")))
            {
                writer.AddResource("Title", "録画機");
            }

            // The file-based manager finds Strings.resources and Strings.ja.resources in folder by
            // the base name Strings.
            StringMap.ResourceManager = ResourceManager.CreateFileBasedResourceManager("Strings", folder, null);
            // ja-JP has no file of its own and falls back to the ja resources.
            StringMap.Culture = new CultureInfo("ja-JP");
            Assert.Equal("録画機", StringMap.Instance["Title"]);
            StringMap.Culture = CultureInfo.InvariantCulture;
            // The invariant culture reads the neutral Strings.resources.
            Assert.Equal("Recorder", StringMap.Instance["Title"]);
            Assert.Null(StringMap.Instance["Missing"]);
            // Releasing the manager's resource sets closes the files, so the folder can be
            // deleted.
            StringMap.ResourceManager.ReleaseAllResources();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DecryptStringReadsBackWhatEncryptStringWrote()
        {
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdefghijklmn");
            byte[] iv = Encoding.ASCII.GetBytes("ivector8");
            string encrypted = CryptUtility.EncryptString("予約 BS1 21:00", key, iv);

            // The ciphertext is written as two-digit upper-case hex bytes joined by commas, at
            // least two of them.
            Assert.Matches("^[0-9A-F]{2}(,[0-9A-F]{2})+$", encrypted);
            Assert.Equal("予約 BS1 21:00", CryptUtility.DecryptString(encrypted, key, iv));
            // An empty string survives the round trip as empty.
            Assert.Equal(string.Empty, CryptUtility.DecryptString(CryptUtility.EncryptString(string.Empty, key, iv), key, iv));
            // A different key of the same length makes decryption fail; ThrowsAny accepts
            // CryptographicException or any subclass.
            Assert.ThrowsAny<CryptographicException>(() => CryptUtility.DecryptString(encrypted, Encoding.ASCII.GetBytes("another-key-of-24-bytes!"), iv));
        }

        [Fact]
        public void FindMinAndFindMaxPickTheFirstElementWithTheExtremeValue()
        {
            var channels = new[] { Tuple.Create("BS1", 62), Tuple.Create("BS4", 48), Tuple.Create("CS2", 71), Tuple.Create("CS4", 48) };

            // BS4 and CS4 share the minimum 48; the first in order, BS4, is returned.
            Assert.Equal("BS4", channels.FindMin(c => c.Item2).Item1);
            Assert.Equal("CS2", channels.FindMax(c => c.Item2).Item1);
            // An empty array has no extreme, so FindMin throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new Tuple<string, int>[0].FindMin(c => c.Item2));
        }

        [Fact]
        public void ReadWriteLockerHoldsTheLockForItsBlockAndReportsATimeout()
        {
            var rwLock = new ReaderWriterLock();
            // The writer lock is held for the whole block, so the other thread's reader requests
            // must time out.
            using (var writer = new ReadWriteLocker(rwLock, LockType.Writer))
            {
                Assert.True(writer.IsLockHeld);
                Exception timeout = null;
                bool held = true;
                var other = new Thread(() =>
                {
                    // The three-argument form throws when its 50 ms wait runs out;
                    // ReaderWriterLock reports a timeout as ApplicationException.
                    timeout = Record.Exception(() => new ReadWriteLocker(rwLock, LockType.Reader, 50));
                    // Passing false makes the timeout silent: the locker is built with IsLockHeld
                    // false instead of throwing.
                    using (var reader = new ReadWriteLocker(rwLock, LockType.Reader, 50, false))
                    {
                        held = reader.IsLockHeld;
                    }
                });
                other.Start();
                // Join comes before the asserts because timeout and held are written on the other
                // thread.
                other.Join();
                Assert.IsType<ApplicationException>(timeout);
                Assert.False(held);
            }

            // Leaving the using block released the writer lock.
            Assert.False(rwLock.IsWriterLockHeld);
            // The one-argument form takes a reader lock.
            using (var reader = new ReadWriteLocker(rwLock))
            {
                Assert.True(rwLock.IsReaderLockHeld);
                // Unlock releases the lock before the block ends and clears IsLockHeld.
                reader.Unlock();
                Assert.False(reader.IsLockHeld);
                Assert.False(rwLock.IsReaderLockHeld);
            }
        }
    }
}
