/*
 * Capabilities of a two-band device whose frequency limits, reference frequency and filter
 * bandwidths all depend on the selected band. The band-dependent getters read MyBandIndex on every
 * call, so changing the band changes all of them together. The step limits are the same on both
 * bands.
 */
using System;
using RalnoVan.Model;

namespace RalnoVan.Model.Capabilities
{
    public sealed class CapabilitiesDbx : IDeviceCapabilities
    {
        #region Constructors (1)

        public CapabilitiesDbx()
        {
        }

        #endregion Constructors

        #region Properties (8)

        public int MyMaxNumberOfSteps
        {
            get { return 4096; }
        }

        public ushort MyMinNumberOfSteps
        {
            get { return 1; }
        }

        public int MyBandIndex
        {
            get { return _myBand; }
            set
            {
                // Only 0 and 1 are accepted, since MyNumBands is 2. Any other value throws and
                // leaves the band as it was.
                if (value >= 0 && value < MyNumBands)
                    _myBand = value;
                else
                    throw new Exception("Attempt to set invalid band.");
            }
        }

        public float MyFrequencyMinHz
        {
            get { return _frequencyMin[MyBandIndex]; }
        }

        public float MyFrequencyMaxHz
        {
            get { return _frequencyMax[MyBandIndex]; }
        }

        public float MyReferenceFrequency
        {
            get { return _referenceFreq[MyBandIndex]; }
        }

        public float[] MyFilterBandwidthKhzArray
        {
            // Any band other than 0 gets the band 1 table; the setter keeps the index at 0 or 1.
            get { return MyBandIndex == 0 ? _band0FilterBandwidths : _band1FilterBandwidths; }
        }
        public int MyNumBands { get { return 2; } }
        #endregion Properties

        #region Fields (6)

        //WiSpy DBx characteristics
        //0: 2.3 - 2.6 GHz ISM band  26 MHz PLL reference frequency
        //1: 4.9 - 6 GHz  802.11 band 24 MHz PLL

        private readonly float[] _frequencyMin = new float[] { 2.3e9f, 4.9e9f };
        private readonly float[] _frequencyMax = new float[] { 2.6e9f, 6.0E9f };
        private readonly float[] _referenceFreq = new float[] { 2.6e7f, 2.4e7f };

        /// <summary>
        /// The device starts on band 1, the 4.9 to 6 GHz range, until MyBandIndex is set.
        /// </summary>
        private int _myBand = 1;

        /// <summary>
        /// Each of the two tables holds 14 entries, from widest to narrowest, which is one fewer
        /// than the single-band device's list.
        /// </summary>
        private readonly float[] _band0FilterBandwidths =
            {
            650f,
            541.667f,
            464.286f,
            406.25f,
            325f,
            270.833f,
            232.143f,
            203.125f,
            162.5f,
            135.417f,
            116.071f,
            101.563f,
            81.25f,
            67.708f,
            };

        private readonly float[] _band1FilterBandwidths =
            {
            600f,
            500f,
            428.571f,
            375f,
            300f,
            250f,
            214.286f,
            187.5f,
            150f,
            125f,
            107.143f,
            93.75f,
            75f,
            62.5f,
            };

        #endregion Fields
    }
}
