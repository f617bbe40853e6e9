/*
 * Represents one match of a profile at one of its center frequencies, with a score, an amplitude
 * and a display name. The frequency and edge properties are not stored but read through the
 * Classifier at the stored marker index, so they follow that profile's values. CompareTo orders by
 * score, highest first. The ComponentModel attributes hide internal members from property grids
 * and data binding.
 */
using System;

namespace RalnoVan.Classification
{
    // ReSharper disable once InconsistentNaming
    public sealed class Transmitter : IComparable<Transmitter>
    {
        #region ====[ Fields ]===============================================================

        /// <summary>
        /// Shared by all instances: each constructed Transmitter takes the next value as MyIndex,
        /// starting at 0.
        /// </summary>
        private static int _counter = 0;
        private DateTime _myLastUpdateTime;
        private int _myIndex;
        private Classifier _myClassifier;
        private float _myAmplitude;
        private float _myScore;
        private string _myName;
        private readonly int _markerIndex;

        #endregion ------------------------------------------------------------------------

        #region ====[ Construction ]========================================================

        public Transmitter()
        {
            MyIndex = _counter++;
            // The creation time is what DeviceClassification compares against when it drops
            // entries older than a second.
            MyLastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the index and timestamp are set before the
        /// match data.
        /// </summary>
        public Transmitter(Classifier classifier, float score, int markerIndex, float amplitude) : this()
        {
            MyClassifier = classifier;
            MyScore = score;
            _markerIndex = markerIndex;
            MyAmplitude = amplitude;
        }

        #endregion -------------------------------------------------------------------------

        #region ====[ Properties ]==========================================================

        [System.ComponentModel.Bindable(false)]
        [System.ComponentModel.Browsable(false)]
        public DateTime MyLastUpdateTime
        {
            get { return _myLastUpdateTime; }
            set { _myLastUpdateTime = value; }
        }

        [System.ComponentModel.Bindable(false)]
        [System.ComponentModel.Browsable(false)]
        public int MyIndex
        {
            get { return _myIndex; }
            internal set { _myIndex = value; }
        }

        [System.ComponentModel.Bindable(false)]
        [System.ComponentModel.Browsable(false)]
        public Classifier MyClassifier
        {
            get { return _myClassifier; }
            internal set { _myClassifier = value; }
        }

        [System.ComponentModel.DisplayName("Amplitude")]
        public float MyAmplitude
        {
            get { return _myAmplitude; }
            set { _myAmplitude = value; }
        }

        [System.ComponentModel.DisplayName("Score")]
        public float MyScore
        {
            get { return _myScore; }
            set { _myScore = value; }
        }

        [System.ComponentModel.DisplayName("Name")]
        public string MyName
        {
            get { return _myName; }
            set { _myName = value; }
        }

        [System.ComponentModel.DisplayName("Frequency")]
        public float MyFrequency
        {
            get
            {
                // The center frequency of the matched placement, read from the classifier each
                // time it is asked for.
                return MyClassifier.HighWaterFreqMHz(_markerIndex);
            }
        }

        [System.ComponentModel.Bindable(false)]
        [System.ComponentModel.Browsable(false)]
        public float MyLeftEdgeFreqMHz
        {
            get
            {
                return MyClassifier.LeftEdgeMhz(_markerIndex);
            }
        }

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Bindable(false)]
        public float MyRightEdgeFreqMHz
        {
            get
            {
                return MyClassifier.RightEdgeMhz(_markerIndex);
            }
        }

        #endregion ------------------------------------------------------------------------  

        /// <summary>
        /// Higher scores sort first, because a lower score than other returns 1. Example: scores
        /// 0.7 and 0.9 sort as 0.9, then 0.7.
        /// </summary>
        public int CompareTo(Transmitter other)//descending
        {
            if(MyScore < other.MyScore) return 1;
            if(MyScore == other.MyScore) return 0;
            return -1;
        }  
    }
}
