/*
 * Accumulates sweeps into a frequency-by-amplitude hit-count map, tracks the time range they cover
 * and renders the counts into a translucent bitmap. AddSweep only counts hits, so CreateBitmap
 * must be called afterwards to build the image and MyAverageRssi. Merge adds another popup's
 * counts, widens the time range and redraws. The map size comes from the device model when the
 * incoming sweep collection is initialized; otherwise both dimensions stay zero and the map is
 * empty.
 */
using System;

using System.Drawing;

using RalnoVan.Model;
using RalnoVan.View;

namespace RalnoVan.Controller
{
    /// <summary>
    /// Represents a group of SweepDatas all 
    /// put together.
    /// </summary>
    public sealed class DensityPopup
    {
        /// <summary>
        /// Holds the number of SweepDatas seen.
        /// </summary>
        private int _sweepCount;

        private readonly int _frequencyPoints;
        private readonly int _amplitudePoints;

        /// <summary>
        /// These defaults apply only when the incoming collection isn't initialized; the
        /// constructor otherwise replaces them.
        /// </summary>
        private readonly int MyNoiseFloor = 44;
        private readonly int MyDataCeiling = 180;

        public float MyAverageRssi { get; set; }
        public DateTime MyHeadTime;
        /// <summary>
        /// MinValue marks a popup that has no sweep yet; AddSweep and Merge test for it.
        /// </summary>
        public DateTime MyTailTime = DateTime.MinValue;

        private Bitmap _myBitmap = new Bitmap(1, 1);

        /// <summary>
        /// Holds the total data on the popup.
        /// </summary>
        internal int[,] RawDensityMap { get; set; }

        public DensityPopup()
        {
            if (IncomingSweepCollection.Instance.IsInitialized == true)
            {
                MyNoiseFloor = IncomingSweepCollection.Instance.MyDeviceModel.MyExpectedNoiseFloorRssi;
                MyDataCeiling = 178;
                _frequencyPoints = IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep;
                _amplitudePoints = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax;
            }
            // Indexed as [frequency, rssi], so a reading must be below MyRssiMax to be counted.
            RawDensityMap = new int[_frequencyPoints, _amplitudePoints];
        }

        public int Count
        {
            get { return _sweepCount; }
        }

        public Bitmap Bitmap
        {
            get
            {
                lock (_myBitmap)
                {
                    return _myBitmap;
                }
            }
            private set { _myBitmap = value; }
        }

        // does not create bitmap
        public bool AddSweep(SweepData sweep)
        {
            // add all of the data
            for (int i = 0; i < sweep.Count; i++)
            {
                try
                {
                    // The reading, truncated to int, picks the amplitude column. An out-of-range
                    // value ends the call with false and leaves _sweepCount unchanged, while
                    // counts already added for earlier readings of this sweep remain.
                    RawDensityMap[i, (int) sweep[i]]++;
                }
                catch (System.IndexOutOfRangeException)
                {
                    return false;
                }
            }

            _sweepCount++;

            // Only the first counted sweep sets the tail; later sweeps can only move the head
            // forward.
            if (this.MyTailTime == DateTime.MinValue)
            {
                this.MyTailTime = sweep.MyTimestamp;
            }

            if (sweep.MyTimestamp > this.MyHeadTime)
            {
                this.MyHeadTime = sweep.MyTimestamp;
            }

            return true;
        }

        // creates the bitmap after totaling max and min
        public void CreateBitmap()
        {
            double avgPower = 0;
            float totalAmplitude = 0;
            float totalCount = 0;
            // The bitmap is replaced below, so the popup itself is the lock.
            lock (this)
            {
                // One row per amplitude from noise floor to ceiling inclusive, so 44..178 gives
                // 135 rows. Row 0 is the ceiling, so stronger readings are drawn higher.
                Bitmap = new Bitmap(_frequencyPoints, MyDataCeiling - MyNoiseFloor + 1);

                double[] toPowerArray = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiToPowerLookupTable;
                for (int amplitude = MyNoiseFloor; amplitude <= MyDataCeiling; amplitude++)
                {
                    int height = MyDataCeiling - amplitude;
                    for (int frequency = 0; frequency < _frequencyPoints; frequency++)
                    {
                        if (RawDensityMap[frequency, amplitude] > 0)
                        {
                            try
                            {
                                // Alpha is the share of sweeps that hit this cell, e.g. 5 hits
                                // over 20 sweeps gives 0.25.
                                var alpha = (float) RawDensityMap[frequency, amplitude]/
                                            (float) _sweepCount;
                                var color = ColorCalculator.GetColorUsingAlgorithm(amplitude,MyNoiseFloor, MyDataCeiling, false);
                                Bitmap.SetPixel(frequency, height,
                                    ColorCalculator.GetTransparencyOfColor(color, alpha, 0.0f, 0.02f));
                                // Power from the lookup table is weighted by hit count, so
                                // avgPower / totalCount is the mean power over all drawn hits.
                                avgPower += RawDensityMap[frequency, amplitude]*toPowerArray[amplitude];
                                totalAmplitude += RawDensityMap[frequency, amplitude]*amplitude;
                                totalCount += RawDensityMap[frequency, amplitude];
                            }
                            catch (IndexOutOfRangeException)
                            {
                                return;
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                return;
                            }
                        }
                    }
                }
                // Get the Average in the array index (find in what array, & uses a binary search)
                var avg = Array.BinarySearch(toPowerArray, avgPower/totalCount);
                // BinarySearch returns the index on an exact match, or else the complement of the
                // next larger entry's index. If the mean lies between entries 60 and 61, it
                // returns ~61 and the average RSSI becomes 61.
                this.MyAverageRssi = avg >= 0 ? avg : ~avg;
            }
        }

        public void Merge(DensityPopup popup)
        {
            // Maps of different size are not merged, and nothing changes.
            if (popup.RawDensityMap.Length != this.RawDensityMap.Length)
                return;

            for (int ampIndex = 0; ampIndex < _amplitudePoints; ampIndex++)
            {
                for (int freqIndex = 0; freqIndex < _frequencyPoints; freqIndex++)
                {
                    this.RawDensityMap[freqIndex, ampIndex] += popup.RawDensityMap[freqIndex, ampIndex];
                }
            }
            // Adding the counts keeps CreateBitmap's alpha a fraction of all merged sweeps.
            _sweepCount += popup.Count;

            if (popup.MyHeadTime > this.MyHeadTime)
                this.MyHeadTime = popup.MyHeadTime;

            // Both head and tail widen to cover the two time ranges. An empty popup's tail is
            // MinValue and covers no time.
            if (popup.MyTailTime != DateTime.MinValue && (popup.MyTailTime < this.MyTailTime || this.MyTailTime == DateTime.MinValue))
                this.MyTailTime = popup.MyTailTime;

            // The counts have changed, so the image and the average RSSI are rebuilt.
            CreateBitmap();
        }
    }
}
