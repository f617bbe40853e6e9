/*
 * Loads one transmitter profile from a text stream and answers frequency questions about it. The
 * constructor reads nine lines in fixed order: seven single-value header lines, a line of center
 * frequencies, then the profile's density values, one per column up to MyWidth. Each center
 * frequency is a place where the same profile may sit. LeftEdgeMhz and RightEdgeMhz turn a center
 * index into the span the profile covers there, using MyFreqRes and MyCenterIndex. CompressOutline
 * is separate from that path and thins a polyline the caller passes in.
 */
using System;
using System.Drawing;
using System.IO;
using RalnoVan.Model;

namespace RalnoVan.Classification
{
    // ReSharper disable once InconsistentNaming
    public sealed class Classifier
    {
        #region ====[ Fields ]===============================================================

        private string _myName;
        private float _myFreqRes;
        private float[] _myDensityLine;
        private PointF[] _myInterestingPointsArray;
        private int _myInterestingPointsArrayLength;
        private float[] _myCenterFreqArray;
        private int _myCenterIndex;
        private int _myHight;
        private int _myWidth;
        private int _myMaxDistance;
        private float _myMinDensity;


        #endregion ------------------------------------------------------------------------

        #region ====[ Construction ]========================================================

        /// <summary>
        /// Each header line keeps its value in the second comma field, so it needs a label before
        /// the first comma. The name has its surrounding double quotes trimmed. The reader is left
        /// open for the caller to dispose.
        /// </summary>
        public Classifier(StreamReader reader)
        {
            string line = reader.ReadLine();
            string[] fields = line.Split(new[] { ',' });
            string[] parts = fields;
            MyName = parts[1].Trim(new[] { '\"' });

            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            MyFreqRes = parts[1].FloatParse();

            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            MyHeight = parts[1].IntParse();

            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            MyWidth = parts[1].IntParse();

            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            MyMaxDistance = parts[1].IntParse();

            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            MyMinDensity = parts[1].FloatParse();

            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            MyCenterIndex = parts[1].IntParse();

            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            // The center-frequency line also carries a label in field 0, so a line with n fields
            // yields n - 1 frequencies.
            MyCenterFreqArray = new float[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++)
                MyCenterFreqArray[i - 1] = parts[i].FloatParse();

            // Both arrays are sized from MyWidth read above, so the width line must come before
            // the density line in the stream.
            MyDensityLine = new float[MyWidth];
            MyInterestingPointsArray = new PointF[MyWidth];

            // Unlike the other lines, the density line has no label: field 0 is column 0. It must
            // hold at most MyWidth values. Columns it doesn't reach stay 0, and their points stay
            // at the origin.
            line = reader.ReadLine();
            fields = line.Split(new[] { ',' });
            parts = fields;
            for (int i = 0; i < parts.Length; i++)
            {
                MyDensityLine[i] = parts[i].FloatParse();
                // Each point pairs the column index with its density, so the array is the profile
                // as an x/y polyline.
                MyInterestingPointsArray[i] = new PointF(i, MyDensityLine[i]);
            }
        }

        #endregion ------------------------------------------------------------------------

        #region ====[ Properties ]==========================================================

        public string MyName { get { return _myName; } internal set { _myName = value; } }
        public float MyFreqRes
        {
            get { return _myFreqRes; }
            private set { _myFreqRes = value; }
        }

        public float[] MyDensityLine
        {
            get { return _myDensityLine; }
            internal set { _myDensityLine = value; }
        }

        public PointF[] MyInterestingPointsArray
        {
            get { return _myInterestingPointsArray; }
            internal set { _myInterestingPointsArray = value; }
        }

        public int MyInterestingPointsArrayLength
        {
            get { return _myInterestingPointsArrayLength; }
            internal set { _myInterestingPointsArrayLength = value; }
        }

        public float[] MyCenterFreqArray
        {
            get { return _myCenterFreqArray; }
            private set { _myCenterFreqArray = value; }
        }

        public int MyCenterIndex
        {
            get { return _myCenterIndex; }
            private set { _myCenterIndex = value; }
        }

        public int MyHeight
        {
            get { return _myHight; }
            private set { _myHight = value; }
        }

        public int MyWidth
        {
            get { return _myWidth; }
            private set { _myWidth = value; } 
        }
        
        public int MyMaxDistance
        {
            get { return _myMaxDistance; }
            private set { _myMaxDistance = value; }
        }

        public float MyMinDensity
        {
            get { return _myMinDensity; }
            private set { _myMinDensity = value; }
        }


        #endregion ------------------------------------------------------------------------

        #region ====[ Methods ]=============================================================
        //
        //   Compress a polyline. Remove one data point at a time. Whichever 
        //   point will do the least damage, remove it.
        //
        //   @param data [input/output] the data array
        //   @param count [input] the number of points passed in the array
        //
        public int CompressOutline(PointF[] data, int count)
        {
            // find the  smallest deviation 
            float minx = 1000;
            // minindex only matters when some deviation beats the start value of 1000. With fewer
            // than three points the loop never runs, minx stays 1000, and count is returned
            // unchanged.
            int minindex = count;

            for (int i = 1; i < count - 1; i++)
            {
                // Deviation is the vertical distance from point i to the straight line through its
                // two neighbours. Example: (0,0), (1,5), (2,0) gives gradient 0 and deviation 5.
                float gradient = (data[i + 1].Y - data[i - 1].Y) /
                                 (data[i + 1].X - data[i - 1].X);
                float deviation = Math.Abs(data[i].Y - (data[i - 1].Y + gradient * 
                                  (data[i].X - data[i - 1].X)));
                if (deviation < minx)
                {
                    minx = deviation;
                    minindex = i;
                }
            }

            // Points are removed only while the cheapest one deviates by 12 or less. In the
            // example above the middle point goes, and the next call, with two points left,
            // returns 2.
            if (minx > 12) return count;

            // remove one data point
            for (int i = minindex; i < count - 1; i++)
                data[i] = data[i + 1];

            // The array is changed in place. The returned count tells how many leading entries are
            // valid, and entries past it hold leftovers from the shift.
            return CompressOutline(data, count - 1);
        }

        /// <summary>
        /// Example: center 2437, MyFreqRes 0.5 and MyCenterIndex 40 give 2437 - 20 = 2417.
        /// </summary>
        public float LeftEdgeMhz(int index)
        {
            return MyCenterFreqArray[index] - MyFreqRes * MyCenterIndex;
        }

        public float RightEdgeMhz(int index)
        {
            // The profile's last column is MyWidth - 1, so with MyWidth 81 and the numbers above
            // the right edge is 2437 + 0.5 * 40 = 2457.
            return MyCenterFreqArray[index] + MyFreqRes * (MyWidth - 1 - MyCenterIndex);
        }

        public float HighWaterFreqMHz(int index)
        {
            // Returns the chosen center frequency itself, which sits at column MyCenterIndex of
            // the profile.
            return MyCenterFreqArray[index];
        }

        public override string ToString()
        {
            // An empty name falls back to the type name from object.ToString.
            if (MyName != string.Empty)
                return MyName;

            return base.ToString();
        }
        #endregion ------------------------------------------------------------------------
    }
}
