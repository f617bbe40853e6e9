using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace RalnoVan.Model.WiFi
{
    /// <summary>
    /// Names the maker of an adapter from the first three bytes of its MAC (the OUI), using the
    /// IEEE registry embedded as oui.csv (Registry,Assignment,Organization Name,Organization
    /// Address; the assignment in hex, fields with commas or line breaks quoted).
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
            using (Stream stream = typeof(AdapterVendors).Assembly.GetManifestResourceStream("RalnoVan.Model.WiFi.oui.csv"))
            using (var parser = new TextFieldParser(stream) { HasFieldsEnclosedInQuotes = true })
            {
                parser.SetDelimiters(",");
                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();
                    long oui;
                    if (fields.Length > 2 && long.TryParse(fields[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out oui))
                        _vendors[oui] = fields[2].Trim();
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
