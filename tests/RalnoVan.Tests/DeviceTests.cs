/*
 * Tests of device handling. They check which sweep presets MainFormUtilities offers for a device's
 * bands, how a config is looked up by its exact name, that the two analyser filters accept the
 * same device path, and the layout of the set-config payload. A last test connects the analyser
 * with its sweeps taken from a file named in RALNOVAN_SWEEPS, changes the preset and then checks
 * what was written to the default database.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using ChanUltraLight;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Model.Capabilities;
using RalnoVan.Model.Devices;
using Xunit;

namespace RalnoVan.Tests
{
    /// <summary>
    /// Tests in the "player" collection run one at a time, since they share singletons such as
    /// DeviceManager.Instance and IncomingSweepCollection.Instance.
    /// </summary>
    [Collection("player")]
    public class DeviceTests
    {
        /// <summary>
        /// The exact preset name, leading space included; the lookup test shows that the trimmed
        /// name is not found.
        /// </summary>
        const string Band = " 802.11g/n, 20MHz Wide Channels, 2.4G-band";

        /// <summary>
        /// A Device with CapabilitiesDbx capabilities, used to get the dual-band preset list: 20
        /// presets, of which 4 start above 5 GHz.
        /// </summary>
        sealed class DualBandDevice : Device
        {
            public DualBandDevice() { MyDeviceCapabilities = new CapabilitiesDbx(); }
        }

        [Fact]
        public void TheAnalyserIsOfferedThePresetsOfItsBand()
        {
            var configs = MainFormUtilities.FilterDeviceConfigs(new WiSpy24X("stand-in"));
            Assert.Equal(16, configs.Count);
            Assert.Equal(Band, configs[0].MyName);
            Assert.All(configs, c => Assert.InRange(c.MyStartFrequencyHz, 2.4e9f, 2.5e9f));
        }

        [Fact]
        public void EveryBandOfADualBandDeviceIsTried()
        {
            var device = new DualBandDevice();
            var configs = MainFormUtilities.FilterDeviceConfigs(device);
            Assert.Equal(20, configs.Count);
            Assert.Equal(4, configs.Count(c => c.MyStartFrequencyHz > 5e9f));
        }

        [Fact]
        public void AConfigIsFoundByItsExactNameDeviceConfigsFirst()
        {
            var device = new WiSpy24X("stand-in");
            // The same name is held in both lists, so the first assertion shows that the device
            // configs are searched before the recent ones, while "zoom" exists only in the recent
            // list.
            var mine = new Collection<ISweepSettings> { SweepSettingsFactory.CreateSettingsFromPresetConfig(device, Band, 2400f, 2483.5f, 333.3f, 200f) };
            var recent = new Collection<ISweepSettings> { SweepSettingsFactory.CreateSettingsFromPresetConfig(device, Band, 2410f, 2420f, 60f, 40f),
                                                          SweepSettingsFactory.CreateSettingsFromPresetConfig(device, "zoom", 2410f, 2420f, 60f, 40f) };
            Assert.Same(mine[0], MainFormUtilities.GetConfigByName(Band, mine, recent));
            Assert.Same(recent[1], MainFormUtilities.GetConfigByName("zoom", mine, recent));
            Assert.Null(MainFormUtilities.GetConfigByName(Band.Trim(), mine, recent));
        }

        [Fact]
        public void BothAnalyserFiltersAcceptTheSameListedDevice()
        {
            // A HID device path that both filters must accept.
            const string id = @"\\?\hid#vid_04d8&pid_0c8c#7&1a2b3c#{4d1e55b2-f16f-11cf-88cb-001111000030}";
            Assert.True(new FilterChanLite().Accept(id));
            Assert.True(new FilterChan33().Accept(id));
        }

        [Fact]
        public void TheSetConfigPayloadCarriesStartStepAndReadings()
        {
            var settings = (SweepSettingsV3)new WiSpy24X("stand-in").MySweepSettings;
            byte[] payload = settings.ToBytes;
            Assert.Equal(2400000u, BitConverter.ToUInt32(payload, 0));
            Assert.Equal(251506u, BitConverter.ToUInt32(payload, 4));
            // 333 readings per sweep, matching the 333 values on each line the recording test
            // feeds.
            Assert.Equal(333, BitConverter.ToUInt16(payload, 8));
            Assert.True(payload.Length <= 29);
        }

        [Fact]
        public void LiveSweepsAreRecordedAndTheRecordingPassesTheCheck()
        {
            var player = DataPlayer.Instance;
            string sweeps = Path.GetTempFileName();
            // The first line is a ramp of i % 200, so index 199 holds 199 and index 200 holds 0;
            // the second line is flat at 90.
            File.WriteAllLines(sweeps, new[] { string.Join(" ", Enumerable.Range(0, 333).Select(i => i % 200)), string.Join(" ", Enumerable.Repeat("90", 333)) });
            Environment.SetEnvironmentVariable("RALNOVAN_SWEEPS", sweeps);
            // With no loaded database file, the check after the run reads the default database.
            FileManager.Instance.LoadedDatabaseFile = null;
            Assert.True(DeviceManager.Instance.Connect(new FilterChanLite()));
            try
            {
                // Gives the analyser 1.5 s to deliver at least 4 sweeps.
                Thread.Sleep(1500);
                var seen = IncomingSweepCollection.Instance.MySweepData.ToList();
                Assert.True(seen.Count >= 4, "sweeps: " + seen.Count);
                Assert.Contains(seen, s => s[199] == 199 && s[200] == 0);
                Assert.Contains(seen, s => s[0] == 90 && s[332] == 90);
                DeviceManager.Instance.ChangeSettings(MainFormUtilities.GetConfigByName(" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_6",
                    MainFormUtilities.FilterDeviceConfigs(DeviceManager.Instance.MyActiveDevice), new Collection<ISweepSettings>()));
                // Waits up to 3 s, in 30 steps of 100 ms, while the collection is empty after the
                // change to the channel-6 preset, which starts at 2425 MHz with 100 readings.
                for (int i = 0; i < 30 && IncomingSweepCollection.Instance.MySweepData.Count == 0; i++)
                    Thread.Sleep(100);
                Assert.Equal(2425f, IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz);
                Assert.Equal(100, IncomingSweepCollection.Instance.MySweepData.Last().Count);
                // Calibration points are given as [point, 0 = level, 1 = offset].
                Assert.True(((WiSpyV3)DeviceManager.Instance.MyActiveDevice).SetCalibration(new uint[6, 2]));
                // A data window made in auto mode while the analyser is live.
                bool auto = RalnoVan.Properties.Settings.Default.AutoMode;
                RalnoVan.Properties.Settings.Default.AutoMode = true;
                new DataWindow().Dispose();
                // AutoMode is restored so that later tests see the user's value.
                RalnoVan.Properties.Settings.Default.AutoMode = auto;
            }
            finally
            {
                // Disconnecting in finally keeps a failed assertion from leaving the analyser
                // connected for the other tests in the collection.
                DeviceManager.Instance.Disconnect();
                Environment.SetEnvironmentVariable("RALNOVAN_SWEEPS", null);
            }
            // After the run the default database must name Chan33 hardware and hold at least the
            // two settings used, the first preset and the channel-6 one.
            var args = FileManager.Instance.TestDatabaseFile(FileManager.Instance.DefaultDatabase);
            Assert.Null(args.Error);
            Assert.Equal(HardwareVersion.Chan33, args.HardwareVersion);
            Assert.True(args.SettingsDict.Count >= 2);

            // Once reinitialised, the database holds no sweeps and its test reports exactly this
            // error.
            FileManager.Instance.ReInitializeDefaultDatabase();
            Assert.Equal("Database file does not contain any sweep data. No data to import.",
                         FileManager.Instance.TestDatabaseFile(FileManager.Instance.DefaultDatabase).Error);
        }
    }
}
