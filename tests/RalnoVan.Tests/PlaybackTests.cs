/*
 * Plays recordings from Recording through the data player and checks what its data window reports:
 * sweep order and rate, a second settings set, network rows, auto mode, time span changes, popup
 * merging and frequency conversion. Every test opens its file with Open, which pauses the player
 * before the file changes and then loads sweeps, network data and the data window in that order.
 * Played data is gathered by subscribing to a data window event, starting playback and sleeping.
 * The counts therefore depend on wall-clock time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RalnoVan.Controller;
using RalnoVan.Model;
using Xunit;

namespace RalnoVan.Tests
{
    /// <summary>
    /// A recording opened as the main window does it: loaded file, settings set, data window,
    /// then the player.
    /// </summary>
    [Collection("player")]
    public class PlaybackTests
    {
        static void Open(string path, int settingsId)
        {
            // Paused first, so playback left running from an earlier test stops before the file
            // changes.
            DataPlayer.Instance.Pause();
            FileManager.Instance.LoadedDatabaseFile = path;
            // The argument is the ID of the settings row whose sweeps are loaded. Recording
            // numbers these from 1.
            IncomingSweepCollection.Instance.Load(settingsId);
            IncomingNetworkDataCollection.Instance.Load();
            DataPlayer.Instance.MyDataWindow.Initialize();
        }

        static List<T> Collect<T>(Action<EventHandler<DataWindowDataEventArgs<T>>> subscribe, Action<EventHandler<DataWindowDataEventArgs<T>>> unsubscribe, Action start, int ms)
        {
            var seen = new List<T>();
            // The handler may run on a thread other than the test's, so the list is locked both
            // here and when it is copied.
            EventHandler<DataWindowDataEventArgs<T>> handler = (s, e) => { lock (seen) seen.AddRange(e.AddedData); };
            subscribe(handler);
            start();
            // The sleep sets the playing time. Unsubscribing afterwards keeps later data out of
            // the count.
            Thread.Sleep(ms);
            unsubscribe(handler);
            lock (seen) return seen.ToList();
        }

        static List<SweepData> PlayFor(Action start, int ms)
        {
            var w = DataPlayer.Instance.MyDataWindow;
            return Collect<SweepData>(h => w.WispyDataAlteredEvent += h, h => w.WispyDataAlteredEvent -= h, start, ms);
        }

        [Fact]
        public void ARecordingPlaysItsSweepsInTimeOrder()
        {
            Open(Recording.Write(sweeps: 30), 1);
            var sweeps = PlayFor(DataPlayer.Instance.PlayFile, 1500);
            Assert.NotEmpty(sweeps);
            // The first sweep played is the one stamped Recording.Start, and timestamps never go
            // backwards.
            Assert.Equal(Recording.Start, sweeps[0].MyTimestamp);
            Assert.Equal(sweeps.OrderBy(s => s.MyTimestamp), sweeps);
            // Each sweep has the 335 readings that Recording writes.
            Assert.Equal(335, sweeps[0].Count);
        }

        [Fact]
        public void PauseStopsThePlaybackAndFastForwardOutrunsPlay()
        {
            Open(Recording.Write(sweeps: 200), 1);
            // The count from 1.3 s of normal play is the baseline for fast forward.
            int played = PlayFor(DataPlayer.Instance.PlayFile, 1300).Count;
            // While paused, no sweep may arrive during 0.9 s.
            Assert.Empty(PlayFor(DataPlayer.Instance.Pause, 900));
            // After three FastForward calls, the same 1.3 s must deliver more than twice the
            // normal count.
            int fast = PlayFor(() => { DataPlayer.Instance.FastForward(); DataPlayer.Instance.FastForward(); DataPlayer.Instance.FastForward(); }, 1300).Count;
            Assert.True(fast > 2 * played, "fast forward " + fast + " against play " + played);
            // Paused so that fast playback does not run on into the next test.
            DataPlayer.Instance.Pause();
        }

        [Fact]
        public void AnotherSettingsSetLoadsItsOwnSweepsAndRange()
        {
            string path = Recording.Write(sets: 2);
            // Set 2 starts 2000 kHz higher and 10 minutes later than set 1, so its lowest
            // frequency is 2402 MHz.
            Open(path, 2);
            Assert.Equal(2402f, IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz);
            Assert.Equal(Recording.Start.AddMinutes(10), IncomingSweepCollection.Instance.MyTailTime);
            // Twenty sweeps one second apart span 0 to 19 s.
            Assert.Equal(TimeSpan.FromSeconds(19), IncomingSweepCollection.Instance.MyTimeSpan);
            // First reading of set 2 is blob byte 8, giving 68 + 8 % 5 + 1 = 72.
            Assert.Equal(72, IncomingSweepCollection.Instance.MySweepData[0][0]);
        }

        [Fact]
        public void ARecordingWithNetworkDataPlaysItsNetworksBack()
        {
            Open(Recording.Write(sweeps: 5, netData: true), 1);
            var w = DataPlayer.Instance.MyDataWindow;
            var networks = Collect<Model.WiFi.NetworkData>(h => w.NetworkDataAlteredEvent += h, h => w.NetworkDataAlteredEvent -= h, DataPlayer.Instance.PlayFile, 1500);
            DataPlayer.Instance.Pause();
            // The rows are stamped at Start and 30 s later. Only one network, MAC 17 with SSID
            // home, is expected from this play.
            Assert.Equal("home", Assert.Single(networks).Ssid);
            Assert.Equal(17L, networks[0].MyMacAddress.MyValue);
        }

        [Fact]
        public void InAutoModeTheWindowKeepsTheNetworksFromTheStart()
        {
            Open(Recording.Write(sweeps: 5, netData: true), 1);
            bool auto = RalnoVan.Properties.Settings.Default.AutoMode;
            // AutoMode holds only while the window is built and is restored at once, so the window
            // must take the mode when constructed.
            RalnoVan.Properties.Settings.Default.AutoMode = true;
            var window = new DataWindow();
            RalnoVan.Properties.Settings.Default.AutoMode = auto;
            // The networks heard at 0 and 30 s both stay, though the window is 10 s wide.
            window.PlayNetworkFileData(TimeSpan.FromSeconds(40));
            Assert.Equal(2, window.MyDataWindowNetworkCollection.Count);
            window.Dispose();
        }

        [Fact]
        public void PlayingAFileTakesOverFromLivePlayback()
        {
            Open(Recording.Write(sweeps: 5), 1);
            // Live playback starts first; PlayFile must then switch the player over to the file.
            DataPlayer.Instance.PlayToCurrent();
            DataPlayer.Instance.PlayFile();
            Assert.True(DataPlayer.Instance.PlayingFile);
            DataPlayer.Instance.Pause();
        }

        [Fact]
        public void AnEmptyPopupMergedEitherWayLeavesTheCoveredTime()
        {
            Open(Recording.Write(sweeps: 2), 1);
            var filled = new DensityPopup();
            // A popup with one sweep keeps that sweep's time after merging in an empty popup. An
            // empty popup that merges in the filled one gains the same time.
            filled.AddSweep(IncomingSweepCollection.Instance.MySweepData[0]);
            filled.Merge(new DensityPopup());
            Assert.Equal(Recording.Start, filled.MyTailTime);
            var empty = new DensityPopup();
            empty.Merge(filled);
            Assert.Equal(Recording.Start, empty.MyTailTime);
        }

        [Fact]
        public void SettingTheTimeSpanReportsTheNewSpan()
        {
            Open(Recording.Write(sweeps: 5), 1);
            TimeSpan reported = TimeSpan.Zero;
            EventHandler<TimeSpanAlteredEventArgs> handler = (s, e) => reported = e.MyTimeSpan;
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent += handler;
            DataPlayer.Instance.SetTimeSpan(TimeSpan.FromMinutes(2));
            // The sleep gives the span change time to be reported before the handler is removed.
            Thread.Sleep(1000);
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= handler;
            Assert.Equal(TimeSpan.FromMinutes(2), reported);
        }

        [Fact]
        public void FrequenciesAndReadingIndexesConvertBothWays()
        {
            Open(Recording.Write(sweeps: 2), 1);
            // Readings run from 2400 MHz in 0.25 MHz steps. So 2483.5 MHz is (2483.5 − 2400) /
            // 0.25 = 334, the last of 335 points, and point 167 is 2400 + 167 × 0.25 = 2441.75
            // MHz.
            Assert.Equal(0, IncomingSweepCollection.Instance.MhzToFreqPt(2400f));
            Assert.Equal(334, IncomingSweepCollection.Instance.MhzToFreqPt(2483.5f));
            Assert.Equal(2441.75f, IncomingSweepCollection.Instance.FreqPtToMhz(167), 2);
        }
    }
}
