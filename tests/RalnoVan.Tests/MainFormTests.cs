/*
 * Tests of the main window, all driven through one MainForm built by the MainFormSession fixture.
 * They open recordings written by Recording.Write, read the channel table, zoom the live analyser
 * and render a report image. Find walks the form's control tree to reach the units under test.
 * State left by one test, such as an open recording or a closed analyser, carries on to the next.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ChanUltraLight;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.View;
using Xunit;

namespace RalnoVan.Tests
{
    /// <summary>
    /// The main window as the program starts it, live on the analyser stand-in; one a process, as
    /// it starts the notifier.
    /// </summary>
    public sealed class MainFormSession : IDisposable
    {
        /// <summary>
        /// Shared by every test of MainFormTests through IClassFixture, so it is built once and
        /// Unjoin is called once, after the last test.
        /// </summary>
        public readonly MainForm Form;

        public MainFormSession()
        {
            ResourceService.Initialize();
            Form = new MainForm();
        }

        public void Dispose()
        {
            Form.Unjoin();
        }
    }

    [Collection("player")]
    public class MainFormTests : IClassFixture<MainFormSession>
    {
        readonly MainForm _form;
        readonly PlaybackWaterfallUnit _waterfall;

        public MainFormTests(MainFormSession session)
        {
            _form = session.Form;
            _waterfall = Find<PlaybackWaterfallUnit>(_form);
        }

        /// <summary>
        /// Depth-first search in Controls order: a control of type T is returned before its own
        /// children are searched, and null means no such control exists below parent.
        /// </summary>
        static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void ASecondRecordingLoadsOnceWithoutThePreviousControllerDrawingIt()
        {
            int loads = 0;
            // Counts only raisings that carry more than one sweep, so a whole recording loaded at
            // once counts 1, where single live sweeps count 0.
            EventHandler<IncomingDataEventArgs<SweepData>> counter = (s, e) => { if (e.Data.Count() > 1) loads++; };
            IncomingSweepCollection.Instance.IncomingDataEvent += counter;
            // Two sets of 200 sweeps must still arrive in a single load.
            _form.OpenRecording(Recording.Write(sets: 2, sweeps: 200));
            IncomingSweepCollection.Instance.IncomingDataEvent -= counter;
            Assert.Equal(1, loads);

            WiSpyController first = _waterfall.MyWiSpyController;
            bool drawnByFirst = false;
            // Sets the flag if the first controller still has a playback view while the second
            // recording's data arrives.
            EventHandler<IncomingDataEventArgs<SweepData>> watch = (s, e) => drawnByFirst |= first.MyPlaybackWaterfallView != null;
            IncomingSweepCollection.Instance.IncomingDataEvent += watch;
            _form.OpenRecording(Recording.Write(sweeps: 30));
            IncomingSweepCollection.Instance.IncomingDataEvent -= watch;
            Assert.False(drawnByFirst);
            Assert.NotSame(first, _waterfall.MyWiSpyController);
        }

        [Fact]
        public void TheChannelTableOfAFlatSweepShowsItsLevel()
        {
            _form.OpenRecording(Recording.Write(sweeps: 20, flat: 70));
            Thread.Sleep(1500);
            // The expected table value is the flat RSSI of 70 passed through the model's lookup
            // table and written with at most one decimal, as the table writes it.
            string level = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable[70].ToString("0.#");
            string[][] table = Find<ChannelGridUnit>(_form).GetReportHtmlTable();
            Assert.Equal(new[] { "Channel", "Average (dBm)", "Current (dBm)", "Max (dBm)", "Noise Floor (dBm)" }, table[0].Take(5));
            // Channel 14 reaches past the recorded range and is left out of the table's statistics.
            Assert.All(table.Skip(1).Take(13), row => Assert.Equal(new[] { level, level, level, level }, row.Skip(1).Take(4)));
        }

        [Fact]
        public void AZoomOfTheAnalyserRebuildsTheViewsForItsReadings()
        {
            // The window starts live; a recording opened before has closed the analyser.
            if (DeviceManager.Instance.MyActiveDevice == null)
                Assert.True(DeviceManager.Instance.Connect(new FilterChanLite()));
            // Zooms to 2430–2445 MHz, after which the controller's current readings must number
            // 100.
            Find<OverviewUnit>(_form).MyDensityView.ConfigureHardware(2430f, 2445f);
            Assert.Equal(100, _waterfall.MyWiSpyController.CurrentRssi.Length);
        }

        [Fact]
        public void AReportImageOfAChartNeverShownPutsItsFirstFrequencyLabelInsideThePlot()
        {
            // A 720×360 image of the density view, rendered without the chart ever being shown on
            // screen.
            using (var image = (Bitmap)Find<OverviewUnit>(_form).MyDensityView.GetReportImage(true, new PrintColorScheme(), 720, 360))
            {
                // The bottom-left pixel is taken as background; any other colour counts as ink.
                Color blank = image.GetPixel(0, image.Height - 1);
                Func<int, int, bool> inked = (x, y) => image.GetPixel(x, y) != blank;
                // The plot's bottom border is the lowest row inked over half the width; the labels lie below it.
                int bottom = Enumerable.Range(0, image.Height).Last(y => Enumerable.Range(0, image.Width).Count(x => inked(x, y)) > image.Width / 2);
                // The first inked pixel of the bottom border marks the plot's left edge.
                int left = Enumerable.Range(0, image.Width).First(x => inked(x, bottom));
                // The frequency labels are the lowest ink, each centred on its tick.
                int labels = Enumerable.Range(0, image.Height).Last(y => Enumerable.Range(0, image.Width).Any(x => inked(x, y)));
                // The leftmost ink on the label row must lie right of the plot's left edge, so the
                // first label does not hang out past the plot.
                Assert.True(Enumerable.Range(0, image.Width).First(x => inked(x, labels)) > left);
            }
        }
    }
}
