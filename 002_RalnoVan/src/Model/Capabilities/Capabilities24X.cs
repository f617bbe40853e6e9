/*
 * Fixed capabilities of a single-band device: 2.3 to 2.6 GHz, a 27 MHz reference, between 1 and
 * 4096 steps, and 15 filter bandwidths in kHz.
 */
using RalnoVan.Model;

namespace RalnoVan.Model.Capabilities
{
    public sealed class Capabilities24X : IDeviceCapabilities
    {
        #region Constructors (1)

        public Capabilities24X()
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

        public float MyFrequencyMinHz
        {
            get { return 2.3e9f; }
        }

        public float MyFrequencyMaxHz
        {
            get { return 2.6e9f; }
        }

        public float MyReferenceFrequency
        {
            get { return 2.7e7f; }
        }

        public float[] MyFilterBandwidthKhzArray
        {
            get { return _myFilterBandwidthKhzArray; }
        }
        public int MyNumBands { get { return 1; } }

        /// <summary>
        /// There is only one band, so the index is always 0 and the setter ignores any value,
        /// unlike the checked setter in the two-band class.
        /// </summary>
        public int MyBandIndex { get { return 0; } set { } }

        #endregion Properties

        #region Fields (1)

        /// <summary>
        /// The bandwidths run from widest to narrowest. The property returns this array itself, not
        /// a copy.
        /// </summary>
        private readonly float[] _myFilterBandwidthKhzArray =
        {
            675f,
            562.5f,
            482.143f,
            421.875f,
            337.5f,
            281.25f,
            241.071f,
            210.938f,
            168.75f,
            140.625f,
            120.536f,
            105.469f,
            84.375f,
            70.312f,
            60.268f
        };

        #endregion Fields
    }
}
