using System;

namespace RalnoVan.Model
{
    /// <summary>
    /// What the readings of one settings set mean: the sweep's frequency range and size, and the
    /// RSSI index to amplitude (dBm) and power (mW) tables, both ascending. Index i stands for
    /// MinAmplitudeDbm + i * MyAmplitudeResolutionDbm.
    /// </summary>
    public sealed class DeviceModel
    {
        public const float MinAmplitudeDbm = -134f;
        public const float ExpectedNoiseFloorDbm = -100f;

        public DeviceModel(float minFrequencyMhz, float maxFrequencyMhz, int readingsPerSweep, HardwareVersion hardwareVersion)
        {
            MyMinFrequencyMhz = minFrequencyMhz;
            MyMaxFrequencyMhz = maxFrequencyMhz;
            MyReadingsPerSweep = readingsPerSweep;
            MyHardwareVersion = hardwareVersion;
            MyRssiMax = 256;
            MyAmplitudeResolutionDbm = 0.5f;
            MyExpectedNoiseFloorRssi = (int)((ExpectedNoiseFloorDbm - MinAmplitudeDbm) / MyAmplitudeResolutionDbm);
            // One entry more than RssiMax, so a ceiling of RssiMax still has an amplitude.
            MyRssiToAmpLookupTable = new float[MyRssiMax + 1];
            MyRssiToPowerLookupTable = new double[MyRssiMax + 1];
            for (int i = 0; i <= MyRssiMax; i++)
            {
                MyRssiToAmpLookupTable[i] = MinAmplitudeDbm + i * MyAmplitudeResolutionDbm;
                MyRssiToPowerLookupTable[i] = Math.Pow(10.0, MyRssiToAmpLookupTable[i] / 10.0);
            }
        }

        public int MyReadingsPerSweep { get; private set; }
        public int MyRssiMax { get; private set; }
        public int MyExpectedNoiseFloorRssi { get; private set; }
        public double[] MyRssiToPowerLookupTable { get; private set; }
        public float[] MyRssiToAmpLookupTable { get; private set; }
        public float MyMinFrequencyMhz { get; private set; }
        public float MyMaxFrequencyMhz { get; private set; }
        public float MyAmplitudeResolutionDbm { get; private set; }
        public HardwareVersion MyHardwareVersion { get; private set; }
    }
}
