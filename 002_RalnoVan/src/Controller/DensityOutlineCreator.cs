using System;
using System.Collections.Generic;

using RalnoVan.Model;
using RalnoVan.Properties;

using RalnoVan.Classification;

namespace RalnoVan.Controller
{
    /// <summary>
    /// Class that handles the creation of the density outline.
    /// </summary>
    public sealed class DensityOutlineCreator
    {
        #region Object Variables
        /// <summary>
        /// One entry per reading in a sweep; the constructor sizes both arrays from the device
        /// model.
        /// </summary>
        private float[] mAmplitudes;
        private float[] mDensities;
        private int mNoiseFloor;
        private int mDataCeiling;
        private int mNoiseFloorGap;
        private float mMaxDensity;
        private List<Classifier> mTargets;
        #endregion
        #region Constructors
        /// <summary>
        /// Constructs a new <see cref="DensityOutlineCreator"/>.
        /// </summary>
        public DensityOutlineCreator()
        {
            // Initialize the arrays
            MyAmplitudes = new float[IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep];
            MyDensities = new float[IncomingSweepCollection.Instance.MyDeviceModel.MyReadingsPerSweep];
        }
        #endregion

        #region Getters/Setters
        /// <summary>
        /// Gets or sets the amplitudes.
        /// </summary>
        /// <value>The amplitudes.</value>
        public float[] MyAmplitudes
        {
            get { return mAmplitudes; }
            internal set { mAmplitudes = value; }
        }

        /// <summary>
        /// Gets or sets the densities.
        /// </summary>
        /// <value>The densities.</value>
        public float[] MyDensities
        {
            get { return mDensities; }
            internal set { mDensities = value; }
        }

        /// <summary>
        /// Gets or sets the noise floor.
        /// </summary>
        /// <value>The noise floor.</value>
        public int MyNoiseFloor
        {
            get { return mNoiseFloor; }
            set { mNoiseFloor = value; }
        }

        /// <summary>
        /// Gets or sets the data ceiling.
        /// </summary>
        /// <value>The data ceiling.</value>
        public int MyDataCeiling
        {
            get { return mDataCeiling; }
            set { mDataCeiling = value; }
        }

        /// <summary>
        /// Gets or sets the noise floor gap.
        /// </summary>
        /// <value>The noise floor gap.</value>
        public int MyNoiseFloorGap
        {
            get { return mNoiseFloorGap; }
            set { mNoiseFloorGap = value; }
        }

        /// <summary>
        /// Gets or sets the max density.
        /// </summary>
        /// <value>The max density.</value>
        public float MyMaxDensity
        {
            get { return mMaxDensity; }
            internal set { mMaxDensity = value; }
        }

        /// <summary>
        /// Gets or sets the targets.
        /// </summary>
        /// <value>The targets.</value>
        public List<Classifier> MyTargets
        {
            get { return mTargets; }
            internal set { mTargets = value; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Calculates the outline.
        /// </summary>
        /// <param name="densityModel">The density model.</param>
        public void CalculateOutline(float[,] densityModel)
        {
            // Set some defaults
            MyMaxDensity = 0;
            MyNoiseFloorGap = Settings.Default.OutlineNoiseFloorGap;

            // Calculate for each amplitude
            for (int ampIndex = 0; ampIndex < densityModel.GetLength(0); ampIndex++)
            {
                float largest = 0;
                float sum = 0;
                // If no shifted window beats the primed sum, the start amplitude itself is
                // reported.
                int bestAmplitude = MyNoiseFloor + MyNoiseFloorGap;
                // Ceiling of 6.5 gives 7, the half-width offset used to start and stop the sliding
                // window.
                int averageDelta = (int)Math.Ceiling(6.5);
                // Initialize the set with enough data
                int startAmplitude = MyNoiseFloor + MyNoiseFloorGap;
                // Primes the sum with the 13 bins above the start, deltaX 1 through 13.
                for (int deltaX = 1; deltaX < 14; deltaX++)
                {
                    try
                    {
                        sum += densityModel[ampIndex, startAmplitude + deltaX];
                    }
                    catch (System.IndexOutOfRangeException)
                    {
                        // Running past the model's amplitude dimension ends the whole calculation,
                        // leaving later frequencies with their previous values.
                        return;
                    }
                    largest = sum;
                }

                for (int ampDeltaIndex = startAmplitude + 1 + averageDelta; ampDeltaIndex < (MyDataCeiling - averageDelta); ampDeltaIndex++)
                {
                    // Add to range
                    try
                    {
                        // Drops the bin leaving the window's low edge and adds the one entering at
                        // the high edge, keeping the width at 13.
                        sum -= densityModel[ampIndex, ampDeltaIndex - 6 - 1];
                        sum += densityModel[ampIndex, ampDeltaIndex + 6];
                    }
                    catch (IndexOutOfRangeException)
                    {
                        return;
                    }
                    if (sum > largest)
                    {
                        largest = sum;
                        bestAmplitude = ampDeltaIndex;
                    }
                }
                try
                {
                    MyAmplitudes[ampIndex] = bestAmplitude;
                    MyDensities[ampIndex] = largest;
                }
                catch (IndexOutOfRangeException)
                {
                    return;
                }

                // Keep track of the maxDensity
                if (MyMaxDensity < largest)
                {
                    MyMaxDensity = largest;
                }
            }
        }
        #endregion
    }
}
