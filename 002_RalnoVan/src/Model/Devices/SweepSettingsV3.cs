using System;

namespace RalnoVan.Model.Devices
{
    /// <summary>
    /// Sweep settings of a third-generation analyser. One reading is taken per step from the start
    /// frequency, so the stop frequency is start + (readings - 1) * step.
    ///
    /// ToBytes is the SetConfig payload (14 bytes, little-endian):
    ///   [0..3]   start frequency in kHz (uint32)
    ///   [4..7]   step size in Hz (uint32)
    ///   [8..9]   readings per sweep (uint16)
    ///   [10..11] dwell time in tenths (uint16)
    ///   [12..13] sweep time in tenths (uint16)
    /// </summary>
    public sealed class SweepSettingsV3 : ISweepSettings
    {
        private readonly IDeviceCapabilities _capabilities;

        public SweepSettingsV3(IDeviceCapabilities capabilities)
        {
            _capabilities = capabilities;
        }

        public float MyStartFrequencyHz { get; set; }

        public float MyStopFrequencyHz { get; set; }

        public uint MyReadingsPerSweep { get; set; }

        public float MyStepSizeHz
        {
            get { return MyReadingsPerSweep > 1 ? (MyStopFrequencyHz - MyStartFrequencyHz) / (MyReadingsPerSweep - 1) : 0f; }
        }

        public string MyName { get; set; }

        public float MyDwellTime { get; set; }

        public float MySweepTime { get; set; }

        /// <summary>
        /// The range must lie inside the device's current band, and the readings within its step
        /// limits.
        /// </summary>
        public bool CanBeAppliedToDevice()
        {
            return MyStartFrequencyHz >= _capabilities.MyFrequencyMinHz &&
                   MyStopFrequencyHz <= _capabilities.MyFrequencyMaxHz &&
                   MyStartFrequencyHz < MyStopFrequencyHz &&
                   MyReadingsPerSweep >= _capabilities.MyMinNumberOfSteps &&
                   MyReadingsPerSweep <= _capabilities.MyMaxNumberOfSteps;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public byte[] ToBytes
        {
            get
            {
                byte[] payload = new byte[14];
                BitConverter.GetBytes((uint)Math.Round(MyStartFrequencyHz / 1000f)).CopyTo(payload, 0);
                BitConverter.GetBytes((uint)Math.Round(MyStepSizeHz)).CopyTo(payload, 4);
                BitConverter.GetBytes((ushort)MyReadingsPerSweep).CopyTo(payload, 8);
                BitConverter.GetBytes((ushort)Math.Round(MyDwellTime * 10f)).CopyTo(payload, 10);
                BitConverter.GetBytes((ushort)Math.Round(MySweepTime * 10f)).CopyTo(payload, 12);
                return payload;
            }
        }
    }
}
