/*
 * Wraps a MAC address as one long, parses it from hex text, prints it as six colon-separated hex
 * byte pairs, and compares addresses by that number.
 */
using System;
using System.Globalization;
using System.Linq;

namespace RalnoVan.Model.WiFi
{
    /// <summary>
    /// A 48-bit MAC address, held as a number.
    /// </summary>
    public sealed class MacAddress
    {
        public MacAddress(long value)
        {
            MyValue = value;
        }

        public long MyValue { get; private set; }

        /// <summary>
        /// Reads "00:11:22:aa:bb:cc" (or with '-').
        /// </summary>
        public static MacAddress Parse(string text)
        {
            // Text without any separators also parses.
            return new MacAddress(long.Parse(text.Replace(":", "").Replace("-", ""), NumberStyles.HexNumber));
        }

        public override string ToString()
        {
            // X12 pads to twelve hex digits, e.g. 0x1122AABBCC prints as 00:11:22:AA:BB:CC.
            string hex = MyValue.ToString("X12");
            return string.Join(":", new[] { 0, 2, 4, 6, 8, 10 }.Select(i => hex.Substring(i, 2)));
        }

        public override bool Equals(object obj)
        {
            var other = obj as MacAddress;
            return other != null && other.MyValue == MyValue;
        }

        public override int GetHashCode()
        {
            return MyValue.GetHashCode();
        }
    }
}
