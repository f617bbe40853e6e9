/*
 * Builds one view collection against the network controller and checks it: the networks table,
 * checking and unchecking networks, the channel table, report files, and reading a table block
 * back from XML. Views() builds the collection on its first call, caches it in a static field and
 * seeds the data model with two networks that the later tests read back. All tests share the
 * controller singleton and saved settings. Being in the player collection, they do not run
 * alongside the other tests in that collection, which use the same singletons.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Ionic.Zip;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Model.WiFi;
using RalnoVan.Report;
using RalnoVan.View;
using Xunit;

namespace RalnoVan.Tests
{
    /// <summary>
    /// The network views and the report builder as the main window joins them: the adapter
    /// selector on a shown window, set on the controller, then the view collection.
    /// </summary>
    [Collection("player")]
    public class NetworkViewTests
    {
        /// <summary>
        /// Set by the first call to Views() and returned by every later one; the field is static
        /// because xunit creates a new class instance for each test.
        /// </summary>
        static ViewCollection _views;

        static ViewCollection Views()
        {
            if (_views != null)
                return _views;
            ResourceService.Initialize();
            var window = new Form();
            var selector = new NetworkInterfaceSelectorToolstrip();
            window.Controls.Add(selector);
            // Showing the window creates handles for it and the selector before the selector is
            // initialized.
            window.Show();
            NetworkController.Instance.MyNetworkInterfaceSelectorToolstrip = selector;
            selector.Initialize();
            _views = new ViewCollection();
            // Builds the units that depend on the network controller, among them the networks grid
            // that the tests below read.
            _views.ConstructNetworkControllerDependentUnits();
            // Scan results are then logged on the calling thread.
            NetworkController.Instance.MyNetworkInterfaceSelectorToolstrip = null;
            // Emptied so that only the two networks logged below are in the model when Views()
            // returns.
            NetworkController.Instance.MyDataModel.Clear();
            // The second SSID holds angle brackets for the report test to check HTML escaping. The
            // grid prints MAC 0x0011220A0B0C as 00:11:22:0A:0B:0C.
            NetworkController.Instance.LogNetworkData(new[] {
                new NetworkData(DateTime.Now, new MacAddress(0x0011220A0B0C), "home", 6, -50, "WPA2"),
                new NetworkData(DateTime.Now, new MacAddress(0x0011220A0B0D), "cafe <5>", 11, -70, "Open") });
            return _views;
        }

        [Fact]
        public void ANetworksTableClosedWithItsWindowNoLongerFollowsTheController()
        {
            Views();
            var grid = new NetworkGridUnit();
            int checks = 0;
            // Counts any check event raised by the grid after it is gone.
            grid.ApCheckedEvent += (s, e) => checks++;
            // Disposing the form disposes the grid as its child control before more data arrives.
            using (var window = new Form())
                window.Controls.Add(grid);
            // A network logged after disposal must reach no handler of the disposed grid, so the
            // count stays zero.
            NetworkController.Instance.LogNetworkData(new[] { new NetworkData(DateTime.Now, new MacAddress(0x0011220A0B99), "late", 1, -60, "Open") });
            Assert.Equal(0, checks);
        }

        [Fact]
        public void TheNetworksTableListsTheNetworks()
        {
            // Each row is an array of cell strings. One row must hold the SSID together with the
            // MAC in colon form.
            string[][] table = Views().MyNetworkGridUnit.GetReportHtmlTable();
            Assert.Equal(3, table.Length);
            Assert.Contains(table, row => row.Contains("home") && row.Contains("00:11:22:0A:0B:0C"));
        }

        [Fact]
        public void CheckingAllNetworksGraphsThemAndRemembersThem()
        {
            var grid = Views().MyNetworkGridUnit;
            int checkedEvents = 0;
            EventHandler<ApCheckedEventArgs> handler = (s, e) => checkedEvents++;
            // Everything is unchecked first so that the checking pass changes each network. The
            // handler is attached only for that pass.
            grid.EnableAllAps(false);
            grid.ApCheckedEvent += handler;
            grid.EnableAllAps(true);
            grid.ApCheckedEvent -= handler;
            // Every network in the model must now be graphed. The MAC must be in the saved checked
            // list as a long, hence the L suffix.
            Assert.All(NetworkController.Instance.MyDataModel, ap => Assert.True(ap.Graph));
            Assert.Contains(0x0011220A0B0DL, RalnoVan.Properties.Settings.Default.CheckedWifi);
            // At least one event for each of the two seeded networks.
            Assert.True(checkedEvents >= 2);
            // Unchecking all again must drop the MAC from the saved list.
            grid.EnableAllAps(false);
            Assert.DoesNotContain(0x0011220A0B0DL, RalnoVan.Properties.Settings.Default.CheckedWifi);
        }

        [Fact]
        public void TheChannelTableCountsEachAccessPointOnce()
        {
            var views = Views();
            // A collection without a spectrum controller has no channel table. This branch loads a
            // three-sweep recording and attaches a controller, which gives it one.
            if (views.MyChannelGridUnit == null)
            {
                DataPlayer.Instance.Pause();
                FileManager.Instance.LoadedDatabaseFile = Recording.Write(sweeps: 3);
                IncomingSweepCollection.Instance.Load(1);
                views.MyWispyController = new WiSpyController();
            }
            // Four entries on channel 6, with MAC 3 given twice. MACs 1, 2 and 3 make three
            // distinct access points.
            views.MyChannelGridUnit.UpdateChannelNetworkData(new[] { 1L, 2L, 3L, 3L }.Select(mac =>
                new NetworkData(DateTime.Now, new MacAddress(mac), "n", 6, -60, "WPA2")).ToList());
            views.MyChannelGridUnit.UpdateChannelData();
            string[][] table = views.MyChannelGridUnit.GetReportHtmlTable();
            // The APs column is found by its header, so the test does not rely on column order.
            int aps = Array.IndexOf(table[0], "APs");
            Assert.Equal("3", table.First(r => r[0] == "6")[aps]);
            Assert.Equal("0", table.First(r => r[0] == "1")[aps]);
            // The spectrum controller is detached from the shared collection whether or not this
            // test attached it.
            views.MyWispyController = null;
        }

        [Fact]
        public void AReportHoldsTheTablesInHtmlRtfAndItsZip()
        {
            var builder = new ReportBuilderView(Views());
            builder.AddBlock(Views().MyNetworkGridUnit);
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string[] files = builder.WriteReport(dir, "survey");
            string html = File.ReadAllText(files.First(f => f.EndsWith(".html")));
            // The SSID "cafe <5>" must appear with its brackets escaped.
            Assert.Contains("cafe &lt;5&gt;", html);
            string rtf = File.ReadAllText(files.First(f => f.EndsWith(".rtf")));
            // The RTF must carry its fixed footer line as well as the table text.
            Assert.Contains("Created with RalnoVan WiFiView", rtf);
            Assert.Contains("home", rtf);
            // The zip must hold at least one XML entry.
            using (var zip = ZipFile.Read(files.First(f => f.EndsWith(".zip"))))
                Assert.Contains(zip.Entries, e => e.FileName.EndsWith(".xml"));
            // Preview windows left open after writing are closed. The list is copied first because
            // closing a form changes Application.OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f is ReportPreviewView).ToList())
                form.Close();
        }

        [Fact]
        public void ATableBlockIsReadBackFromItsXml()
        {
            var builder = new ReportBuilderView(Views());
            // AddBlock returns the block it adds, and for the networks grid that block is a
            // TableBlock.
            var block = (TableBlock)builder.AddBlock(Views().MyNetworkGridUnit);
            var text = new StringWriter();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (var zip = new ZipFile())
            {
                // Disposing the writer flushes the XML into text before the zip is saved and
                // before text is parsed below.
                using (var writer = XmlWriter.Create(text))
                    block.WriteXml(writer, zip, RalnoVan.Properties.Settings.Default.ReportImagesDir + "/");
                // The zip is saved beside dir under the same name, then extracted into dir. The
                // reading constructor is given that folder.
                zip.Save(dir + ".zip");
            }
            using (var zip = ZipFile.Read(dir + ".zip"))
            {
                zip.ExtractAll(dir);
            }
            // The block is rebuilt from the parsed XML and the extracted folder. Its row count and
            // second row must match the original's.
            var again = new TableBlock(builder, "Networks", null, XElement.Parse(text.ToString()), dir);
            Assert.Equal(block.MyTableContents.Length, again.MyTableContents.Length);
            Assert.Equal(block.MyTableContents[1], again.MyTableContents[1]);
        }
    }
}
