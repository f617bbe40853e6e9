/*
 * Accepts a device ID string when its lowercased form contains any of seven listed vendor and
 * product ID pairs; null or empty IDs are rejected. Matching is by substring, so each part of a
 * pair may appear anywhere in the ID.
 */
using RalnoVan.Model.Devices;

namespace RalnoVan.Model {
    public sealed class FilterChan33 : IDeviceFilter {
        public bool Accept(string deviceId) {
            bool rc = false;
            if (!string.IsNullOrEmpty(deviceId)) {
                deviceId = deviceId.ToLower();
                // Both parts of a pair must be present; a vendor part from one pair with a product
                // part from another only matches if that combination is itself listed.
                rc = (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c90")) ||
                     (deviceId.Contains("vid_04d8") && deviceId.Contains("pid_fc27")) ||
                     (deviceId.Contains("vid_04d8") && deviceId.Contains("pid_0c8c")) ||
                     (deviceId.Contains("vid_04d8") && deviceId.Contains("pid_fc23")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c8b")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c94")) ||
                     (deviceId.Contains("vid_1781") && deviceId.Contains("pid_0c91"));
            }

            return rc;
        }
    }
}
