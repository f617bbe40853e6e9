/*
 * Matches incoming amplitude and density sweeps against every transmitter profile embedded in the
 * assembly, and keeps a shared list of the transmitters it finds. ClassifyTransmitters only hands
 * over the arrays and signals an event. A background thread wakes on that event and runs the
 * matching pass at most about once a second. The pass fills a temporary collection, drops the
 * later of heavily overlapping finds, and merges the rest into the shared collection under a lock.
 * Dispose stops the thread through a second event.
 */
using System;
using System.Threading;
using RalnoVan.Model;
using RalnoVan.Properties;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace RalnoVan.Classification
{
    public sealed class DeviceClassification
    {
        #region ====[ Fields ]===============================================================

        private bool _shutdownPending;
        private readonly object _shutdownLock = new object();

        private List<Classifier> _myClassifierList;
        private TransmitterCollection _myTransmitterCollection;
        private TransmitterCollection _myTempTransmitterCollection;
        private float _maxOverlapPercentage = 0.5f;
        private int _myNoiseFloor;
        private float[] _myAmplitudes;
        private float[] _myDensities;
        private Thread _myOutlineThread;
        private ManualResetEvent _myTerminateEvent; 
        private ManualResetEvent _myDataAvailableEvent;
        private readonly WaitHandle[] _waitHandles;

        #endregion -------------------------------------------------------------------------


        #region ====[ Construction ]========================================================

        /// <summary>
        /// Reads every embedded resource whose name ends in .classify as one profile, then starts
        /// the worker thread. The IncomingSweepCollection singleton and its device model must
        /// already exist when this runs.
        /// </summary>
        public DeviceClassification(TransmitterCollection transmitters)
        {
            MyTransmitterCollection = transmitters;
            MyClassifierList = new List<Classifier>();
            MyTempTransmitterCollection = new TransmitterCollection();

            // read classifiers from embedded resources
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            foreach (string resource in myAssembly.GetManifestResourceNames())
            {
                if (Path.GetExtension(resource) != ".classify")
                    continue;

                Stream resourceStream = myAssembly.GetManifestResourceStream(resource);
                StreamReader streamReader = new StreamReader(resourceStream);

                Classifier newClassifier = new Classifier(streamReader);
                // The profile is read whole, so the reader and its stream are closed here.
                streamReader.Dispose();

                MyClassifierList.Add(newClassifier);
            }

            MyNoiseFloor = IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi;

            MyTerminateEvent = new ManualResetEvent(false);
            MyDataAvailableEvent = new ManualResetEvent(false);
            // The order matters: WaitAny returns the lowest signalled index, so index 0, the
            // terminate event, wins when both events are set.
            _waitHandles = new WaitHandle[] { MyTerminateEvent, MyDataAvailableEvent };

            // create a thread to classify the amplitudes
            MyOutlineThread = new Thread(ClassifierThreadFunc)
            {
                IsBackground = true,
                Priority = ThreadPriority.BelowNormal
            };
            // As a background thread at below-normal priority, it doesn't keep the process alive
            // and yields to other threads.
            MyOutlineThread.Start();
        }

        #endregion ------------------------------------------------------------------------

        #region ====[ Properties ]==========================================================

        /// <summary>
        /// Reads and writes go through _shutdownLock, so the flag is seen consistently across
        /// threads.
        /// </summary>
        private bool ShutdownPending
        {
            get
            {
                lock (_shutdownLock)
                {
                    return _shutdownPending;
                }
            }

            set
            {
                lock (_shutdownLock)
                {
                    _shutdownPending = value;
                }
            }
        }

        private List<Classifier> MyClassifierList
        {
            get { return _myClassifierList; }
            set { _myClassifierList = value; }
        }

        public TransmitterCollection MyTransmitterCollection
        {
            get { return _myTransmitterCollection; }
            internal set { _myTransmitterCollection = value; }
        }

        private TransmitterCollection MyTempTransmitterCollection
        {
            get { return _myTempTransmitterCollection; }
            set { _myTempTransmitterCollection = value; }
        }

        public int MyNoiseFloor
        {
            get { return _myNoiseFloor; }
            set { _myNoiseFloor = value; }
        }

        private float[] MyAmplitudes
        {
            get { return _myAmplitudes; }
            set { _myAmplitudes = value; }
        }

        private float[] MyDensities
        {
            get { return _myDensities; }
            set { _myDensities = value; }
        }

        private Thread MyOutlineThread
        {
            get { return _myOutlineThread; }
            set { _myOutlineThread = value; }
        }

        private ManualResetEvent MyTerminateEvent
        {
            get { return _myTerminateEvent; }
            set { _myTerminateEvent = value; }
        }

        private ManualResetEvent MyDataAvailableEvent
        {
            get { return _myDataAvailableEvent; }
            set { _myDataAvailableEvent = value; }
        }

        #endregion -------------------------------------------------------------------------

        #region ====[ Methods ]=============================================================

        /// <summary>
        /// Signals the terminate event first so the worker leaves its wait, then gives it one
        /// second to return before aborting it. A second call finds the thread cleared and only
        /// sets the event and flag again.
        /// </summary>
        public void Dispose()
        {
            bool setResult = MyTerminateEvent.Set();

            ShutdownPending = true;

            if (MyOutlineThread != null)
            {
                bool joinResult = MyOutlineThread.Join(1000);
                if (joinResult == false)
                {
                    MyOutlineThread.Abort();
                }

                MyOutlineThread = null;
            }
        }

        /// <summary>
        /// Stores references to the caller's arrays without copying, so the worker reads whatever
        /// they hold when its pass runs. densities must be at least as long as amplitudes, because
        /// the pass indexes both with a point checked only against amplitudes.
        /// </summary>
        public void ClassifyTransmitters(float[] amplitudes, float[] densities)
        {
            // start decoding amplitudes
            MyAmplitudes = amplitudes;
            MyDensities = densities;
            bool setResult = MyDataAvailableEvent.Set();
        }

        private void ClassifierThreadFunc()
        {
            // ReSharper disable once InconsistentNaming
            const int IDENTIFY_TRANSMITTER_PERIOD_MS = 1000;
            while (true)
            {
                // Blocks until either event is set. The data event is manual-reset, so it stays
                // set until the Reset below.
                int waitResult = WaitHandle.WaitAny(_waitHandles);
                switch (waitResult)
                {
                    case 0: // MyTerminateEvent
                        {
                            return;//thread must die
                        }
                    default: // MyDataAvailableEvent
                        {
                            // With the DensityDisplayTransmitters setting off, a wake-up only
                            // resets and sleeps.
                            if (Settings.Default.DensityDisplayTransmitters == true)
                                IdentifyTransmittersFromDensityLine();
                            break;
                        }
                }

                // Reset comes after the pass and before the sleep. A call arriving during the
                // sleep leaves the event set and starts the next pass as soon as the sleep ends,
                // which keeps passes to about one per second.
                bool resetResult = MyDataAvailableEvent.Reset();
                Thread.Sleep(IDENTIFY_TRANSMITTER_PERIOD_MS);
            }
        }

        /// <summary>
        /// For each profile and each of its center frequencies, tests whether the sweep around that
        /// frequency follows the profile's shape. Each placement that passes every test below adds
        /// a scored Transmitter to the temporary collection.
        /// </summary>
        private void IdentifyTransmittersFromDensityLine()
        {
            // Amplitudes below the expected noise floor plus the OutlineNoiseFloorGap setting
            // count as noise in the tests below.
            int threshold = IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi +
                            Settings.Default.OutlineNoiseFloorGap;

            float[] rssiToAmpLookupTable = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToAmpLookupTable;
            // The temporary collection is rebuilt from scratch on each pass; only
            // UpdateTransmitterCollection carries results into the shared one.
            MyTempTransmitterCollection.Clear();
            IncomingSweepCollection incomingSweepCollection = IncomingSweepCollection.Instance;
            foreach (Classifier classifier in MyClassifierList)
            {
                // MyMaxDistance serves as the largest average distance a match may have, and as
                // the scale of the score.
                int detectionThresholdDb = classifier.MyMaxDistance;

                for (int markerIndex = 0; markerIndex < classifier.MyCenterFreqArray.Length; ++markerIndex)
                {
                    // Only placements whose whole span lies inside the device's frequency range
                    // are tested.
                    if (!(classifier.LeftEdgeMhz(markerIndex) >= incomingSweepCollection.MyDeviceModel.MyMinFrequencyMhz) ||
                        !(classifier.RightEdgeMhz(markerIndex) <= IncomingSweepCollection.Instance.MyDeviceModel.MyMaxFrequencyMhz))
                    {
                        continue;
                    }

                    float testFreqMhz = classifier.MyCenterFreqArray[markerIndex];
                    int freqPt = incomingSweepCollection.MhzToFreqPt(testFreqMhz);

                    float maxAmp = 0.0f;

                    // Scans 14 sweep points, from freqPt - 7 up to freqPt + 6, clipped to the
                    // array. maxAmp starts at 0, so an all-negative window gives 0.
                    for (int i = freqPt - 7; i < freqPt + 7; ++i)
                    {
                        if (i < 0) continue;
                        if (i >= MyAmplitudes.Length) continue;
                        maxAmp = Math.Max(maxAmp, MyAmplitudes[i]);
                    }

                    float peak = classifier.MyDensityLine[classifier.MyCenterIndex];

                    // offset is how far the profile must shift down to put its center peak on the
                    // measured maximum. Adding it to a measured value lines that value up with the
                    // profile.
                    float offset = peak - maxAmp;

                    // The signal must rise above the threshold by at least half the profile's
                    // peak. Example: with peak 40 and threshold 20, maxAmp 50 gives 30 and goes
                    // on, while maxAmp 35 gives 15 and is skipped.
                    if ((maxAmp - threshold) < (peak / 2.0f)) continue;

                    float leftEdgeMhz = classifier.LeftEdgeMhz(markerIndex);
                    // These hold, per profile column, the measured amplitude that matched best,
                    // its distance from the shifted profile, and the density at that sweep point.
                    // Columns with no in-range sweep point stay 0.
                    float[] values = new float[classifier.MyDensityLine.Length];
                    float[] mins = new float[classifier.MyDensityLine.Length];
                    float[] densities = new float[classifier.MyDensityLine.Length];

                    for (int j = 0; j < classifier.MyDensityLine.Length; ++j)
                    {
                        float test = classifier.MyDensityLine[j];
                        float testMhz = leftEdgeMhz + j * classifier.MyFreqRes;
                        int testFreq = incomingSweepCollection.MhzToFreqPt(testMhz);
                        float minDist = float.MaxValue;

                        // Searches the four points testFreq - 2 to testFreq + 1 for the one whose
                        // shifted amplitude is closest to the profile value. A tie keeps the
                        // earlier point, because minDist doesn't change.
                        for (int k = testFreq - 2; k < testFreq + 2; ++k)
                        {
                            if (k < 0) continue;
                            if (k >= MyAmplitudes.Length) continue;

                            float amp = MyAmplitudes[k];

                            float oldMinDist = minDist;
                            minDist = Math.Min(minDist, Math.Abs(amp - test + offset));
                            if (minDist != oldMinDist)
                            {
                                values[j] = amp;
                                mins[j] = minDist;
                                densities[j] = MyDensities[k];
                            }
                        }
                    }

                    // Any best-matching amplitude above the window maximum found earlier rejects
                    // the placement.
                    bool exceedsPeak = false;
                    for (int j = 0; j < values.Length; ++j)
                    {
                        if (values[j] > maxAmp) exceedsPeak = true;
                    }

                    if (exceedsPeak) continue;

                    float[] sortedDensities = (float[])densities.Clone();

                    Array.Sort(sortedDensities);

                    // maxDensity holds the median density: the middle of the sorted copy, or the
                    // upper middle for an even count. Sorting a clone keeps densities aligned with
                    // the columns.
                    float maxDensity = sortedDensities[sortedDensities.Length / 2];

                    if (maxDensity < classifier.MyMinDensity) continue;
                    float totalDistance = 0;
                    int distN = 0;

                    // Averages distance over columns where the shifted profile clears the
                    // threshold, the density lies between half and 1.5 times the median, and it is
                    // not under MyMinDensity.
                    for (int j = 0; j < mins.Length; ++j)
                    {
                        if (classifier.MyDensityLine[j] - offset < threshold) continue;
                        if (densities[j] < maxDensity / 2) continue;
                        if (densities[j] < classifier.MyMinDensity) continue;
                        if (densities[j] > maxDensity * 1.5) continue;

                        totalDistance += mins[j];
                        distN++;
                    }

                    // At least half the columns, rounded down, must qualify. Example: 81 columns
                    // need 40.
                    if (distN < classifier.MyDensityLine.Length / 2) continue;
                    float avgDistance = totalDistance / distN;

                    // The test is written negated so that a NaN average, 0/0 when no column
                    // qualified, is rejected as well.
                    if (!(avgDistance < detectionThresholdDb)) continue;

                    // The score falls from 1 at distance 0 toward 0.5 at the limit. Example: limit
                    // 10 and average 4 give 0.8, shown as " - 80%".
                    float score = 1f - 0.5f * avgDistance / detectionThresholdDb;
                    // The amplitude comes from the device lookup table at maxAmp truncated to an
                    // int, so maxAmp must be a valid index into that table.
                    var newTransmitter = new Transmitter(classifier, score, markerIndex, rssiToAmpLookupTable[(int)maxAmp]);
                    newTransmitter.MyName = newTransmitter.MyClassifier.MyName + string.Format(" - {0:0}%", score * 100);
                    bool unique = MyTempTransmitterCollection.AddUnique(newTransmitter);
                }
            }

            // Overlap removal runs before the merge, so only surviving finds reach the shared
            // collection.
            this.RemoveOverlappingTransmitters();

            UpdateTransmitterCollection();
        }

        /// <summary>
        /// Of each overlapping pair, removes the later entry when the overlap covers more than
        /// MaxOverlapPercentage of that later transmitter's width.
        /// </summary>
        private void RemoveOverlappingTransmitters()
        {
            if (MyTempTransmitterCollection.Count < 2)
            {
                return;
            }

            // The pair loop keeps index i and may remove only entries j > i, so the order set by
            // Sort decides which of two overlapping finds survives.
            MyTempTransmitterCollection.Sort();

            for (int i = 0; i < MyTempTransmitterCollection.Count - 1; ++i)
            {
                Transmitter higherTransmitter = MyTempTransmitterCollection[i];

                for (int j = i + 1; j < MyTempTransmitterCollection.Count; ++j)
                {
                    Transmitter lowerTransmitter = MyTempTransmitterCollection[j];

                    //determine overlap amount
                    float intersectMhz = 0.0f;
                    // There are three cases: lower straddles higher's left edge, straddles its
                    // right edge, or lies inside it. Other layouts leave intersectMhz at 0.
                    if (lowerTransmitter.MyRightEdgeFreqMHz > higherTransmitter.MyLeftEdgeFreqMHz &&
                        lowerTransmitter.MyLeftEdgeFreqMHz <= higherTransmitter.MyLeftEdgeFreqMHz)//left portion of lower
                    {
                        intersectMhz = lowerTransmitter.MyRightEdgeFreqMHz - higherTransmitter.MyLeftEdgeFreqMHz;
                    }
                    else if (lowerTransmitter.MyRightEdgeFreqMHz >= higherTransmitter.MyRightEdgeFreqMHz &&
                                lowerTransmitter.MyLeftEdgeFreqMHz < higherTransmitter.MyRightEdgeFreqMHz)//right portion of lower
                    {
                        intersectMhz = higherTransmitter.MyRightEdgeFreqMHz - lowerTransmitter.MyLeftEdgeFreqMHz;
                    }
                    else if (lowerTransmitter.MyLeftEdgeFreqMHz > higherTransmitter.MyLeftEdgeFreqMHz &&
                                lowerTransmitter.MyRightEdgeFreqMHz < higherTransmitter.MyRightEdgeFreqMHz)//contained by the higher
                    {
                        intersectMhz = lowerTransmitter.MyRightEdgeFreqMHz - lowerTransmitter.MyLeftEdgeFreqMHz;
                    }

                    //if overlapping then remove
                    if (intersectMhz > 0.0f) //overlap
                    {
                        // Example: higher 2410-2430 and lower 2415-2435 take the second case, 15
                        // MHz of a 20 MHz width, and 0.75 > 0.5, so lower goes. Lower 2420-2440
                        // gives exactly 0.5 and stays.
                        if ((intersectMhz / (lowerTransmitter.MyRightEdgeFreqMHz - lowerTransmitter.MyLeftEdgeFreqMHz)) > MaxOverlapPercentage)
                        {
                            bool result = MyTempTransmitterCollection.Remove(lowerTransmitter);
                            // Decrementing j re-checks the entry that moved into the removed slot.
                            --j;//to cover the shift in list position
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A fraction of the lower transmitter's width, where 0.5 means half, not a value out of
        /// 100.
        /// </summary>
        protected float MaxOverlapPercentage
        {
            get { return _maxOverlapPercentage; }
            set { _maxOverlapPercentage = value; }
        }
        /// <summary>
        /// Locking on the shared collection object means other code that locks the same instance
        /// sees the add and age-out steps as one change.
        /// </summary>
        private void UpdateTransmitterCollection()
        {
            lock (MyTransmitterCollection)
            {
                foreach (Transmitter t in MyTempTransmitterCollection)
                {
                    // Once the shared collection holds MaxClassifiersToDisplay entries, no more
                    // are added this pass.
                    if (MyTransmitterCollection.Count >= Settings.Default.MaxClassifiersToDisplay)
                    {
                        continue;
                    }
                    bool unique = MyTransmitterCollection.AddUnique(t);
                    // Only a transmitter that AddUnique reports as new triggers a Growler notice,
                    // which gives its center frequency to two decimals.
                    if (unique)//Growl new transmitter we havn't seen before
                    {
                        Growler.Instance.SendNotification(t.MyName + @" near frequency " + t.MyFrequency.ToString(@"0.00") + @" MHz", Growler.NotificationTypes.Transmitter);
                    }
                }

                //remove outline that is old
                DateTime threshold = DateTime.Now - TimeSpan.FromSeconds(1);
                // Entries whose MyLastUpdateTime is more than one second old are dropped. The --i
                // makes sure the entry shifted into slot i is checked too.
                for (int i = 0; i < MyTransmitterCollection.Count; ++i)
                {
                    if (MyTransmitterCollection[i].MyLastUpdateTime < threshold)
                    {
                        MyTransmitterCollection.RemoveAt(i);
                        --i;
                    }
                }
            }
        }
        #endregion -------------------------------------------------------------------------
    }
}
