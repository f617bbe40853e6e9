#region

using System;
using System.Collections.Generic;
using RalnoVan.Model;
using RalnoVan.Model.WiFi;
using RalnoVan.Properties;

#endregion

namespace RalnoVan.Controller
{
    /// <summary>
    /// Holds the sweep and network slices currently on screen; each collection is ordered oldest
    /// first, so index 0 is the tail and the last index is the head.
    /// </summary>
    public sealed class DataWindow : IDisposable
    {
        #region Constructors

        public DataWindow()
        {
            // Initialize reads AutoMode and MyTimeSpan from Settings and creates both collections,
            // so the properties are usable as soon as construction returns.
            Initialize();
        }

        #endregion

        #region WiSpy Member Variables

        /// <summary>
        ///     Variables containing wispy sweeps of data.
        /// </summary>
        public DataWindowSweepCollection MyDataWindowSweepCollection;

        #endregion

        /// <summary>
        /// Ten seconds is the smallest window used throughout: MoveHead, Initialize and the network
        /// rewind all floor the span at this value.
        /// </summary>
        private TimeSpan _myTimeSpan = TimeSpan.FromSeconds(10);

        #region Network Member Variables

        /// <summary>
        ///     Variables containing wifi networks.
        /// </summary>
        public DataWindowNetworkCollection MyDataWindowNetworkCollection;

        #endregion

        #region Member Variable Accessors

        #region Public Accessors

        /// <summary>
        ///     If autoMode is on, the time span shown also moves when the data head moves.
        ///     Else the user has to manually set the timespan.
        /// </summary>
        private bool _autoMode;

        public bool AutoMode
        {
            get { return _autoMode; }

            // Setting AutoMode also writes Settings, so Initialize reading the setting back here
            // persists the same value again.
            set
            {
                _autoMode = value;
                Settings.Default.AutoMode = value;
                if (value == true)
                {
                    // Head and tail equal over a data range. Like ResetTail, this waits until
                    // both collections exist.
                    if (DeviceManager.Instance.MyActiveDevice != null && MyDataWindowSweepCollection != null && MyDataWindowNetworkCollection != null)
                    {
                        // MyHeadTime is the newer of the two collections' last timestamps, so this
                        // re-queries around the current head while widening MyTimeSpan to cover
                        // back to the tail.
                        MoveHead(MyHeadTime); // Move the head to NOW.
                    }
                    // The sweep and network tails are then pulled back to their data start times,
                    // so auto mode shows everything from the start.
                    ResetTail(); // Move tail down the data.
                }
            }
        }

        public TimeSpan MyTimeSpan
        {
            get { return _myTimeSpan; }

            // The span is saved to Settings only in manual mode; auto spans are derived and would
            // overwrite the user's chosen value.
            internal set
            {
                // A zero or negative span would make the expiry loops in TallyNewSweeps and
                // TallyNewNetworkData remove every item but one.
                if (value <= TimeSpan.Zero)
                {
                    throw new ArgumentOutOfRangeException("TimeSpan must be larger than Zero");
                }
                _myTimeSpan = value;
                if (!_autoMode)
                {
                    Settings.Default.TimeSpan = value;
                }
            }
        }

        public TimeSpan MySweepDataTimeDelta
        {
            get
            {
                // Any failure while reading the ends is reported as a zero delta rather than
                // thrown, which also ends the expiry loop that calls this.
                try
                {
                    if (MySweepCount > 0)
                        return MyDataWindowSweepCollection[MySweepCount - 1].MyTimestamp -
                               MyDataWindowSweepCollection[0].MyTimestamp;

                    return TimeSpan.Zero;
                }
                catch
                {
                    return TimeSpan.Zero;
                }
            }
        }

        public TimeSpan MyNetworkDataTimeDelta
        {
            get
            {
                try
                {
                    if (MyNetworkDataCount > 0)
                        return MyDataWindowNetworkCollection[MyNetworkDataCount - 1].MyTimestamp -
                               MyDataWindowNetworkCollection[0].MyTimestamp;

                    return TimeSpan.Zero;
                }
                catch
                {
                    return TimeSpan.Zero;
                }
            }
        }

        /// <summary>
        /// Head is the newer of both heads but the tail is the sweep tail only; with no sweeps the
        /// tail is MaxValue, so CheckForOutgrownTimeSpan guards on MySweepCount first.
        /// </summary>
        public TimeSpan MyDataTimeDelta
        {
            get
            {
                if (MySweepCount == 0 && MyNetworkDataCount == 0)
                {
                    return TimeSpan.Zero;
                }
                return MyHeadTime - MySweepTailTime;
            }
        }

        public DateTime MyHeadTime
        {
            get
            {
                // An empty collection reports MinValue as its head, so the other collection always
                // wins; with both empty the result is MinValue.
                if (MySweepHeadTime <= MyNetworkHeadTime)
                {
                    return MyNetworkHeadTime;
                }
                return MySweepHeadTime;
            }
        }

        public DateTime MyTailTime
        {
            get
            {
                // An empty collection reports MaxValue as its tail, so the oldest timestamp of the
                // non-empty side is returned.
                if (MySweepTailTime >= MyNetworkTailTime)
                {
                    return MyNetworkTailTime;
                }
                return MySweepTailTime;
            }
        }

        private DateTime MySweepHeadTime
        {
            get
            {
                if (MySweepCount <= 0)
                {
                    return DateTime.MinValue;
                }
                return MyDataWindowSweepCollection[(MySweepCount - 1)].MyTimestamp;
            }
        }

        private DateTime MyNetworkHeadTime
        {
            get
            {
                if (MyNetworkDataCount <= 0)
                {
                    return DateTime.MinValue;
                }
                return MyDataWindowNetworkCollection[(MyNetworkDataCount - 1)].MyTimestamp;
            }
        }

        private DateTime MySweepTailTime
        {
            get
            {
                if (MySweepCount <= 0)
                {
                    return DateTime.MaxValue;
                }
                return MyDataWindowSweepCollection[0].MyTimestamp;
            }
        }

        private DateTime MyNetworkTailTime
        {
            get
            {
                if (MyNetworkDataCount <= 0)
                {
                    return DateTime.MaxValue;
                }
                return MyDataWindowNetworkCollection[0].MyTimestamp;
            }
        }

        public int MyDataCount
        {
            get { return MySweepCount + MyNetworkDataCount; }
        }

        public int MySweepCount
        {
            get { return MyDataWindowSweepCollection.Count; }
        }

        private int MyNetworkDataCount
        {
            // Initialize tallies the sweeps before it makes the network collection.
            get { return MyDataWindowNetworkCollection == null ? 0 : MyDataWindowNetworkCollection.Count; }
        }

        #endregion

        #endregion

        #region Events & Handlers

        /// <summary>
        ///     DataWindow.TimeSpanAlteredEvent Event:
        ///     Occurs when the DataWindow.TimeSpan is assigned.
        /// </summary>
        public event EventHandler<TimeSpanAlteredEventArgs> TimeSpanAlteredEvent;

        /// <summary>
        ///     Invokes dataWindow.TimeSpanAlteredEvent: Occurs when a the user scrolls back in data.
        /// </summary>
        public void InvokeTimeSpanAlteredEvent()
        {
            if (TimeSpanAlteredEvent != null)
            {
                TimeSpanAlteredEvent(this, new TimeSpanAlteredEventArgs(MyTimeSpan));
            }
        }

        /// <summary>
        ///     wiSpyDevice.DataAltered Event:
        ///     Occurs when new sweeps are added to the Device during collection.
        /// </summary>
        public event EventHandler<DataWindowDataEventArgs<SweepData>> WispyDataAlteredEvent;

        /// <summary>
        ///     wiSpyDevice.WispyDataAlteredEvent Event:
        ///     Occurs when the WiSpy device interface records new information.
        /// </summary>
        private void InvokeWiSpyDataAlteredEvent(List<SweepData> addedSweeps, List<SweepData> removedSweeps)
        {
            if (WispyDataAlteredEvent != null)
            {
                DataWindowDataEventArgs<SweepData> e = new DataWindowDataEventArgs<SweepData>(addedSweeps,
                    removedSweeps);
                WispyDataAlteredEvent(this, e);
            }
        }

        /// <summary>
        ///     Event to fire when the network data changed.
        /// </summary>
        public event EventHandler<DataWindowDataEventArgs<NetworkData>> NetworkDataAlteredEvent;

        /// <summary>
        ///     InvokeNetworkDataAlteredEvent Event:
        ///     Occurs when the interface records new information.
        /// </summary>
        private void InvokeNetworkDataAlteredEvent(List<NetworkData> addedNetworkData)
        {
            if (NetworkDataAlteredEvent != null)
            {
                DataWindowDataEventArgs<NetworkData> e = new DataWindowDataEventArgs<NetworkData>(addedNetworkData);
                NetworkDataAlteredEvent(this, e); // Calls the method that is listening.
            }
        }

        #endregion

        #region Initialize and Dispose Methods

        /// <summary>
        ///     This is called whenever the device is set and when there is no active device.
        ///     If Auto Mode is on, the time span follows the head.
        ///     Else the time span is set by the user.
        ///     Re-initializes:
        ///     MyDataWindowSweepCollection
        ///     MyDataWindowNetworkCollection
        /// </summary>
        public void Initialize()
        {
            // AutoMode is assigned before the collections are rebuilt; its setter skips MoveHead
            // and ResetTail until both collections exist.
            AutoMode = Settings.Default.AutoMode;

            if (AutoMode == false)
            {
                MyTimeSpan = Settings.Default.TimeSpan;
            }
            else
            {
                MyTimeSpan = TimeSpan.FromSeconds(10);
                // Set the time span to be larger than the IncomingSweepCollection.
                if (DeviceManager.Instance.MyActiveDevice != null)
                {
                    // In live capture the window is kept at least as wide as the incoming sweep
                    // buffer's own span.
                    if (MyTimeSpan < IncomingSweepCollection.Instance.MyTimeSpan)
                    {
                        MyTimeSpan = IncomingSweepCollection.Instance.MyTimeSpan;
                    }
                }
            }

            if (MyDataWindowSweepCollection != null)
            {
                MyDataWindowSweepCollection.Initialize();
            }
            else
            {
                MyDataWindowSweepCollection = new DataWindowSweepCollection();
            }
            // With oldCount 0 every sweep now in the collection is reported as added to listeners.
            TallyNewSweeps(0); // New sweeps, start from zero.

            if (MyDataWindowNetworkCollection != null)
            {
                MyDataWindowNetworkCollection.Initialize();
            }
            else
            {
                MyDataWindowNetworkCollection = new DataWindowNetworkCollection();
            }
            bool result = TallyNewNetworkData(0); // New networks, start from zero.
        }

        public void Dispose() // Releases managed resources.
        {
            // Both collections are created in the constructor, so neither is null here.
            MyDataWindowSweepCollection.Dispose();
            MyDataWindowNetworkCollection.Dispose();
        }

        #endregion

        #region Enumerators

        public delegate void DataHandlerDelegate(List<SweepData> sweepData);

        /// <summary>
        ///     Hook into the window to play with the data.
        ///     This method locks the AllSweepData collection.  Don't do anything
        ///     terribly time consuming while inside this method or the whole
        ///     program will appear to freeze while the collection is locked.
        /// </summary>
        public void Enumerate(DataHandlerDelegate dataHandler)
        {
            // Listeners run while holding the collection's lock, so a slow handler blocks any
            // other code locking the same object.
            lock (MyDataWindowSweepCollection)
            {
                dataHandler(MyDataWindowSweepCollection);
            }
        }

        #endregion

        #region Sweep Data Manipulations

        /// <summary>
        ///     Rewinds both Sweep and Network data collections by the given
        ///     time span and re-queries them.  In auto mode the time span is
        ///     taken from the result of the Sweep collection.
        /// </summary>
        public void Rewind(TimeSpan rewindTimeSpan)
        {
            // Both collections rewind by the same amount; only the sweep result is used for the
            // window width.
            TimeSpan ts = MyDataWindowSweepCollection.RewindAndQuery(rewindTimeSpan);
            TimeSpan tsN = MyDataWindowNetworkCollection.RewindAndQuery(rewindTimeSpan);

            // The time span is set from the Sweep collection.  Auto mode
            // calculates the winow from the head and tail times of the 
            // Sweep collection.
            if (AutoMode == true)
            {
                MyTimeSpan = ts;
            }
            InvokeTimeSpanAlteredEvent();
        }

        /// <summary>
        ///     Sets both the sweep and wifi timespans.
        /// </summary>
        public void SetTimeSpan(TimeSpan span)
        {
            // The collections are re-queried before MyTimeSpan changes, so they use the span
            // passed in, not the stored one.
            MyDataWindowSweepCollection.SetTimeSpanAndQuery(span);
            MyDataWindowNetworkCollection.SetTimeSpanAndQuery(span);
            MyTimeSpan = span;

            InvokeTimeSpanAlteredEvent();
        }

        public void MoveHead(DateTime headTime)
        {
            if (AutoMode == true)
            {
                // Auto mode widens the window to reach from the current tail to the new head, but
                // never below ten seconds; for example, head 25 s after tail gives 25 s, head 4 s
                // after gives 10 s.
                TimeSpan tenSeconds = TimeSpan.FromSeconds(10);
                TimeSpan interval = headTime.Subtract(MyTailTime);
                if (interval > tenSeconds)
                {
                    MyTimeSpan = interval;
                }
                else
                {
                    MyTimeSpan = tenSeconds;
                }
            }

            MyDataWindowSweepCollection.MoveHeadAndQuery(headTime, MyTimeSpan);
            MyDataWindowNetworkCollection.MoveHeadAndQuery(headTime, MyTimeSpan);
            InvokeTimeSpanAlteredEvent();
        }

        public void ResetTail()
        {
            if (MyDataWindowSweepCollection != null && MyDataWindowNetworkCollection != null)
            {
                // Sweep and network collections use differently named but parallel methods to move
                // their tails to the data start.
                MyDataWindowSweepCollection.ResetTailToStartTimeAndQuery();
                MyDataWindowNetworkCollection.ResetTailAndQuery();
            }
        }

        /// <summary>
        ///     Step data collection window ahead to include any new data and
        ///     maintain the number of sweeps defined in TimeSpan to be in the
        ///     collection.  This method is called from the main dispatch
        ///     thread, so no other thread is running at the same time.
        /// </summary>
        public void PlaySweepDeviceData()
        {
            // Determine the number of collection points before.  Invoke events for
            // just the new ones.

            int oldCount = MySweepCount;
            MyDataWindowSweepCollection.UpdateDeviceDataCollection();
            TallyNewSweeps(oldCount);
        }

        public bool PlaySweepFileData(TimeSpan span)
        {
            int oldCount = MySweepCount;
            bool result = MyDataWindowSweepCollection.UpdateFileDataCollection(span);
            if (result == false)
            {
                return false;
            }
            TallyNewSweeps(oldCount);
            return true;
        }

        private void TallyNewSweeps(int oldCount)
        {
            // Both lists stay null when nothing changed, and the event is then skipped entirely.
            List<SweepData> addedWifiData = null;
            List<SweepData> expiredWifiData = null;

            if (MySweepCount > oldCount)
            {
                addedWifiData = new List<SweepData>(MySweepCount - oldCount);
                for (int i = oldCount; i < MySweepCount; ++i)
                {
                    addedWifiData.Add(MyDataWindowSweepCollection[i]);
                }
            }

            // Remove old data
            if (AutoMode == false && MySweepDataTimeDelta > MyTimeSpan)
            {
                expiredWifiData = new List<SweepData>();
                while (MySweepDataTimeDelta > MyTimeSpan)
                {
                    expiredWifiData.Add(MyDataWindowSweepCollection[0]);
                    // RemoveAt(0) shifts the whole list, so trimming n items costs n times the
                    // collection length.
                    MyDataWindowSweepCollection.RemoveAt(0);
                }
            }

            if (addedWifiData != null || expiredWifiData != null)
            {
                InvokeWiSpyDataAlteredEvent(addedWifiData, expiredWifiData);
            }

            // Check if the the data has outgrown the timespan.
            CheckForOutgrownTimeSpan();
        }

        #endregion

        #region Network Data Manipulations

        public bool PlayNetworkDeviceData()
        {
            int oldCount = MyNetworkDataCount;
            MyDataWindowNetworkCollection.UpdateDeviceDataCollection();
            return TallyNewNetworkData(oldCount);
        }

        public bool PlayNetworkFileData(TimeSpan timeDelta)
        {
            int oldCount = MyNetworkDataCount;
            bool result = MyDataWindowNetworkCollection.UpdateFileDataCollection(timeDelta);
            if (result == false)
                return false;
            return TallyNewNetworkData(oldCount);
        }

        private bool TallyNewNetworkData(int oldCount)
        {
            // Invoke events for just the new ones.

            List<NetworkData> addedNetworkData = new List<NetworkData>();
            if (MyNetworkDataCount > oldCount)
            {
                int networkCount = oldCount;
                while (networkCount < MyNetworkDataCount)
                {
                    addedNetworkData.Add(MyDataWindowNetworkCollection[networkCount]);
                    networkCount++;
                }
            }

            // Remove old data
            if (AutoMode == false && MyNetworkDataTimeDelta > MyTimeSpan)
            {
                while (MyNetworkDataTimeDelta > MyTimeSpan)
                {
                    MyDataWindowNetworkCollection.RemoveAt(0);
                }
            }
            InvokeNetworkDataAlteredEvent(addedNetworkData);
            return true;
        }

        #endregion

        #region Private Housekeeping Methods

        private void CheckForOutgrownTimeSpan()
        {
            if (MySweepCount > 0 && AutoMode == true &&
                MyDataTimeDelta > MyTimeSpan)
            {
                // Grows the span to 120% of the data range, truncated to whole seconds; for
                // example, 25.9 s of data becomes a 31 s span.
                MyTimeSpan = TimeSpan.FromSeconds((int) (MyDataTimeDelta.TotalSeconds*1.2));
                InvokeTimeSpanAlteredEvent();
            }
        }

        #endregion
    }
}
