using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RalnoVan.Model.WiFi;

namespace RalnoVan.Model
{
    /// <summary>
    /// Helpers of the Wi-Fi views: the access point palette, aliases, the vendor table and the
    /// Windows XP check.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Colours handed out to access points in turn (NetworkController.LogNetworkData).
        /// </summary>
        public static readonly Color[] ApColors =
        {
            Color.Red, Color.DodgerBlue, Color.Yellow, Color.LimeGreen, Color.Orange, Color.Magenta,
            Color.Cyan, Color.White, Color.MediumPurple, Color.Chocolate, Color.HotPink, Color.Olive
        };

        /// <summary>
        /// Colours given out since the palette was last cleared.
        /// </summary>
        public static readonly List<Color> UsedColors = new List<Color>();

        /// <summary>
        /// The SSID, or the MAC for a hidden network; "SSID (2)" and up when the model already
        /// holds networks with that name.
        /// </summary>
        public static string CreateAlias(AccessPoint ap, IList<AccessPoint> model)
        {
            if (string.IsNullOrEmpty(ap.Ssid))
                return ap.MacAddress.ToString();
            int others = model.Count(a => !a.Equals(ap) && a.Ssid == ap.Ssid);
            return others == 0 ? ap.Ssid : ap.Ssid + " (" + (others + 1) + ")";
        }

        public static AdapterVendors CreateVendorLookup()
        {
            return new AdapterVendors();
        }

        public static bool IsXp()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5;
        }
    }
}
