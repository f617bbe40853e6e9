using System;
using RalnoVan.Model.Devices;

namespace RalnoVan.Model
{
    public static class SweepSettingsFactory
    {
        /// <summary>
        /// Settings for a range in MHz on the device's capabilities. The dwell time gives the number
        /// of readings in the sweep (1000 per 150 MHz is one reading every 150 kHz).
        /// </summary>
        public static ISweepSettings CreateSettingsFromPresetConfig(Device device, string name, float startFreqMhz, float stopFreqMhz, float dwellTime, float sweepTime)
        {
            return new SweepSettingsV3(device.MyDeviceCapabilities)
            {
                MyName = name,
                MyStartFrequencyHz = startFreqMhz * 1e6f,
                MyStopFrequencyHz = stopFreqMhz * 1e6f,
                MyReadingsPerSweep = (uint)Math.Round(dwellTime),
                MyDwellTime = dwellTime,
                MySweepTime = sweepTime
            };
        }
    }
}
