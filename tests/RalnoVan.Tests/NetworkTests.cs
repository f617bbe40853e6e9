/*
 * Tests of the network side: NetworkController turning scan results into access points, maker
 * lookup by MAC prefix, removal of networks that go quiet, and event counts after a repeated
 * Initialize. A last test has the scanner read adapter results from the file named in
 * RALNOVAN_NETWORKS and log them to the database. Fresh resets the singleton controller before
 * each test, since the collection's tests share it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ManagedWifi;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Model.WiFi;
using Xunit;

namespace RalnoVan.Tests
{
    [Collection("player")]
    public class NetworkTests
    {
        /// <summary>
        /// A network heard now with WPA2 security, on channel 6 unless given.
        /// </summary>
        static NetworkData Heard(string ssid, long mac, int rssi, uint channel = 6)
        {
            return new NetworkData(DateTime.Now, new MacAddress(mac), ssid, channel, rssi, "WPA2");
        }

        /// <summary>
        /// The 120 s stale interval keeps networks from going stale during a test unless the test
        /// lowers it.
        /// </summary>
        static NetworkController Fresh()
        {
            var controller = NetworkController.Instance;
            controller.MyNetworkInterfaceSelectorToolstrip = null;
            controller.MyStaleApTimerInterval = 120000;
            controller.MyDataModel.Clear();
            return controller;
        }

        [Fact]
        public void ScanResultsBecomeOneAccessPointEachWithVendorAliasAndColour()
        {
            var controller = Fresh();
            var added = new List<AccessPoint>();
            EventHandler<AccessPointAddedEventArgs> handler = (s, e) => added.AddRange(e.NewAccessPoints);
            controller.AccessPointAddedEvent += handler;
            // Three MACs in the first batch; the second batch hears the first MAC again at -40,
            // which updates its RSSI instead of adding an access point.
            controller.LogNetworkData(new[] { Heard("home", 0x0011220A0B0C, -50), Heard("home", 0x0011220A0B0D, -60), Heard("", 0x0011220A0B0E, -70) });
            controller.LogNetworkData(new[] { Heard("home", 0x0011220A0B0C, -40) });
            controller.AccessPointAddedEvent -= handler;

            Assert.Equal(3, added.Count);
            Assert.Equal(3, controller.MyDataModel.Count);
            var first = controller.MyDataModel.Single(a => a.MacAddress.MyValue == 0x0011220A0B0C);
            Assert.Equal(-40, first.Rssi);
            // A second network with the same SSID gets " (2)", and one with an empty SSID is shown
            // by its MAC as colon-separated upper-case hex.
            Assert.Equal(new[] { "home", "home (2)", "00:11:22:0A:0B:0E" }, added.Select(a => a.Alias));
            Assert.Equal(3, added.Select(a => a.MyColor).Distinct().Count());
            Assert.NotEqual(AdapterVendors.Unknown, first.Vendor);
        }

        [Fact]
        public void ScannedNetworksShowTheirRegisteredMakersAndAnUnknownPrefixShowsUnknown()
        {
            var controller = Fresh();
            // The maker comes from the top three bytes of the MAC, here 00:E0:4C, F4:BD:9E and
            // 12:34:56, the last matching no entry.
            controller.LogNetworkData(new[] { Heard("a", 0x00E04C010203, -50), Heard("b", 0xF4BD9E010203, -50), Heard("c", 0x123456010203, -50) });
            Func<long, string> vendor = mac => controller.MyDataModel.Single(ap => ap.MacAddress.MyValue == mac).Vendor;
            Assert.Equal("REALTEK SEMICONDUCTOR CORP.", vendor(0x00E04C010203));
            Assert.Equal("Cisco Systems, Inc", vendor(0xF4BD9E010203));
            Assert.Equal(AdapterVendors.Unknown, vendor(0x123456010203));
        }

        [Fact]
        public void NetworksThatGoQuietTurnStaleAndLeave()
        {
            var controller = Fresh();
            controller.LogNetworkData(new[] { Heard("a", 1, -50), Heard("b", 2, -50) });
            // Trace: both networks are heard at 0 ms, and the interval drops to 150 ms; "a" is
            // heard again at about 250 and 500 ms, while "b" stays silent past 150 ms and is
            // removed.
            controller.MyStaleApTimerInterval = 150;
            Thread.Sleep(250);
            controller.LogNetworkData(new[] { Heard("a", 1, -55) });
            Thread.Sleep(250);
            controller.LogNetworkData(new[] { Heard("a", 1, -56) });
            // Restored before the assertion so that later tests keep the long interval.
            controller.MyStaleApTimerInterval = 120000;
            Assert.Equal("a", Assert.Single(controller.MyDataModel).Ssid);
        }

        [Fact]
        public void InitializedAgainTheControllerTakesEachBatchOnce()
        {
            var controller = Fresh();
            controller.Initialize();
            // A second Initialize must not make the controller handle each batch twice.
            controller.Initialize();
            // Pausing the player keeps other batches from reaching the counter.
            DataPlayer.Instance.Pause();
            int updates = 0;
            EventHandler counter = (s, e) => updates++;
            controller.NetworkDataUpdatedEvent += counter;
            // Initializing the data window hands its networks on once.
            DataPlayer.Instance.MyDataWindow.Initialize();
            controller.NetworkDataUpdatedEvent -= counter;
            Assert.Equal(1, updates);
        }

        [Fact]
        public void TheScannerHearsTheAdapterAfreshAndLogsToTheDatabase()
        {
            string file = Path.GetTempFileName();
            // One network per line: SSID, MAC, channel, RSSI, security.
            File.WriteAllText(file, "home,00:11:22:33:44:55,6,-55,WPA2\n");
            Environment.SetEnvironmentVariable("RALNOVAN_NETWORKS", file);
            IncomingNetworkDataCollection.Instance.FullClear();
            // MyLogNetworkData makes the handler write what it hears to the database as well.
            using (var handler = new NetworkDatabaseHandler { MyLogNetworkData = true })
            {
                handler.MyNetworkScanner.MyWlanInterface = new WlanClient().Interfaces[0];
                handler.Start();
                Thread.Sleep(500);
                // The file changes after 500 ms; the 2.5 s wait lets the scanner hear the adapter
                // again and pick up the new network.
                File.WriteAllText(file, "cafe,00:11:22:33:44:66,11,-70,Open\n");
                Thread.Sleep(2500);
                handler.Stop();
            }
            Environment.SetEnvironmentVariable("RALNOVAN_NETWORKS", null);
            var heard = IncomingNetworkDataCollection.Instance.ToList();
            Assert.Equal("home", heard.First().Ssid);
            Assert.Equal("cafe", heard.Last().Ssid);
            Assert.Equal(11u, heard.Last().Channel);
            string saved = FileManager.Instance.LoadedDatabaseFile;
            FileManager.Instance.LoadedDatabaseFile = null;
            // Loads with no database file set, then restores the saved path; the assertion expects
            // "cafe" with MAC 00:11:22:33:44:66 back from the database.
            IncomingNetworkDataCollection.Instance.Load();
            FileManager.Instance.LoadedDatabaseFile = saved;
            Assert.Contains(IncomingNetworkDataCollection.Instance, n => n.Ssid == "cafe" && n.MyMacAddress.MyValue == 0x001122334466);
        }
    }
}
