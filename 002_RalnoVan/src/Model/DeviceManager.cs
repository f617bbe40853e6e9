namespace RalnoVan.Model
{
    /// <summary>
    /// Keeps the analyser that is open; MyActiveDevice is null while recordings are played.
    /// </summary>
    public sealed class DeviceManager
    {
        private static readonly DeviceManager _instance = new DeviceManager();

        private DeviceManager()
        {
        }

        public static DeviceManager Instance
        {
            get { return _instance; }
        }

        public Device MyActiveDevice { get; private set; }

        public void ChangeSettings(ISweepSettings settings)
        {
            if (MyActiveDevice != null)
                MyActiveDevice.MySweepSettings = settings;
        }
    }
}
