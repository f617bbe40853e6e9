/*
 * Keeps running per-reading statistics and an RSSI density histogram for the sweeps in the data
 * window, and pushes them to the waterfall, density, outline, device-finder and channel-grid
 * views. Data-window events drive it: WispyDataAlteredEvent subtracts removed sweeps and adds new
 * ones in place, while TimeSpanAlteredEvent zeroes everything and re-enumerates the whole window
 * on a background thread. Both paths hold the lock on this controller. After each update the
 * histogram is normalized by the window's sweep count, and the display ceiling is recalculated.
 * Outline and transmitter classification then run on a separate classify collection, and
 * incoming-data events feed a separate playback waterfall under a lock on that collection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing.Imaging;
using System.Threading;
using RalnoVan.Model;
using RalnoVan.View;
using RalnoVan.Classification;
using RalnoVan.Properties;

namespace RalnoVan.Controller
{
    public sealed class WiSpyController : IDisposable
    {
        #region Fields
        private WaterfallView _myWaterfallView;
        private DensityView _myDensityView;
        private PlaybackWaterfallView _myPlaybackWaterfallView;
        private OutlineView _myOutlineView;
        private DeviceFinderUnit _myDeviceFinderUnit;
        /// <summary>
        /// Circular buffer of DevFinderRollingAvgSize power values, written in AddSweepsToModel;
        /// the index below wraps back to 0 when it reaches the array length.
        /// </summary>
        private double[] _myDevFinderWindowArray;
        private int _myDevFinderWindowIndex;
        private ChannelGridUnit _myChannelGridUnit;
        private DensityOutlineCreator _myDensityOutlineCreator;
        private DeviceClassification _myDeviceClassification;
        private TransmitterCollection _myTransmitterCollection;
        private WaterfallLineCollection _myWaterfallLineCollection;
        private WaterfallLineCollection _myPlaybackWaterfallLineCollection;
        private TopoColorMap _myDensityColorMap;
        private ClassifySweepCollection _myClassifySweepCollection;
        private float[] _averagePowerInRssi;
        private double[] _aggregatedPower;
        private float[] _averageRssi;
        private float[] _aggregatedRssi;
        private int[] _maxRssi;
        private int[] _currentRssi;
        private int _minRssiEver;
        private int _maxRssiEver;
        /// <summary>
        /// Count of sweeps per [reading index, rssi] cell: incremented by AddSweepsToModel and
        /// decremented, never below zero, by RemoveSweepsFromModel.
        /// </summary>
        private int[,] _rawDensityMap;
        /// <summary>
        /// Each cell is the matching raw count divided by the window's sweep count, so it holds the
        /// fraction of sweeps that read that rssi at that reading.
        /// </summary>
        private float[,] _normalizedDensityMap;
        /// <summary>
        /// Starts at 265 in Initialize and is changed only by AdjustCeiling, which copies any new
        /// value to the density view, outline creator and outline view.
        /// </summary>
        private int _myDataCeiling;
        private const int DevFinderNumFreqPoints = 7;
        private const int DevFinderRollingAvgSize = 10;
        private const int MaxLinesInWaterfallModel = 400;

        /// <summary>
        /// Start and stop are used as a half-open range [start, stop) of indices into a waterfall
        /// line's Rssi array; the device finder is updated only when stop is greater than start.
        /// </summary>
        private int _myDevFinderStartFreq;
        private int _myDevFinderStopFreq; 
        #endregion Fields

        #region Constructors
        public WiSpyController()
        {
            // Polls every 100 ms with no timeout, because Initialize sizes every array from the
            // singleton's device model.
            while (!IncomingSweepCollection.Instance.IsInitialized)
            { Thread.Sleep(100); }
            
            Initialize();
        } 
        #endregion Constructors

        #region Properties

        private static readonly TimeSpan MinWaterfallLineTimeSpan = TimeSpan.FromSeconds(0.5);
         
        public WaterfallView MyWaterfallView
        {
            get { return _myWaterfallView; }
            internal set
            {
                _myWaterfallView = value;
                if (_myWaterfallView != null)
                {
                    // The bitmap gets one row per line the live collection can hold, and the
                    // view's time span is the data window's span, which is also what
                    // InitializeWaterfallLines gives the collection.
                    _myWaterfallView.InitializeMyDataBitmap(MyWaterfallLineCollection.MyMaxLines);
                    _myWaterfallView.MyTimeSpan = DataPlayer.Instance.MyDataWindow.MyTimeSpan;
                }
            }
        }

        public DensityView MyDensityView
        {
            get { return _myDensityView; }
            internal set
            {
                // A null value clears the view without initializing anything; a new view shares
                // the transmitter collection that DeviceClassification fills.
                if ((_myDensityView = value) != null)
                {
                    _myDensityView.Initialize();
                    _myDensityView.MyTransmitterCollection = MyTransmitterCollection;
                }
            }
        }

        public DeviceFinderUnit MyDeviceFinderUnit
        {
            get { return _myDeviceFinderUnit; }
            set { _myDeviceFinderUnit = value; }
        }

        private double[] MyDevFinderWindowArray
        {
            get { return _myDevFinderWindowArray; }
            set { _myDevFinderWindowArray = value; }
        }

        private int MyDevFinderWindowIndex
        {
            get { return _myDevFinderWindowIndex; }
            set { _myDevFinderWindowIndex = value; }
        }

        public ChannelGridUnit MyChannelGridUnit
        {
            get { return _myChannelGridUnit; }
            set { _myChannelGridUnit = value; }
        }

        public PlaybackWaterfallView MyPlaybackWaterfallView
        {
            get { return _myPlaybackWaterfallView; }
            set
            {
                // Assigning a view resets the playback collection and refills it from a copied
                // list of all incoming sweeps, going through the same locked method that
                // incoming-data events use. The collection is created in Initialize, so after
                // construction only a null view skips this.
                if ((_myPlaybackWaterfallView = value) != null && MyPlaybackWaterfallLineCollection != null)
                {
                    _myPlaybackWaterfallView.InitializeMyDataBitmap(MyPlaybackWaterfallLineCollection.MyMaxLines);
                    MyPlaybackWaterfallLineCollection.Clear();
                    // Same 500-second, 500-line setup that Initialize gives the playback
                    // collection.
                    MyPlaybackWaterfallLineCollection.Initialize(TimeSpan.FromSeconds(500), 500);
                    List<SweepData> dataList = new List<SweepData>(IncomingSweepCollection.Instance.MySweepData);
                    bool populate = PopulatePlaybackWaterfallLineCollection(dataList);
                    Console.WriteLine("populated waterfall? {0}", populate); 
                }
            }
        }


        public DensityOutlineCreator MyDensityOutlineCreator
        {
            get { return _myDensityOutlineCreator; }
            set { _myDensityOutlineCreator = value; }
        }

        private DeviceClassification MyDeviceClassification
        {
            get { return _myDeviceClassification; }
            set { _myDeviceClassification = value; }
        }

        private TransmitterCollection MyTransmitterCollection
        {
            get { return _myTransmitterCollection; }
            set { _myTransmitterCollection = value; }
        }

        public OutlineView MyOutlineView
        {
            get { return _myOutlineView; }
            set
            {
                // The outline view gets both the shared transmitter collection and the outline
                // creator, so it can draw what CalculateOutline last computed.
                if ((_myOutlineView = value) != null)
                {
                    _myOutlineView.Initialize();
                    _myOutlineView.MyTransmitterCollection = MyTransmitterCollection;
                    _myOutlineView.MyDensityOutlineCreator = MyDensityOutlineCreator;
                }
            }
        }

        private WaterfallLineCollection MyWaterfallLineCollection
        {
            get { return _myWaterfallLineCollection; }
            set { _myWaterfallLineCollection = value; }
        }

        private WaterfallLineCollection MyPlaybackWaterfallLineCollection
        {
            get { return _myPlaybackWaterfallLineCollection; }
            set { _myPlaybackWaterfallLineCollection = value; }
        }

        private TopoColorMap MyDensityColorMap
        {
            get { return _myDensityColorMap; }
            set { _myDensityColorMap = value; }
        }

        private ClassifySweepCollection MyClassifySweepCollection
        {
            get { return _myClassifySweepCollection; }
            set { _myClassifySweepCollection = value; }
        }

        /// <summary>
        /// Per reading, the average linear power over the window, turned back into an index of the
        /// rssi-to-power table by binary search.
        /// </summary>
        public float[] AveragePowerInRssi
        {
            get { return _averagePowerInRssi; }
            set { _averagePowerInRssi = value; }
        }

        /// <summary>
        /// Running per-reading sum of table power values for the sweeps currently in the model;
        /// removal subtracts the same table values that addition added.
        /// </summary>
        private double[] AggregatedPower
        {
            get { return _aggregatedPower; }
            set { _aggregatedPower = value; }
        }

        /// <summary>
        /// Plain arithmetic mean of rssi per reading, from AggregatedRssi divided by the window's
        /// sweep count.
        /// </summary>
        public float[] AverageRssi
        {
            get { return _averageRssi; }
            set { _averageRssi = value; }
        }

        public float[] AggregatedRssi
        {
            get { return _aggregatedRssi; }
            set { _aggregatedRssi = value; }
        }

        /// <summary>
        /// Highest rssi seen per reading since the last ClearModelData; RemoveSweepsFromModel does
        /// not lower it.
        /// </summary>
        public int[] MaxRssi
        {
            get { return _maxRssi; }
            set { _maxRssi = value; }
        }

        /// <summary>
        /// The values of the most recent sweep added with head set to true.
        /// </summary>
        public int[] CurrentRssi
        {
            get { return _currentRssi; }
            set { _currentRssi = value; }
        }

        /// <summary>
        /// MinRssiEver and MaxRssiEver bound the rows that NormalizeDensityModel recalculates;
        /// MaxRssiEver is also overwritten by AdjustCeiling with the largest MaxRssi entry.
        /// </summary>
        public int MinRssiEver
        {
            get { return _minRssiEver; }
            set { _minRssiEver = value; }
        }

        public int MaxRssiEver
        {
            get { return _maxRssiEver; }
            set { _maxRssiEver = value; }
        }

        internal int[,] RawDensityMap
        {
            get { return _rawDensityMap; }
            set { _rawDensityMap = value; }
        }

        internal float[,] NormalizedDensityMap
        {
            get { return _normalizedDensityMap; }
            set { _normalizedDensityMap = value; }
        }

        public int MyDataCeiling
        {
            get { return _myDataCeiling; }
            set { _myDataCeiling = value; }
        }

        public float MinFrequencyMhz
        {
            get { return IncomingSweepCollection.Instance.MyDeviceModel.MyMinFrequencyMhz; }
        }

        public float MaxFrequencyMhz
        {
            get { return IncomingSweepCollection.Instance.MyDeviceModel.MyMaxFrequencyMhz; }
        }

        public int DevFinderStartFreq
        {
            get { return _myDevFinderStartFreq; }
            internal set { _myDevFinderStartFreq = value; }
        }

        public int DevFinderStopFreq
        {
            get { return _myDevFinderStopFreq; }
            internal set { _myDevFinderStopFreq = value; }            
        } 
        #endregion Properties

        #region Event Handlers
        public void DataWindow_TimeSpanAlteredEvent(object sender, TimeSpanAlteredEventArgs e)
        {
            // The rebuild runs on its own thread, so the event raiser is not blocked while the
            // whole window is re-enumerated. It holds the same lock as the data handler, so the
            // model is never rebuilt and updated at once.
            new Thread(() => { lock (this) RebuildModel(); }).Start();
        } 
        #endregion Event Handlers

        #region Member Functions
        /// <summary>
        /// Applies a data-window change under the controller lock, so it never interleaves with
        /// RebuildModel. Removed sweeps are subtracted before new ones are added, and normalization
        /// comes after both, because it divides by the window's current sweep count.
        /// </summary>
        public void DataWindow_WispyDataAlteredEvent(object sender, DataWindowDataEventArgs<SweepData> e)
        {
            lock (this)
            {
                bool wasCreateWaterfallLine = false;
                if (e.RemovedData != null)
                {
                    RemoveSweepsFromModel(e.RemovedData);
                }

                if (e.AddedData != null)
                {
                    // AddSweeps returns true only when a waterfall line was completed; the
                    // waterfall view and the device finder are redrawn only in that case.
                    wasCreateWaterfallLine = MyWaterfallLineCollection.AddSweeps(e.AddedData);
                    AddSweepsToModel(e.AddedData, true);
                    // The classify collection keeps its own sweeps, capped by a setting, and its
                    // own normalized map; the outline below is computed from that map, not from
                    // this controller's NormalizedDensityMap.
                    MyClassifySweepCollection.AddSweeps(e.AddedData);
                }
                NormalizeDensityModel();
                AdjustCeiling();
                // As in RebuildModel, the charts are drawn only once both views are assigned.
                if (MyWaterfallView != null && MyDensityView != null)
                {
                    // The color map scales against the waterfall view's MyDataCeiling, which
                    // AdjustCeiling does not set.
                    MyDensityColorMap.TranslateModel(
                            NormalizedDensityMap, Settings.Default.DensityClassicColorStyle,
                            IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi,
                            IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax,
                            IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi,
                            MyWaterfallView.MyDataCeiling);

                    MyDensityView.UpdateView(MyDensityColorMap, CurrentRssi, MaxRssi, AveragePowerInRssi);
                }
                // The outline is recalculated even with no views assigned, and it must come before
                // classification, which reads the amplitudes and densities it produces.
                MyDensityOutlineCreator.CalculateOutline(MyClassifySweepCollection.MyNormalizedDensityMap);
                if(MyOutlineView != null) MyOutlineView.UpdateOutline();
                MyDeviceClassification.ClassifyTransmitters(MyDensityOutlineCreator.MyAmplitudes, MyDensityOutlineCreator.MyDensities);

                if (wasCreateWaterfallLine)
                {
                    if (MyWaterfallView != null) MyWaterfallView.UpdateView(MyWaterfallLineCollection);

                    if (MyDeviceFinderUnit != null && (DevFinderStopFreq > DevFinderStartFreq))
                    {
                        // Averages the newest waterfall line over the device-finder index range
                        // and plots the result against that line's timestamp.
                        int zoomedAvgRssi = GetZoomedAggregateRssi(MyWaterfallLineCollection.Head);
                        MyDeviceFinderUnit.UpdateGraph(zoomedAvgRssi, MyWaterfallLineCollection.Head.Timestamp);
                    }
                }
                // The playback view is only invalidated here when no device is active.
                if (MyPlaybackWaterfallView != null && RalnoVan.Model.DeviceManager.Instance.MyActiveDevice == null)
                {
                    MyPlaybackWaterfallView.Invalidate();
                }
                if (MyChannelGridUnit != null)
                {
                    MyChannelGridUnit.UpdateChannelData();
                }
            }
        }

        public void IncomingSweepCollection_IncomingDataEvent(object sender, RalnoVan.Model.IncomingDataEventArgs<RalnoVan.Model.SweepData> e)
        {
            if (MyPlaybackWaterfallView != null) 
            { 
                bool populated = PopulatePlaybackWaterfallLineCollection(e.Data);

            }
        }

        /// <summary>
        /// Adds sweeps to the playback view's density popups and to the playback waterfall. Both
        /// steps hold a lock on the playback collection, so the setter's bulk refill and
        /// incoming-data events never add at the same time. The view's time span is updated only
        /// when a new line was completed. The return value says whether a line was completed.
        /// </summary>
        private bool PopulatePlaybackWaterfallLineCollection(IEnumerable<SweepData> data)
        {
            bool wasCreateWaterfallLine;
            lock (MyPlaybackWaterfallLineCollection)
            {
                MyPlaybackWaterfallView.MyDensityPopupCollection.AddSweeps(data);
                wasCreateWaterfallLine = MyPlaybackWaterfallLineCollection.AddSweeps(data);

                if (wasCreateWaterfallLine)
                {
                    // The span is the incoming collection's head time minus its tail time, so the
                    // playback view covers everything received so far.
                    MyPlaybackWaterfallView.MyTimeSpan = IncomingSweepCollection.Instance.MyHeadTime - IncomingSweepCollection.Instance.MyTailTime;

                    MyPlaybackWaterfallView.UpdateView(MyPlaybackWaterfallLineCollection);
                }
            }
            return wasCreateWaterfallLine;
        }

        private void Initialize()
        {
            MyDevFinderWindowArray = new double[DevFinderRollingAvgSize];
            // MinRssiEver starts high and MaxRssiEver at 0, so the first sweep added replaces
            // both.
            MyDataCeiling = 265;
            MinRssiEver = 265;
            MaxRssiEver = 0;

            int readingsPerSweep = IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep;
            int rssiMax = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax;

            MyDensityColorMap = new TopoColorMap();
            // Both density maps are [readingsPerSweep, rssiMax]. A reading index or rssi outside
            // those bounds raises IndexOutOfRangeException, which the add, remove and normalize
            // methods handle by returning early.
            NormalizedDensityMap = new float[readingsPerSweep, rssiMax];
            AggregatedPower = new double[readingsPerSweep];
            AveragePowerInRssi = new float[readingsPerSweep];
            AverageRssi = new float[readingsPerSweep];
            AggregatedRssi = new float[readingsPerSweep];
            MaxRssi = new int[readingsPerSweep];
            CurrentRssi = new int[readingsPerSweep];
            RawDensityMap = new int[readingsPerSweep, rssiMax];

            MyWaterfallLineCollection = new WaterfallLineCollection();  
            InitializeWaterfallLines();

            MyPlaybackWaterfallLineCollection = new WaterfallLineCollection();
            MyPlaybackWaterfallLineCollection.Initialize(TimeSpan.FromSeconds(500), 500);
            // The playback waterfall compresses once it reaches its line limit; the live waterfall
            // is set not to in InitializeWaterfallLines.
            MyPlaybackWaterfallLineCollection.CompressAtMaxLines = true;

            MyClassifySweepCollection = new ClassifySweepCollection(readingsPerSweep, rssiMax);
            MyClassifySweepCollection.MyMaxSweeps = Settings.Default.SweepsInClassifySweepCollection;
            MyTransmitterCollection = new TransmitterCollection();
            MyDeviceClassification = new DeviceClassification(MyTransmitterCollection);
            MyDensityOutlineCreator = new DensityOutlineCreator();
            // The outline creator's noise floor comes from the same device-model value that
            // AdjustCeiling uses.
            MyDensityOutlineCreator.MyNoiseFloor = IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi;

            // These three subscriptions are the ones Dispose removes; the handlers can run as soon
            // as they are added, so every collection above is created first.
            DataPlayer.Instance.MyDataWindow.WispyDataAlteredEvent += DataWindow_WispyDataAlteredEvent;
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent += DataWindow_TimeSpanAlteredEvent;
            IncomingSweepCollection.Instance.IncomingDataEvent += IncomingSweepCollection_IncomingDataEvent;
        }

        /// <summary>
        /// Unsubscribes from all three events before clearing collections and disposing
        /// classification and the two views, then saves the application settings.
        /// </summary>
        public void Dispose()
        {
            Console.WriteLine("WiSpyController.Dispose");
            DataPlayer.Instance.MyDataWindow.WispyDataAlteredEvent -= DataWindow_WispyDataAlteredEvent;
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= DataWindow_TimeSpanAlteredEvent;
            IncomingSweepCollection.Instance.IncomingDataEvent -= IncomingSweepCollection_IncomingDataEvent;
            MyWaterfallLineCollection.Clear();
            MyDeviceClassification.Dispose();
            MyClassifySweepCollection.Clear();
            if (MyDensityView != null) MyDensityView.Dispose();
            if (MyWaterfallView != null) MyWaterfallView.Dispose();
            Settings.Default.Save();
        }

        /// <summary>
        /// Callback that RebuildModel passes to the data window's Enumerate. Each non-empty list
        /// goes into the live waterfall, the statistics (as head sweeps), the channel-grid
        /// sparklines and the classify collection. Null or empty lists are ignored. Normalization
        /// and the ceiling are left to RebuildModel, which runs them once after enumeration ends.
        /// </summary>
        public void EnumerateEntireModel(List<SweepData> sweeps)
        {
            if (sweeps != null)
            {
                if (sweeps.Count > 0)
                {
                    bool wasCreateWaterfallLine = MyWaterfallLineCollection.AddSweeps(sweeps);
                    AddSweepsToModel(sweeps, true);
                    if (MyChannelGridUnit != null) MyChannelGridUnit.UpdateChannelSparklines(sweeps);
                    MyClassifySweepCollection.AddSweeps(sweeps);
                }
            }
        }

        /// <summary>
        /// Rebuilds everything from the data window; it is called only from the
        /// TimeSpanAlteredEvent thread, inside the controller lock. The order matters: the
        /// waterfall is re-sized to the new span and the statistics zeroed before the window is
        /// re-enumerated. Only after that are the density, outline, classification and
        /// device-finder views refreshed. MinRssiEver is not reset here, and MaxRssiEver is
        /// recomputed by AdjustCeiling.
        /// </summary>
        private void RebuildModel()
        {
            InitializeWaterfallLines();
            ClearModelData();
            MyClassifySweepCollection.Clear();
            if (MyWaterfallView != null) MyWaterfallView.ResetView(MyWaterfallLineCollection.MyMaxLines);
            DataPlayer.Instance.MyDataWindow.Enumerate(EnumerateEntireModel);
            NormalizeDensityModel();
            AdjustCeiling();
            if (MyWaterfallView != null) MyWaterfallView.UpdateView(MyWaterfallLineCollection);
            if (MyWaterfallView != null && MyDensityView != null)
            {
                MyDensityColorMap.TranslateModel(
                    NormalizedDensityMap, Settings.Default.DensityClassicColorStyle,
                    IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi, 
                    IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax,
                    IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi, 
                    MyWaterfallView.MyDataCeiling);
                MyDensityView.UpdateView(MyDensityColorMap, CurrentRssi, MaxRssi, AveragePowerInRssi);
            }
            MyDensityOutlineCreator.CalculateOutline(MyClassifySweepCollection.MyNormalizedDensityMap);
            if (MyOutlineView != null) MyOutlineView.UpdateOutline();
            MyDeviceClassification.ClassifyTransmitters(MyDensityOutlineCreator.MyAmplitudes, MyDensityOutlineCreator.MyDensities);
            if(MyDeviceFinderUnit != null) MyDeviceFinderUnit.UpdateTimeSpan();
        }

        /// <summary>
        /// Sizes the live waterfall to the data window's current time span with at most
        /// MaxLinesInWaterfallModel lines.
        /// </summary>
        private void InitializeWaterfallLines()
        {
            MyWaterfallLineCollection.Initialize(DataPlayer.Instance.MyDataWindow.MyTimeSpan, MaxLinesInWaterfallModel);
            MyWaterfallLineCollection.CompressAtMaxLines = false;
        }

        /// <summary>
        /// Same settings that Initialize applies to the playback collection.
        /// </summary>
        private void InitializePlaybackWaterfallLines()
        {
            MyPlaybackWaterfallLineCollection.Initialize(TimeSpan.FromSeconds(500), 500);
            MyPlaybackWaterfallLineCollection.CompressAtMaxLines = true;
        }

        /// <summary>
        /// Replaces every per-reading array and the raw density map with new zeroed arrays sized
        /// from the device model. It also drops any partly aggregated next waterfall line, so
        /// sweeps from before a rebuild are not averaged into the first new line.
        /// </summary>
        private void ClearModelData()
        {
            int readingsPerSweep = IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep;
            int rssiMax = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax;

            AveragePowerInRssi = new float[readingsPerSweep];
            AggregatedPower = new double[readingsPerSweep];
            AverageRssi = new float[readingsPerSweep];
            AggregatedRssi = new float[readingsPerSweep];
            MaxRssi = new int[readingsPerSweep];
            CurrentRssi = new int[readingsPerSweep];

            MyWaterfallLineCollection.MyNextWaterfallLineAggregatedPower = new double[readingsPerSweep];
            MyWaterfallLineCollection.MyNextWaterfallLineAggregationCount = 0;

            RawDensityMap = new int[readingsPerSweep, rssiMax];
        }

        public DateTime GetTimeOfSpectralLine(int line)
        {
            return MyWaterfallLineCollection[line].Timestamp;
        }

        /// <summary>
        /// Adds each sweep's readings to the density counts, per-reading max, power and rssi sums
        /// and MinRssiEver, then recomputes the averages after every sweep. When head is true it
        /// also records CurrentRssi and feeds the device-finder rolling buffer. An out-of-range
        /// index returns at once, leaving the rest of the batch unapplied and any counts already
        /// incremented in place. The outer catch discards any other exception.
        /// </summary>
        private void AddSweepsToModel(List<SweepData> sweeps, bool head)
        {
            int windowSum = 0;
            int start = 0, stop = 0;
            double[] rssiToPowerLut = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToPowerLookupTable;
            try
            {
                foreach (SweepData swd in sweeps)
                {
                    if (head == true)
                    {
                        // ignore first/last
                        windowSum = 0;
                        // The window is 7 readings centered in the sweep: for 256 readings start =
                        // (256 - 7) / 2 = 124 and stop = 131. For 5 readings start = -1, clamped
                        // to 0, and stop = 7, clamped to 5.
                        stop = 7;
                        start = (swd.Count - stop) / 2;
                        if (start < 0) start = 0;
                        stop += start;
                        if (stop >= swd.Count)
                            stop = swd.Count;
                    }
                    for (int i = 0; i < swd.Count; ++i)
                    {
                        int rssi = swd[i];

                        try
                        {
                            // populate density map
                            ++(RawDensityMap[i, rssi]);
                            if (rssi > this.MaxRssi[i])
                            {
                                this.MaxRssi[i] = rssi;
                                if (rssi > MaxRssiEver)
                                    MaxRssiEver = rssi;
                            }
                            // The rssi is used directly as an index into the rssi-to-power table,
                            // so the table must have an entry for every rssi the device reports.
                            AggregatedPower[i] += rssiToPowerLut[rssi];
                            AggregatedRssi[i] += (float)rssi;
                        }
                        catch (IndexOutOfRangeException e)
                        {
                            return;
                        }

                        if (rssi < MinRssiEver)
                            MinRssiEver = rssi;

                        if (head == true)
                        {
                            try
                            {
                                CurrentRssi[i] = rssi;
                            }
                            catch (IndexOutOfRangeException e)
                            {
                                return;
                            }

                            if (i >= start && i < stop)
                            {
                                windowSum += rssi;
                            }
                        }

                        if (head == true)
                        {
                            // After each reading, the window sum so far is divided by the window
                            // width. The width is at least 1 here, because this loop runs only
                            // when the sweep has readings. If the result is a valid table index,
                            // its power goes into the circular buffer slot at the current index.
                            int newAvg = windowSum / (stop - start);

                            if (newAvg < rssiToPowerLut.Length)
                            {
                                this.MyDevFinderWindowArray[this.MyDevFinderWindowIndex] = rssiToPowerLut[newAvg];
                            }

                            if (++this.MyDevFinderWindowIndex >= this.MyDevFinderWindowArray.Length)
                                this.MyDevFinderWindowIndex = 0;
                        }
                    }

                    // add in average
                    int sweepCount = DataPlayer.Instance.MyDataWindow.MySweepCount;
                    // The divisor is the data window's sweep count, not the number of sweeps
                    // added, so the averages describe the whole window.
                    if (sweepCount != 0)
                    {
                        try
                        {
                            for (int i = 0; i < AveragePowerInRssi.Length; ++i)
                            {
                                double avgPower = AggregatedPower[i] / sweepCount;
                                // BinarySearch needs the table in ascending order. With entries
                                // 1.0 at index 40 and 2.0 at index 41, an average of 1.5 returns
                                // ~41, and complementing it gives 41, the first entry above the
                                // average.
                                int avgIndex = Array.BinarySearch(rssiToPowerLut, avgPower);
                                if (avgIndex < 0)
                                    AveragePowerInRssi[i] = ~avgIndex; // set to index of missing avgIndex
                                else
                                    AveragePowerInRssi[i] = avgIndex;
                                AverageRssi[i] = AggregatedRssi[i] / sweepCount;
                            }
                        }
                        catch (IndexOutOfRangeException e)
                        {
                            return;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reverses AddSweepsToModel for sweeps leaving the window: density counts are decremented
        /// but kept at zero or above, and both sums are reduced. The averages are recomputed once,
        /// after all sweeps are removed. MaxRssi, CurrentRssi and the device-finder buffer are left
        /// unchanged.
        /// </summary>
        private void RemoveSweepsFromModel(List<SweepData> sweeps)
        {
            double[] rssiToPowerLut = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToPowerLookupTable;
            foreach (SweepData swd in sweeps)
            {
                for (int i = 0; i < swd.Count; ++i)
                {
                    int rssi = swd[i];
                    try
                    {
                        if (RawDensityMap[i, rssi] > 0)
                            --(RawDensityMap[i, rssi]);
                        AggregatedPower[i] -= rssiToPowerLut[rssi];
                        AggregatedRssi[i] -= rssi;
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        return;
                    }
                }
            }

            // sub out average
            int sweepCount = DataPlayer.Instance.MyDataWindow.MySweepCount;
            if (sweepCount != 0)
            {
                try
                {
                    for (int i = 0; i < AveragePowerInRssi.Length; ++i)
                    {
                        double avgPower = AggregatedPower[i] / sweepCount;
                        int avgIndex = Array.BinarySearch(rssiToPowerLut, avgPower);
                        if (avgIndex < 0)
                            AveragePowerInRssi[i] = ~avgIndex; // set to index of missing avgIndex
                        else
                            AveragePowerInRssi[i] = avgIndex;
                        AverageRssi[i] = AggregatedRssi[i] / sweepCount;
                    }
                }
                catch (IndexOutOfRangeException e)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Recomputes only the rssi rows from MinRssiEver to MaxRssiEver. If 30 of 120 window
        /// sweeps read rssi 80 at reading 5, cell [5, 80] becomes 0.25. Cells with a zero count are
        /// set to 0 directly, and an out-of-range row ends the pass early.
        /// </summary>
        private void NormalizeDensityModel()
        {
            try
            {
                int n = DataPlayer.Instance.MyDataWindow.MySweepCount;
                for (int rssi = MinRssiEver; rssi <= MaxRssiEver; ++rssi)
                {
                    for (int ns = 0; ns < RawDensityMap.GetLength(0); ++ns)
                    {
                        if (RawDensityMap[ns, rssi] > 0)
                            NormalizedDensityMap[ns, rssi] = (float)RawDensityMap[ns, rssi] / (float)n;
                        else
                            NormalizedDensityMap[ns, rssi] = 0.0f;
                    }
                }
            }
            catch (IndexOutOfRangeException e)
            {
                return;
            }
        }

        /// <summary>
        /// Recomputes the data ceiling from the largest MaxRssi entry, with a minimum of the
        /// expected noise floor plus 30, which also keeps the divisor below at 30 or more. The
        /// ceiling is raised when the maximum goes above it, and lowered when the headroom exceeds
        /// 35% of the span above the noise floor. Either way the new value is the maximum plus 20%
        /// of that span, capped at MyRssiMax - 1.
        /// </summary>
        private void AdjustCeiling()
        {
            int maxRssiInModel = 0;

            for (int i = 0; i < MaxRssi.Length; ++i)
            {
                if (MaxRssi[i] > maxRssiInModel)
                    maxRssiInModel = MaxRssi[i];
            }

            MaxRssiEver = maxRssiInModel;

            maxRssiInModel = Math.Max(maxRssiInModel, IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi + 30);

            // With noise floor 40 and max 100 against the initial 265: (265 - 100) / 60 = 2.75 >
            // 0.35, so the ceiling becomes 100 + 12 = 112. A later max of 105 gives (112 - 105) /
            // 65 ≈ 0.11, so 112 is kept. A max of 115 gives 115 + 15 = 130.
            if (maxRssiInModel > MyDataCeiling || (MyDataCeiling - maxRssiInModel) / (float)(maxRssiInModel - IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi) > 0.35f)
            {
                maxRssiInModel += (int)((maxRssiInModel - IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi) * 0.2f);
                if (maxRssiInModel >= IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax)
                {
                    // cannot be bigger than hardware says it can be
                    maxRssiInModel = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax - 1;
                }
            }
            else
            {
                maxRssiInModel = MyDataCeiling;
            }

            if (maxRssiInModel != MyDataCeiling)
            {
                MyDataCeiling = maxRssiInModel;
                if (MyDensityView != null) MyDensityView.MyDataCeiling = MyDataCeiling;
                MyDensityOutlineCreator.MyDataCeiling = MyDataCeiling;
                if (MyOutlineView != null) MyOutlineView.MyDataCeiling = MyDataCeiling;
            }
        }

        #region Dev Finder
        /// <summary>
        /// Averages linear power over the line's readings from DevFinderStartFreq up to
        /// DevFinderStopFreq. Any index or rssi outside the arrays is skipped, but it still counts
        /// in the divisor of stop minus start. The mean power is turned back into a table index by
        /// binary search. Callers check that stop is greater than start before calling.
        /// </summary>
        private int GetZoomedAggregateRssi(WaterfallLine line)
        {
            double avg = 0.0;

            double[] rssiToPowerLut = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToPowerLookupTable;

            for (int i = DevFinderStartFreq; i < DevFinderStopFreq; ++i)
            {
                try
                {
                    avg += rssiToPowerLut[line.Rssi[i]];
                }
                catch (Exception)
                {
                }
            }

            int rssiAvg = Array.BinarySearch(
                rssiToPowerLut,
                avg / ((DevFinderStopFreq - DevFinderStartFreq)));

            // A positive search result is already the matching index; otherwise its complement is
            // taken, which gives the insertion point, the first entry above the mean.
            avg = rssiAvg > 0 ? rssiAvg : ~rssiAvg;

            return (int)avg;
        }
        #endregion Dev Finder 
        #endregion
    }
}
