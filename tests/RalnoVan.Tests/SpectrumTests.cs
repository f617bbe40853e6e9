using System;
using System.Linq;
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
            FileManager.Instance.LoadedDatabaseFile = Recording.Write(sweeps: 90, signal: true);
            IncomingSweepCollection.Instance.Load(1);
            RalnoVan.Properties.Settings.Default.AutoMode = true;
            DataPlayer.Instance.MyDataWindow.Initialize();
            Views = new ViewCollection();
            Controller = new WiSpyController();
            Views.MyWispyController = Controller;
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
            Item(overview, "Current").PerformClick();
            Assert.Equal(!before, RalnoVan.Properties.Settings.Default.DensityDisplayCurrent);
            Assert.Equal(!before, _session.Controller.MyDensityView.DisplayCurrentTrace);
            Item(overview, "Current").PerformClick();
            Assert.Equal(before, _session.Controller.MyDensityView.DisplayCurrentTrace);
        }

        [Fact]
        public void TheDataCeilingSitsAFifthOfThePeakAboveTheNoiseFloor()
        {
            Assert.Equal(132, _session.Controller.MaxRssi.Max());
            Assert.Equal(132 + (132 - 68) / 5, _session.Controller.MyDataCeiling);
        }

        [Fact]
        public void TheChannelTableShowsTheBusyChannels()
        {
            string[][] table = _session.Views.MyChannelGridUnit.GetReportHtmlTable();
            Func<string, string[]> row = name => table.First(r => r[0] == name);
            int duty = Array.IndexOf(table[0], table[0].First(h => h.StartsWith("Duty")));
            int grade = Array.IndexOf(table[0], table[0].First(h => h.StartsWith("Grade")));
            Assert.True(float.Parse(row("7")[duty]) > 0);
            Assert.Equal(0f, float.Parse(row("1")[duty]));
            Assert.True(float.Parse(row("7")[grade]) < float.Parse(row("1")[grade]));
        }

        [Fact]
        public void TheOutlineButtonsChangeTheGapAndThreshold()
        {
            var outline = _session.Views.MyOutlineUnit;
            var settings = RalnoVan.Properties.Settings.Default;
            int gap = settings.OutlineNoiseFloorGap;
            outline.MyMenuItems.Where(i => i != null && i.Text == "+").First().PerformClick();
            Assert.Equal(gap + 1, settings.OutlineNoiseFloorGap);
            outline.MyMenuItems.Where(i => i != null && i.Text == "-").First().PerformClick();
            Assert.Equal(gap, settings.OutlineNoiseFloorGap);
            settings.OutlineLowDensityIgnoreThreshold = 0f;
            outline.MyMenuItems.Where(i => i != null && i.Text == "-").Last().PerformClick();
            Assert.Equal(0f, settings.OutlineLowDensityIgnoreThreshold);
            settings.OutlineLowDensityIgnoreThreshold = 0.05f;
        }

        [Fact]
        public void TheRecordedWiFiSignalIsClassified()
        {
            var transmitters = _session.Controller.MyDensityView.MyTransmitterCollection;
            for (int i = 0; i < 150 && transmitters.Count == 0; i++)
                Thread.Sleep(100);
            var found = transmitters.ToList();
            Assert.Contains(found, t => t.MyName.StartsWith("802.11 Wi-Fi") && Math.Abs(t.MyFrequency - 2437f) < 6f);
        }

        [Fact]
        public void ChannelListsCoverTheBand()
        {
            var factory = new ChannelFactory(2400f, 2483.5f);
            Assert.Equal(Enumerable.Range(1, 14), factory.BuildNetworkCollection(new System.Collections.ObjectModel.Collection<Channel>()).Select(c => c.Name));
            Assert.Equal(Enumerable.Range(11, 16), factory.BuildZigbeeCollection(new System.Collections.ObjectModel.Collection<Channel>()).Select(c => c.Name));
            Assert.Equal(new[] { 1, 2, 3 }, new ChannelFactory(2400f, 2424f).BuildNetworkCollection(new System.Collections.ObjectModel.Collection<Channel>()).Select(c => c.Name).Take(3));
        }
    }
}
