/*
 * Runs FileManager.TestDatabaseFile on recordings from Recording and on a plain text file. It
 * checks the message chosen for each failed check and the settings list built for a valid file.
 */
using System.IO;
using RalnoVan.Model;
using Xunit;

namespace RalnoVan.Tests
{
    public class RecordingCheckTests
    {
        [Fact]
        public void AValidRecordingPassesAndListsItsSettingsSets()
        {
            var args = FileManager.Instance.TestDatabaseFile(Recording.Write(sets: 2));
            Assert.Null(args.Error);
            // The sets get IDs 1 and 2, and loading starts at the first. Each label begins with
            // its range in MHz, with 2483.5 shown as 2483.
            Assert.Equal(1, args.StartSettingID);
            Assert.Equal(2, args.SettingsDict.Count);
            Assert.StartsWith("2400 - 2483MHz @ ", args.SettingsDict[1]);
            Assert.StartsWith("2402 - 2485MHz @ ", args.SettingsDict[2]);
        }

        /// <summary>
        /// Each row breaks one thing: an old version, no settings sets and so no sweeps, device ID
        /// 3, or a version that is not a number.
        /// </summary>
        [Theory]
        [InlineData("0.5", 1, 0, "Unsupported Database Version.")]
        [InlineData("1.0", 0, 0, "Database file does not contain any sweep data. No data to import.")]
        [InlineData("1.0", 1, 3, "Unsupported Device Hardware Version")]
        [InlineData("abc", 1, 0, "This file is not a valid Wi-Spy data file type.")]
        public void ARecordingThatFailsACheckIsRefusedWithItsMessage(string version, int sets, int deviceId, string error)
        {
            Assert.Equal(error, FileManager.Instance.TestDatabaseFile(Recording.Write(version, sets, deviceId: deviceId)).Error);
        }

        [Fact]
        public void ATextFileIsNotARecording()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "not a database");
            var args = FileManager.Instance.TestDatabaseFile(path);
            // Plain text is flagged as not SQLite and gets the same message as a non-numeric
            // version.
            Assert.False(args.IsSqliteFile);
            Assert.Equal("This file is not a valid Wi-Spy data file type.", args.Error);
        }

        [Fact]
        public void TheChanAnalyserHardwareIsAccepted()
        {
            Assert.Null(FileManager.Instance.TestDatabaseFile(Recording.Write(deviceId: (int)HardwareVersion.Chan33)).Error);
        }
    }
}
