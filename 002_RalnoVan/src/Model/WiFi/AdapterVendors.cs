using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace RalnoVan.Model.WiFi
{
    /// <summary>
    /// Names the maker of an adapter from the first three bytes of its MAC (the OUI), using the
    /// table shipped as the embedded resource vendors.txt (one "OUI name" line each, OUI in hex).
    /// </summary>
    public sealed class AdapterVendors
    {
        public const string Unknown = "Unknown";

        private readonly Dictionary<long, string> _vendors = new Dictionary<long, string>();

        /// <summary>
        /// Throws when the table is missing from the assembly.
        /// </summary>
        public AdapterVendors()
        {
            using (Stream stream = typeof(AdapterVendors).Assembly.GetManifestResourceStream("RalnoVan.Model.WiFi.vendors.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Trim().Split(new[] { ' ' }, 2);
                    long oui;
                    if (parts.Length == 2 && long.TryParse(parts[0], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out oui))
                        _vendors[oui] = parts[1].Trim();
                }
            }
        }

        public string GetVendor(MacAddress mac)
        {
            string vendor;
            return mac != null && _vendors.TryGetValue(mac.MyValue >> 24, out vendor) ? vendor : Unknown;
        }
    }
}
