using RalnoVan.Model.Capabilities;

namespace RalnoVan.Model.Devices {
    /// <summary>
    /// The 2.4 GHz analyser. It starts on the whole 2.4 GHz Wi-Fi band, 2400-2483.5 MHz, with
    /// 333 readings a sweep (one every 250 kHz).
    /// </summary>
    public sealed class WiSpy24X : WiSpyV3 {
        public WiSpy24X(string name) : base(name) {
            MyDeviceCapabilities = new Capabilities24X();
            MySweepSettings = SweepSettingsFactory.CreateSettingsFromPresetConfig(this, " 802.11g/n, 20MHz Wide Channels, 2.4G-band",
                2400f, 2483.5f, 333.3f, 200f);
        }
    }
}
