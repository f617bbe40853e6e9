/*
 * Accepts a device ID whose lowercased form contains any of the same seven vendor and product ID
 * pairs that FilterChan33 lists.
 */
using RalnoVan.Model.Devices;

namespace RalnoVan.Model {
    public sealed class FilterChanLite : IDeviceFilter {
        public bool Accept(string deviceId) {
            bool rc = false;
            if (deviceId != null) {
                deviceId = deviceId.ToLower();
                // Only null is screened out; an empty string passes that check but contains no
                // pair, so it is rejected as well.
                rc = (deviceId.Contains("vid_04d8") && deviceId.Contains("pid_fc27")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c8b")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c91")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c94")) ||
                     (deviceId.Contains("vid_04d8") && deviceId.Contains("pid_0c8c")) ||
                     (deviceId.Contains("vid_04d8") && deviceId.Contains("pid_fc23")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c90"));
            }

            return rc;
        }
    }
}
