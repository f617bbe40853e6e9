using System;
using RalnoVan.Model.Devices;

namespace RalnoVan.Model
{
    /// <summary>
    /// Finds and opens the analyser and routes its sweeps into the incoming collection;
    /// MyActiveDevice is null while recordings are played.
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

        /// <summary>
        /// Raised when the analyser has taken new settings and the incoming collection has started
        /// their settings set, before the analyser streams it, whoever asked for the change.
        /// </summary>
        public event EventHandler SettingsChangedEvent;

        /// <summary>
        /// Opens the first device the filter accepts; false when there is none or it fails to open.
        /// </summary>
        public bool Connect(IDeviceFilter filter)
        {
            try
            {
                string[] paths = UsbDevice.GetDevicePaths(filter);
                if (paths.Length == 0)
                    return false;
                var device = new WiSpy24X(paths[0]);
                device.SweepReadEvent += (s, e) => IncomingSweepCollection.Instance.Add(e.Data);
                IncomingSweepCollection.Instance.Start(device.MySweepSettings, HardwareVersion.Chan33);
                device.Open();
                MyActiveDevice = device;
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("No analyser: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The device takes new settings when it is opened again; its sweeps then start a new
        /// settings set.
        /// </summary>
        public void ChangeSettings(ISweepSettings settings)
        {
            var device = MyActiveDevice as UsbDevice;
            if (device == null)
                return;
            device.Close();
            // The read still posted on the closed stream completes on a pool thread; its
            // completion signals close, so the device is reopened only after it has come.
            System.Threading.Thread.Sleep(500);
            device.MySweepSettings = settings;
            IncomingSweepCollection.Instance.Start(settings, HardwareVersion.Chan33);
            var handler = SettingsChangedEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
            device.Open();
        }

        public void Disconnect()
        {
            var device = MyActiveDevice as UsbDevice;
            MyActiveDevice = null;
            if (device != null)
                device.Close();
        }
    }
}
