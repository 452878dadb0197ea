/*
 * Tests for Weltera.Activation: Activate's licence and MAC checks, the RegEdit settings store
 * under the local machine hive, FileEdit's file store and logrotate's error log. Each store test
 * works on a key or file named by a fresh GUID, so runs don't read each other's data. The log test
 * instead searches a shared log for its own marker.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using Weltera.Activation;
using Xunit;

namespace Tests
{
    public class LicenceCheckTests
    {
        /// <summary>
        /// A MAC in the 17-character dash form, six uppercase hex pairs; only the key varies in the
        /// theory below.
        /// </summary>
        private const string Mac = "02-FC-00-00-00-01";

        /// <summary>
        /// Each key must fail both IsValidLicence and EnterLicence with the same MAC and argument
        /// 4: empty, too short, a '!' in the last group, and two keys of the full five-group shape.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("ABCDE-FGHIJ")]
        [InlineData("ABCDE-FGHIJ-KLMNO-PQRST-UV!")]
        [InlineData("ABCDE-FGHIJ-KLMNO-PQRST-UVW")]
        [InlineData("00000-00000-00000-00000-000")]
        public void RefusesKeysThatAreNotValid(string key)
        {
            var activate = new Activate();
            Assert.False(activate.IsValidLicence(key, Mac, 4));
            Assert.False(activate.EnterLicence(key, Mac, 4));
        }

        [Fact]
        public void RefusesMacThatIsNot17Characters()
        {
            // A MAC shorter than 17 characters is refused even with a key of full shape, and a
            // null key gives false rather than an exception.
            Assert.False(new Activate().IsValidLicence("ABCDE-FGHIJ-KLMNO-PQRST-UVW", "02-FC-00", 4));
            Assert.False(new Activate().IsValidLicence(null, Mac, 4));
        }

        [Fact]
        public void GetMACAddressGivesFirstNonZeroMac()
        {
            string mac = new Activate().GetMACAddress();
            Assert.Matches("^([0-9A-F]{2}-){5}[0-9A-F]{2}$", mac);
            Assert.NotEqual("00-00-00-00-00-00", mac);
            // The expected MAC is rebuilt from the adapters: address bytes as uppercase hex pairs
            // joined by dashes, e.g. 02 FC 00 00 00 01 gives "02-FC-00-00-00-01", taking the first
            // that is 17 characters long and not all zeros.
            string first = NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => string.Join("-", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))))
                .First(m => m.Length == 17 && m != "00-00-00-00-00-00");
            Assert.Equal(first, mac);
        }
    }

    public class SettingsStoreTests
    {
        [Fact]
        public void RegEditWritesReadsListsAndDeletes()
        {
            var reg = new RegEdit();
            string sub = "software\\Weltera\\Test" + Guid.NewGuid().ToString("N");
            // A path without a backslash names a value of the base key; with one, the last segment
            // is the value name, so sub + "\\count" writes value "count" under sub, as GetNames
            // then shows.
            reg.Write("testvalue", "one");
            Assert.Equal("one", reg.Read("testvalue"));
            reg.Write(sub + "\\count", 7);
            Assert.Equal(7, reg.Read(sub + "\\count"));
            Assert.Equal(new[] { "count" }, reg.GetNames(sub, true));
            // An int written through Write is stored as a DWord, and a deleted value reads back as
            // null.
            Assert.Equal(RegistryValueKind.DWord, reg.RegValueKind(sub, "count", true));
            Assert.True(reg.DeleteValue(sub, "count", true));
            Assert.Null(reg.Read(sub + "\\count"));
            Assert.True(reg.DeleteSubKey(sub, true));
            Assert.Null(Registry.LocalMachine.OpenSubKey(sub));
        }

        [Fact]
        public void FileEditWritesAndReadsMissingFileAsEmpty()
        {
            var edit = new FileEdit();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // A missing file reads as an empty string rather than throwing.
            Assert.Equal("", edit.Read(file));
            edit.Write(file, "settings");
            Assert.Equal("settings", edit.Read(file));
            File.Delete(file);
        }

        [Fact]
        public void CatchErrorAppendsDatedLine()
        {
            string log = @"C:\\WelteraLog.log";
            string marker = Guid.NewGuid().ToString("N");
            try { throw new InvalidOperationException(marker); }
            catch (Exception e) { logrotate.catchError(e); }
            // The line is found by this run's marker, so older entries in the log don't matter; it
            // must start with a yyyy/MM/dd HH:mm:ss stamp, then ": " and the exception message.
            string line = File.ReadAllLines(log).First(l => l.Contains(marker));
            Assert.Matches(@"^\d{4}/\d{2}/\d{2} \d{2}:\d{2}:\d{2}: " + marker, line);
        }
    }
}
