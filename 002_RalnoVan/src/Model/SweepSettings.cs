/*
 * Declares the contracts for a device's capabilities and for sweep settings, plus a hardware
 * version enum backed by ushort. Among the capabilities, only the band index can be set.
 * ISweepSettings extends ICloneable, so implementations must supply Clone. Its start and stop
 * frequencies and name are settable, while readings per sweep and step size are read-only.
 */
using System;
using System.Xml.Serialization;

namespace RalnoVan.Model
{
  public interface IDeviceCapabilities
  {
    int MyMaxNumberOfSteps { get; }
    ushort MyMinNumberOfSteps { get; }
    float MyFrequencyMinHz { get; }
    float MyFrequencyMaxHz { get; }
    float MyReferenceFrequency { get; }
    float[] MyFilterBandwidthKhzArray { get; }
    int MyNumBands { get; }
    int MyBandIndex { get; set; }
  }

  public enum HardwareVersion : ushort
  {
    None = 0,
    WiSpyV1 = 1,
    WiSpy24X = 2,
    WiSpyDBx = 3,
    WiSpy900X = 4,
    Chan33 = 5
  }

  public interface ISweepSettings : ICloneable
  {
    float MyStartFrequencyHz { get; set; }
    float MyStopFrequencyHz { get; set; }
    uint MyReadingsPerSweep { get; }
    float MyStepSizeHz { get; }
    string MyName { get; set; }

    bool CanBeAppliedToDevice();
  }
}
