using System;
using System.Drawing;
using RalnoVan.Model;
using RalnoVan.View;

namespace RalnoVan.Controller
{
    public sealed class TopoColorMap
    {
        #region ctors
        public TopoColorMap()
        {
            MyWidth = IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep;
            // Height is the maximum RSSI from the device model, so the map's row index is an RSSI
            // value.
            MyHeight = IncomingSweepCollection.Instance.MyDeviceModel.MyRssiMax;
            _map = new Color[MyWidth, MyHeight];
        }
        #endregion

        #region Properties
        internal int MyWidth { get; set; }
        internal int MyHeight { get; set; }

        Color _backColor = Color.Black;

        public Color[,] Map { get { return _map; } }

        public float MaxDensity { get; internal set; }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }
        #endregion

        #region Methods
        private const int numBuckets = 100;
        private const float bucketPercentage = .2f;
        private const int minIndexDensity = 10;
        private const int noiseFloorGap = 20;
        private readonly Color[,] _map;

        /// <summary>
        /// converts a numerical model of power measurements at given frequencies into a grid of matching colors by putting them into a percentile curve
        ///     these colors then translate into certain heights, colors, opacity levels, and/or gradient influences depending on what the upper-level
        ///     classes are telling the UI processes to do with them
        /// </summary>
        /// <param name="model"> an array of percentage values for each point on the topo grid matching its power density </param>
        public void TranslateModel(float[,] model, bool lookup, int minRssi, int maxRssi, int colorMinRssi, int colorMaxRssi)
        {
            // this algorithm basically divides things by percentiles, kind of like a box and whisker plot or something
            // #of buckets * bucket % = total % covered
            // e.g. 100 * .2% = 20% total

            // create 100 buckets, which gather samples by percentile
            //  i.e. if you have at least 20% of all readings .2% or greater power density, it counts as 100% of the first bucket
            int[] buckets = new int[numBuckets];
            int totalCount = default(int);
            // The histogram skips the 20 rows just above minRssi, so the noise floor does not set
            // the density scale.
            for (int j = minRssi + noiseFloorGap; j < model.GetLength(1); j++)      // this starts a bit above the floor for faster gap adjustment
                for (int i = 0; i < model.GetLength(0); i++)
                {
                    // Each bucket covers 0.2 percent of density; a value of 0.05 gives
                    // 0.05*100/0.2 = 25.
                    int index = (int)(model[i, j] * 100 / bucketPercentage);
                    if (index <= 0) continue;       // skip sample values that matched the lowest bucket or below
                    if (index >= numBuckets) index = numBuckets - 1;    // don't get sample values that matched buckets above the bucket count
                    buckets[index]++;
                    totalCount++;
                }

            // Walks down from the top bucket until it holds 3 percent of the counted samples, and
            // never goes below index 10.
            int count = 100;
            int totalForMin = default(int);
            while (true)
            {
                totalForMin += buckets[--count];
                if (totalForMin >= (0.03f * totalCount))
                    break;
                if (count <= minIndexDensity)
                    break;
            }
            // Converts the bucket index back to a density; stopping at bucket 50 gives 50*0.2/100
            // = 0.1.
            MaxDensity = count * bucketPercentage / 100;

            for (int j = minRssi; j < maxRssi; j++)
                for (int i = 0; i < MyWidth; i++)
                {
                    try
                    {
                        if (lookup)
                            _map[i, j] = ColorCalculator.GetColorUsingLookup(model[i, j], 0f, MaxDensity);
                        else
                        {
                            if (model[i, j] > 0.0f)
                            {
                                Color mightBeRightColor = ColorCalculator.GetColorUsingAlgorithm(j, colorMinRssi,
                                                                                                  colorMaxRssi, false);
                                _map[i, j] = ColorCalculator.GetTransparencyOfColor(mightBeRightColor, model[i, j], 0f,
                                                                                    MaxDensity*.75f);
                            }
                            else
                                _map[i, j] = Color.Transparent;
                        }
                    }
                    catch (IndexOutOfRangeException)
                    {
                        // An index out of range ends the whole translation, leaving the rest of
                        // the map as it was.
                        return;
                    }
                }
        }
        #endregion
    }
}
