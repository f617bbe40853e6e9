/*
 * Accepts a device ID whose lowercased form contains either of two vendor and product ID pairs;
 * null or empty IDs are rejected.
 */
using RalnoVan.Model.Devices;

namespace RalnoVan.Model {
    public sealed class FilterNutbrownalyzer : IDeviceFilter {
        public bool Accept(string deviceId) {
            bool rc = false;
            if (!string.IsNullOrEmpty(deviceId)) {
                deviceId = deviceId.ToLower();
                rc = (deviceId.Contains("vid_04d8") && deviceId.Contains("pid_fc27")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c8b"));
            }

            return rc;
        }
    }
}
