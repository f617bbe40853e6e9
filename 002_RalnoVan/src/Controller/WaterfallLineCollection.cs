using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System;
using System.IO.Ports;
using Ionic.Zip;
using System.Xml.Serialization;
using System.Data.SQLite;
using System.Data.SqlClient;
using Growl.Connector;
using RalnoVan.Model;

namespace RalnoVan.Controller
{
    #region WaterfallLineCollection

    public sealed class WaterfallLineCollection : List<WaterfallLine>
    {
        private int _myMaxLines;
        // Indexes waterfall plot lines in a list. Each bucket corresponds to a single waterfall plot line.
        // The first bucket is the oldest line; the last bucket is the newest.
        // AddSweeps locks this object once for all of the sweeps it is given.

        public int MyMaxLines
        {
            get
            {
                // Always return an even number.
                return _myMaxLines;
            }
            set
            {
                // Chop any odd number to an even number, kept within 16 bits.
                _myMaxLines = value & 65534;
            }
        }
        private double[] fd;

        /// <summary>
        /// Unit is in Watts, in linear scale.
        /// </summary>
        public double[] MyNextWaterfallLineAggregatedPower
        {
            get
            {
                return fd;
            }

            set
            {
                fd = value;
            }
        }
        private int fe;

        /// <summary>   
        /// Some waterfall lines will collect power from multiple sweeps before reaching
        /// their MyTimePerWaterfallLine; for example Nyquist-violating 1-second sweep time with 1/2 second 
        /// waterfall lines.
        /// </summary>
        public int MyNextWaterfallLineAggregationCount
        {
            get
            {
                return fe;
            }

            set
            {
                fe = value;
            }
        }
        private DateTime ff;

        /// <summary>
        /// The Timestamp for MyNextWaterfallLineAggregatedPower (the waterfall plot line currently
        /// under construction) is set to the time of the first sweep to contribute to this line,
        /// here on MyNextWaterfallLineStartTime.  As each WaterfallLine is completed this member
        /// is incremented by MyTimePerWaterfallLine to prepare for the next waterfall plot line's 
        /// datetime.
        /// </summary>
        public DateTime MyNextWaterfallLineStartTime
        {
            get
            {
                return ff;
            }

            private set
            {
                ff = value;
            }
        }

        /// <summary>
        /// Note the accuracy of DateTime: it rolls over at hundreds-of-nanoseconds intervals.
        /// </summary>
        private static readonly TimeSpan MinWaterfallLineTimeSpan = TimeSpan.FromSeconds(.5);
        private TimeSpan fg;
        /// <summary>
        /// The time length of a single waterfall plot line, which is always equal to 0.5 seconds
        /// or larger.
        /// </summary>
        public TimeSpan MyTimePerWaterfallLine
        {
            get
            {
                return fg;
            }

            private set
            {
                fg = value;
            }
        }
        private bool fh;

        /// <summary>
        /// When MyMaxLines is reached, the waterfall lines will be compressed, rather than having
        /// the earliest one discarded.
        /// </summary>
        public bool CompressAtMaxLines
        {
            get
            {
                return fh;
            }

            set
            {
                fh = value;
            }
        }
        /// <summary>
        /// The time of the waterfall plot's most recently-collected (visibly highest) waterfall line.
        /// </summary>
        public DateTime MyHeadTime
        {
            get
            {
                // MinValue is the result when the collection is empty.
                return (Count > 0) ? Head.Timestamp : DateTime.MinValue;
            }
        }
        /// <summary>
        /// The time of the waterfall plot's most aged (visibly lowest) waterfall line.
        /// </summary>
        public DateTime MyTailTime
        {
            get
            {
                // MinValue is the result when the collection is empty.
                return (Count > 0) ? Tail.Timestamp : DateTime.MinValue;
            }
        }
        public WaterfallLineCollection()
            : base()
        {
            // The accumulator takes its length from the current device model, so that model must
            // exist before this collection is constructed.
            MyNextWaterfallLineAggregatedPower = new double[IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep];
            MyNextWaterfallLineAggregationCount = 0;
            MyNextWaterfallLineStartTime = DateTime.MinValue;
        }

        /// <param name="totalTimeSpan">Total amount of time the visible plot should cover if there were maxLines WaterfallLines.</param>
        /// <param name="maxLines">Maximum amount of waterfall lines (must be EVEN).</param>
        public void Initialize(TimeSpan totalTimeSpan, int maxLines)
        {
            long totalTimeSpanLong = totalTimeSpan.Ticks;

            // Integer tick division splits the span across the lines. For example, 60 s over 100
            // lines gives 0.6 s per line.
            TimeSpan _myTimePerWaterfallLine = TimeSpan.FromTicks(totalTimeSpanLong / maxLines);

            if (_myTimePerWaterfallLine < MinWaterfallLineTimeSpan)
            {
                MyTimePerWaterfallLine = MinWaterfallLineTimeSpan;
                // When the lines would be shorter than 0.5 s, the period is raised to 0.5 s and
                // fewer lines are used. For example, 30 s over 100 lines gives 0.3 s, so the
                // period becomes 0.5 s with 60 lines. The setter then rounds the count down to an
                // even number.
                MyMaxLines = (int)Math.Ceiling((double)totalTimeSpanLong / MyTimePerWaterfallLine.Ticks);
            }
            else
            {
                MyTimePerWaterfallLine = _myTimePerWaterfallLine;
                MyMaxLines = maxLines;
            }
            // Existing lines were built on the old period, so they are discarded and the next
            // sweep re-anchors the timing.
            this.Clear();
            MyNextWaterfallLineStartTime = DateTime.MinValue;
        }

        /// <summary>
        /// Iterates through the list of RalnoVan.Model.SweepData element collections appropriately,
        /// adding them to or condensing them through existing WaterfallLine objects, and eventually
        /// adding those to the WaterfallLine head via AddLineToHead.
        /// </summary>
        /// <param name="sweeps">One or more SweepData objects which will be used to create WaterfallLines</param>
        /// <returns>Whether any WaterfallLines have been added to the WaterfallLine head</returns>
        public bool AddSweeps(IEnumerable<Model.SweepData> sweeps)
        {
            // The lock is held across every sweep in the batch, so readers never see a half-built
            // line. AddLineToHead relies on this lock being held.
            Monitor.Enter(this); // Enter a lock for all to-be-collected SweepData, all to exist on the same WaterfallLine
            try
            {
                bool addedToList = false;
                double[] lookupTable = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToPowerLookupTable;
                try
                {
                    foreach (Model.SweepData s in sweeps)
                    {
                        // DateTime.MinValue marks that no line is in progress. The first sweep
                        // after construction or Initialize anchors the line grid at its timestamp.
                        if (MyNextWaterfallLineStartTime == DateTime.MinValue)
                            MyNextWaterfallLineStartTime = s.MyTimestamp;
                        MyNextWaterfallLineAggregationCount++;
                        for (int i = 0; i < s.Count; i++)
                        {
                            try
                            {
                                int index = s[i];
                                MyNextWaterfallLineAggregatedPower[i] += lookupTable[index];
                            }
                            catch (IndexOutOfRangeException)
                            {
                                // Returning from here still runs the finally block below, so the
                                // lock is released. The power this sweep already added and its
                                // count are taken back, so the next line is not skewed.
                                for (int j = 0; j < i; j++)
                                    MyNextWaterfallLineAggregatedPower[j] -= lookupTable[s[j]];
                                MyNextWaterfallLineAggregationCount--;
                                return false;
                            }
                        }

                        int[] rssiRepresentation = new int[s.Count];
                        int index2;
                        double totalDBm = 0;
                        // If this SweepData is actually from a later time than a WaterfallLine (being collected on the spot) may accomodate, then
                        // a new WaterfallLine is necessary.  The while loop that has been used here for compatibility with Nyquist-violating
                        // disinformation streams.
                        while (s.MyTimestamp > MyNextWaterfallLineStartTime + MyTimePerWaterfallLine)
                        {
                            // The averaging accumualators, used in calculating the average dBm of all power readings in the waterfall line power
                            // regardless of MyNextWaterfallLineAggregationCount
                            try
                            {
                                for (int i = 0; i < s.Count; i++)
                                {
                                    // This is the mean linear power for bin i over the sweeps
                                    // aggregated so far. Averaging happens in watts, not in RSSI
                                    // index units.
                                    double wattsToAdd = MyNextWaterfallLineAggregatedPower[i] / MyNextWaterfallLineAggregationCount;
                                    index2 = Array.BinarySearch(lookupTable, wattsToAdd);
                                    // Array.BinarySearch returns the bitwise complement of the
                                    // next larger element's index when there is no exact match.
                                    // The lookup table must be sorted ascending for this to give
                                    // an RSSI index.
                                    rssiRepresentation[i] = (index2 < 0 ? ~index2 : index2);
                                    totalDBm += wattsToAdd;
                                }
                            } 
                            catch (IndexOutOfRangeException)
                            {
                                // What to do here?  The cost is really just the waterfall line not recording this reading;
                                // and anyway this may only happen in cases where the plot is still being established.  So,
                                // nothing to be done.  
                                return false;
                            }
                            // Average the sum of the watts and get the RSSI of the average:
                            int avgIndex = Array.BinarySearch(lookupTable, totalDBm / s.Count);
                            int avgDBm = (avgIndex < 0 ? ~avgIndex : avgIndex);
                            totalDBm = avgDBm;
                            // Start a fresh accumulator sized to the current sweep, so the next
                            // line does not inherit power from the finished one.
                            MyNextWaterfallLineAggregatedPower = new double[s.Count];
                            MyNextWaterfallLineAggregationCount = 0;
                            // Each whole period the sweep's timestamp has passed emits one line.
                            // For example, a sweep arriving 3 periods after the line start emits 3
                            // lines with the same RSSI values.
                            for (; s.MyTimestamp > MyNextWaterfallLineStartTime + MyTimePerWaterfallLine; )
                            {
                                addedToList = true;
                                // Though the Timestamp is the start time of the WaterfallLine period, the
                                // RealTimeReading is the averaged reading of the waterfall line.
                                WaterfallLine newWF = new WaterfallLine(MyNextWaterfallLineStartTime, rssiRepresentation, (int)totalDBm);
                                AddLineToHead(newWF);
                                // The start time advances by a fixed period rather than jumping to
                                // the sweep time, so line timestamps stay on an even grid.
                                MyNextWaterfallLineStartTime += MyTimePerWaterfallLine;
                            }
                        }
                    }
                }
                catch (InvalidOperationException) { return false; }
                // Catches errors that may (rarely) arise when resetting an existing device or other procedure which ends
                // up resetting the lookup table while sweeps are being collected.
                return addedToList;

            }
            finally { Monitor.Exit(this); }
            // Release our hold on all to-be-collected SweepData, allowing the Waterfall Plot to read it if it needs it
        }

        /// <summary>
        /// Add a WaterfallLine to Head (that is, as the most recent waterfall line).  If this causes 
        /// the maximum count evaluated by MyMaxLines to be reached, then either compress the waterfall
        /// lines or remove the tail (least recent) of the waterfall lines; intended to be running in a lock.
        /// </summary>
        public void AddLineToHead(WaterfallLine line)
        {
            try
            {

                Add(line);
                // This is an equality test, so it fires once each time Count climbs to MyMaxLines.
                // Compression halves Count, and tail removal drops it by one, so Count stays below
                // the limit afterwards.
                if (Count == MyMaxLines)
                {
                    // We wait until the plot is totally full before the waterfall lines
                    // are compressed to half their resolution.
                    if (CompressAtMaxLines)
                        CompressWaterfallLines();
                    else
                        RemoveAt(0);
                }
            }
            // Errors are ignored.
            catch { }
        }

        /// <summary>
        /// Provides access to the most recently added element.
        /// </summary>
        public WaterfallLine Head
        {
            get
            {
                // Null is returned for an empty list instead of throwing.
                return (Count > 0) ? this[Count-1] : null;
            }
        }

        /// <summary>
        /// Provides access to the element that has been in the list the longest.
        /// </summary>
        public WaterfallLine Tail
        {
            get
            {
                // Null is returned for an empty list instead of throwing.
                return (Count > 0) ? this[0] : null;
            }
        }


        /// <summary>
        /// Compresses Waterfall lines by merging each pair of adjacent lines into one.
        /// This prevents the internal point resolution from becoming backed up
        /// with readings when the meter is not in very active use (a potential concern when leaving
        /// it running for long periods of time). 
        /// </summary>
        private void CompressWaterfallLines()
        {

            double[] lookupTable = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToPowerLookupTable;
            for (int line = 0; line < Count; line++)
            {
                for (int point = 0; point < this[line].Rssi.Length; point++)
                {
                    try
                    {
                        // Adjacent lines are merged by averaging their linear power, not their
                        // indexes. For example, points mapping to 1 µW and 3 µW merge to the index
                        // nearest 2 µW.
                        double pointAggregate = lookupTable[this[line].Rssi[point]] + lookupTable[this[line + 1].Rssi[point]];
                        int rssiValue = Array.BinarySearch(lookupTable, pointAggregate / 2d);
                        // If not exact match, use the bitwise complement of the result:
                        this[line].Rssi[point] = (rssiValue < 0 ? ~rssiValue : rssiValue);
                    }
                    catch (IndexOutOfRangeException)
                    {
                        return;
                    }// Sometimes the point has a value beyond the lookup table, causing an exception.

                }
                // Removing line + 1 shifts the following lines down by one, so on the next pass
                // line + 1 again names the partner of the next pair.
                RemoveAt(line + 1);
            }
            // Halving the line count while doubling the period keeps the total time span the plot
            // covers unchanged.
            MyTimePerWaterfallLine += MyTimePerWaterfallLine; // ie, x 2
        }
    }
    #endregion
}
