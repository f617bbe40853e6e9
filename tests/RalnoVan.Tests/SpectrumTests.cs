/*
 * Plays a recording with a repeated signal through the spectrum controller. Tests check the
 * channel table, overview and outline buttons, data ceiling, signal classification and waterfall,
 * plus several units and collections built on their own. SpectrumSession is an xunit class
 * fixture, built once for SpectrumTests and shared by all of its tests. It loads the recording and
 * plays it for four seconds so the controller has data before any test runs. On dispose it pauses
 * the player and detaches the controller.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.View;
using Xunit;

namespace RalnoVan.Tests
{
    /// <summary>
    /// A recording with a 20 MHz signal around 2437 MHz on every third sweep, played through the
    /// view collection and the spectrum controller as the main window joins them.
    /// </summary>
    public sealed class SpectrumSession : IDisposable
    {
        public readonly ViewCollection Views;
        public readonly WiSpyController Controller;

        public SpectrumSession()
        {
            ResourceService.Initialize();
            DataPlayer.Instance.Pause();
            // Ninety sweeps one second apart, with the signal on sweeps 0, 3, 6 and so on.
            FileManager.Instance.LoadedDatabaseFile = Recording.Write(sweeps: 90, signal: true);
            IncomingSweepCollection.Instance.Load(1);
            // AutoMode is turned on before the data window is initialized.
            RalnoVan.Properties.Settings.Default.AutoMode = true;
            DataPlayer.Instance.MyDataWindow.Initialize();
            Views = new ViewCollection();
            Controller = new WiSpyController();
            Views.MyWispyController = Controller;
            // Four seconds of play feed the controller before the first test reads it.
            DataPlayer.Instance.PlayFile();
            Thread.Sleep(4000);
        }

        public void Dispose()
        {
            DataPlayer.Instance.Pause();
            Views.MyWispyController = null;
        }
    }

    [Collection("player")]
    public class SpectrumTests : IClassFixture<SpectrumSession>
    {
        readonly SpectrumSession _session;

        public SpectrumTests(SpectrumSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Looks up an item by its text, first among the unit's tool strip items and then among its
        /// menu items, skipping null slots. The first match is returned.
        /// </summary>
        static ToolStripItem Item(Control unit, string text)
        {
            return unit.Controls.OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Concat(
                   (unit as ChanalyzerBaseView).MyMenuItems.Where(i => i != null)).First(i => i.Text == text);
        }

        [Fact]
        public void TheOverviewButtonsSwitchTracesAndSaveTheirSettings()
        {
            var overview = _session.Views.MyOverviewUnit;
            bool before = RalnoVan.Properties.Settings.Default.DensityDisplayCurrent;
            // Each click flips both the saved setting and the density view's trace. The second
            // click restores both.
            Item(overview, "Current").PerformClick();
            Assert.Equal(!before, RalnoVan.Properties.Settings.Default.DensityDisplayCurrent);
            Assert.Equal(!before, _session.Controller.MyDensityView.DisplayCurrentTrace);
            Item(overview, "Current").PerformClick();
            Assert.Equal(before, _session.Controller.MyDensityView.DisplayCurrentTrace);
        }

        [Fact]
        public void TheDataCeilingSitsAFifthOfThePeakAboveTheNoiseFloor()
        {
            // The highest reading is 72 + 60 = 132 and the floor is 68. The ceiling is 132 + (132
            // − 68) / 5 = 132 + 12 = 144 in integer division.
            Assert.Equal(132, _session.Controller.MaxRssi.Max());
            Assert.Equal(132 + (132 - 68) / 5, _session.Controller.MyDataCeiling);
        }

        [Fact]
        public void TheChannelTableShowsTheBusyChannels()
        {
            string[][] table = _session.Views.MyChannelGridUnit.GetReportHtmlTable();
            Func<string, string[]> row = name => table.First(r => r[0] == name);
            // The Duty and Grade columns are found by the start of their headers.
            int duty = Array.IndexOf(table[0], table[0].First(h => h.StartsWith("Duty")));
            int grade = Array.IndexOf(table[0], table[0].First(h => h.StartsWith("Grade")));
            // Channel 7 lies inside the 2427–2447 MHz signal, so it must show duty and a lower
            // grade than channel 1, which the signal does not reach.
            Assert.True(float.Parse(row("7")[duty]) > 0);
            Assert.Equal(0f, float.Parse(row("1")[duty]));
            Assert.True(float.Parse(row("7")[grade]) < float.Parse(row("1")[grade]));

            // A hidden column is left out of the table.
            var grid = _session.Views.MyChannelGridUnit.Controls.OfType<ChannelGridView>().Single();
            // The finally block shows the column again even if building the table throws, so later
            // tests see every column.
            grid.Columns[grid.Columns.Count - 1].Visible = false;
            try
            {
                table = _session.Views.MyChannelGridUnit.GetReportHtmlTable();
            }
            finally
            {
                grid.Columns[grid.Columns.Count - 1].Visible = true;
            }
            // The header row must equal every header except the hidden last one.
            Assert.Equal(grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).Take(grid.Columns.Count - 1), table[0]);
        }

        [Fact]
        public void AChannelTableClosedWithItsWindowDropsAnUpdateThatComesLate()
        {
            // A unit separate from the session's, closed and with its window disposed before the
            // update comes.
            var unit = new ChannelGridUnit(_session.Controller);
            using (var window = new Form())
            {
                window.Controls.Add(unit);
                window.Show();
                unit.Close();
            }
            Exception error = null;
            // The update runs on its own thread, as a player call would. The exception is caught
            // there because one left unhandled on a worker thread ends the process instead of
            // failing the test.
            var player = new Thread(() => { try { unit.UpdateChannelData(); } catch (Exception e) { error = e; } });
            player.Start();
            player.Join();
            Assert.Null(error);
        }

        [Fact]
        public void TheOutlineButtonsChangeTheGapAndThreshold()
        {
            var outline = _session.Views.MyOutlineUnit;
            var settings = RalnoVan.Properties.Settings.Default;
            int gap = settings.OutlineNoiseFloorGap;
            // The first "+" and "-" items each step the noise floor gap by one.
            outline.MyMenuItems.Where(i => i != null && i.Text == "+").First().PerformClick();
            Assert.Equal(gap + 1, settings.OutlineNoiseFloorGap);
            outline.MyMenuItems.Where(i => i != null && i.Text == "-").First().PerformClick();
            Assert.Equal(gap, settings.OutlineNoiseFloorGap);
            settings.OutlineLowDensityIgnoreThreshold = 0f;
            // The last "-" lowers the low-density threshold, which must not go below 0.
            outline.MyMenuItems.Where(i => i != null && i.Text == "-").Last().PerformClick();
            Assert.Equal(0f, settings.OutlineLowDensityIgnoreThreshold);
            settings.OutlineLowDensityIgnoreThreshold = 0.05f;
        }

        [Fact]
        public void TheRecordedWiFiSignalIsClassified()
        {
            var transmitters = _session.Controller.MyDensityView.MyTransmitterCollection;
            // Classification can lag behind playback, so the test polls for up to 150 × 100 ms =
            // 15 s for the first transmitter.
            for (int i = 0; i < 150 && transmitters.Count == 0; i++)
                Thread.Sleep(100);
            // A copy is searched so that changes to the collection cannot disturb the lookup.
            var found = transmitters.ToList();
            // The Wi-Fi match must lie within 6 MHz of 2437 MHz, the centre of the recorded
            // signal.
            var wifi = found.First(t => t.MyName.StartsWith("802.11 Wi-Fi") && Math.Abs(t.MyFrequency - 2437f) < 6f);
            // The score shows as a whole percent, from 50 to 100.
            Assert.InRange(int.Parse(Regex.Match(wifi.MyName, @" - (\d+)%$").Groups[1].Value), 50, 100);
        }

        [Fact]
        public void HidingTheWaterfallCollapsesItsPanelAndKeepsTheDensityChart()
        {
            var overview = _session.Views.MyOverviewUnit;
            // The waterfall view sits two levels below the split container, and the density chart
            // is in the other panel.
            var split = (SplitContainer)overview.MyWaterfallView.Parent.Parent;
            overview.WaterfallVisible = false;
            bool waterfallCollapsed = split.Panel2Collapsed, densityCollapsed = split.Panel1Collapsed;
            // Shown again before the asserts, so a failure does not leave the shared overview
            // hidden.
            overview.WaterfallVisible = true;
            Assert.True(waterfallCollapsed);
            Assert.False(densityCollapsed);
        }

        [Fact]
        public void TheClassifyWindowTracksItsRangeAndDropsASweepWithABadReading()
        {
            var window = new ClassifySweepCollection(3, 100) { MyMaxSweeps = 1 };
            window.AddSweeps(new[] { new SweepData(new byte[] { 80, 79, 78 }) });
            // The range tracks every reading added: 80 is the highest and 78 the lowest of the
            // first sweep.
            Assert.Equal(80, window.MaxRssiEver);
            Assert.Equal(78, window.MinRssiEver);
            // A reading of 200 is past the map; the sweep counts up to it and is later dropped whole.
            window.AddSweeps(new[] { new SweepData(new byte[] { 70, 200, 70 }) });
            var last = new SweepData(new byte[] { 60, 60, 60 });
            window.AddSweeps(new[] { last });
            // With room for one sweep, only the last one added remains. Its reading 2 at level 60
            // gives that cell of the normalized map 1.
            Assert.Same(last, Assert.Single(window));
            Assert.Equal(1f, window.MyNormalizedDensityMap[2, 60]);
        }

        static WaterfallLineCollection Lines(params WaterfallLine[] lines)
        {
            var collection = new WaterfallLineCollection();
            collection.Initialize(TimeSpan.FromSeconds(10), 10);
            collection.AddRange(lines);
            return collection;
        }

        [Fact]
        public void AWaterfallLineAveragesThePowerOfItsSweeps()
        {
            int readings = IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep;
            var lines = Lines();
            // One line a second: the sweep at 2 s closes the line of the three sweeps at 0, 1 and 2 s.
            lines.AddSweeps(Enumerable.Range(0, 3).Select(i => new SweepData(Enumerable.Repeat((byte)70, readings).ToArray(), Recording.Start.AddSeconds(i))).ToList());
            Assert.All(Assert.Single(lines).Rssi, rssi => Assert.Equal(70, rssi));
        }

        [Fact]
        public void AWaterfallAsFullAsItsBitmapDrawsEveryLine()
        {
            int readings = IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep;
            var view = new WaterfallView { MyDataCeiling = 200 };
            view.InitializeMyDataBitmap(1);
            // Renders a 400 × 300 report image and reads its centre pixel, disposing the bitmap
            // each time.
            Func<Color> centre = () => { using (var image = (Bitmap)view.GetReportImage(true, new PrintColorScheme(), 400, 300)) return image.GetPixel(200, 150); };
            Color blank = centre();
            // One line with every reading at 150, below the ceiling of 200, must change the centre
            // pixel from the blank render.
            view.UpdateView(Lines(new WaterfallLine(Recording.Start, Enumerable.Repeat(150, readings).ToArray(), 150)));
            Assert.NotEqual(blank, centre());
        }

        [Fact]
        public void AControllerWithoutChartsTakesDataAndIsDisposed()
        {
            var sweeps = IncomingSweepCollection.Instance.MySweepData.Take(3).ToList();
            var controller = new WiSpyController();
            // The event handler is called directly, with no charts attached to the controller.
            controller.DataWindow_WispyDataAlteredEvent(this, new DataWindowDataEventArgs<SweepData>(sweeps));
            controller.EnumerateEntireModel(sweeps);
            controller.Dispose();
            // Reading 0 is blob byte 8 in every sweep: 68 + 8 % 5 = 71, outside the signal band.
            // So the maximum equals the first sweep's value, and it is still readable after
            // Dispose.
            Assert.Equal(sweeps[0][0], controller.MaxRssi[0]);
        }

        [Fact]
        public void APlaybackWaterfallHandedToAnotherControllerLeavesTheFirst()
        {
            var first = new WiSpyController();
            var second = new WiSpyController();
            var unit = new PlaybackWaterfallUnit(first);
            // Reassigning the controller moves the waterfall view from the first controller to the
            // second.
            unit.MyWiSpyController = second;
            Assert.Null(first.MyPlaybackWaterfallView);
            Assert.NotNull(second.MyPlaybackWaterfallView);
            // Cleared before disposal, so the unit holds no controller when it is disposed.
            unit.MyWiSpyController = null;
            unit.Dispose();
            first.Dispose();
            second.Dispose();
        }

        [Fact]
        public void ChannelListsCoverTheBand()
        {
            var factory = new ChannelFactory(2400f, 2483.5f);
            // Across 2400–2483.5 MHz, the network channels are named 1 to 14 and the Zigbee
            // channels 11 to 26. A band ending at 2424 MHz still begins with channels 1, 2 and 3.
            Assert.Equal(Enumerable.Range(1, 14), factory.BuildNetworkCollection(new System.Collections.ObjectModel.Collection<Channel>()).Select(c => c.Name));
            Assert.Equal(Enumerable.Range(11, 16), factory.BuildZigbeeCollection(new System.Collections.ObjectModel.Collection<Channel>()).Select(c => c.Name));
            Assert.Equal(new[] { 1, 2, 3 }, new ChannelFactory(2400f, 2424f).BuildNetworkCollection(new System.Collections.ObjectModel.Collection<Channel>()).Select(c => c.Name).Take(3));
        }
    }
}
