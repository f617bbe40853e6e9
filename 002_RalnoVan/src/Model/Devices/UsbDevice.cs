using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using RalnoVan.Model.Windows;

namespace RalnoVan.Model.Devices {
    /// <summary>
    /// A USB HID analyser reached through its device path: the handle is opened for overlapped
    /// reads, commands go out as feature reports, and whole sweeps are raised as SweepReadEvent.
    /// </summary>
    public abstract class UsbDevice : Device {
        private SafeFileHandle _handle;

        protected UsbDevice(string name) {
            MyName = name;
        }

        public event EventHandler<DataEventArgs<SweepData>> SweepReadEvent;

        #region Properties

        /// <summary>
        /// The device path.
        /// </summary>
        public string MyName { get; private set; }

        protected SafeFileHandle Handle {
            get {
                return _handle;
            }
        }

        #endregion

        /// <summary>
        /// The paths of the present HID devices that the filter accepts.
        /// </summary>
        public static string[] GetDevicePaths(IDeviceFilter filter) {
            return SetupApi.GetHidDevicePaths().Where(filter.Accept).ToArray();
        }

        public virtual void Open() {
            if (_handle != null) {
                throw new InvalidOperationException("Device already open.");
            }

            SafeFileHandle handle = Kernel32.CreateFile(MyName, Kernel32.GenericRead | Kernel32.GenericWrite,
                Kernel32.FileShareRead | Kernel32.FileShareWrite, IntPtr.Zero, Kernel32.OpenExisting, Kernel32.FileFlagOverlapped, IntPtr.Zero);
            if (handle.IsInvalid) {
                throw new IOException(string.Format("Failed to open device {0} (error {1}).", MyName, Marshal.GetLastWin32Error()));
            }

            _handle = handle;
        }

        /// <summary>
        /// Closes the handle unless a FileStream over it has closed it already.
        /// </summary>
        public virtual void Close() {
            if (_handle != null) {
                _handle.Dispose();
                _handle = null;
            }
        }

        protected Hid.HIDP_CAPS GetDeviceCapabilities(SafeFileHandle handle) {
            Hid.HIDP_CAPS caps = new Hid.HIDP_CAPS();
            IntPtr preparsedData;

            if (Hid.HidD_GetPreparsedData(handle, out preparsedData)) {
                try {
                    Hid.HidP_GetCaps(preparsedData, out caps);
                } finally {
                    Hid.HidD_FreePreparsedData(preparsedData);
                }
            }

            return caps;
        }

        /// <summary>
        /// Sends a feature report; buffer[0] is the report id.
        /// </summary>
        protected bool SetFeature(ref byte[] buffer) {
            SafeFileHandle handle = _handle;
            return handle != null && !handle.IsClosed && Hid.HidD_SetFeature(handle, buffer, buffer.Length);
        }

        protected void InvokeSweepReadEvent(SweepData sweep) {
            EventHandler<DataEventArgs<SweepData>> handler = SweepReadEvent;
            if (handler != null) {
                handler(this, new DataEventArgs<SweepData>(sweep));
            }
        }
    }
}
