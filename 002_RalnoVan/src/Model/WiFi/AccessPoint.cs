using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace RalnoVan.Model.WiFi
{
    /// <summary>
    /// One network (BSS) of the networks table: its latest scan result, its recent RSSI readings
    /// and how the table shows it. Two access points are the same network when their MACs match.
    /// </summary>
    [TypeDescriptionProvider(typeof(GridDescriptionProvider))]
    public sealed class AccessPoint : IComparable<AccessPoint>
    {
        /// <summary>
        /// The sparkline draws at most twenty readings.
        /// </summary>
        private const int HistoryLength = 20;

        private readonly List<int> _rssiHistory = new List<int>();
        private NetworkData _data;

        public AccessPoint(NetworkData data)
        {
            Data = data;
        }

        /// <summary>
        /// The latest scan result; setting it adds its RSSI to the history and marks the network
        /// as recently updated.
        /// </summary>
        public NetworkData Data
        {
            get { return _data; }
            set
            {
                _data = value;
                _rssiHistory.Add(value.Rssi);
                if (_rssiHistory.Count > HistoryLength)
                    _rssiHistory.RemoveAt(0);
                RecentlyUpdated = true;
            }
        }

        public MacAddress MacAddress { get { return Data.MyMacAddress; } }
        public string Ssid { get { return Data.Ssid; } }
        public uint Channel { get { return Data.Channel; } }
        public int Rssi { get { return Data.Rssi; } }
        public string Privacy { get { return Data.Privacy; } }
        public DateTime LastSeen { get { return Data.MyTimestamp; } }

        /// <summary>
        /// The recent RSSI readings, oldest first; the grid's "Rssi" column shows these as a
        /// sparkline (see GridDescriptionProvider).
        /// </summary>
        public int[] RssiHistory { get { return _rssiHistory.ToArray(); } }

        /// <summary>
        /// Link quality in percent, taken from the RSSI: -100 dBm or less is 0, -50 dBm or more is 100.
        /// </summary>
        public int SignalQuality { get { return Math.Max(0, Math.Min(100, 2 * (Rssi + 100))); } }

        // The scan results carry no rates, BSS type or PHY mode; these columns stay empty.
        public string SupportedRates { get { return string.Empty; } }
        public string MaxRate { get { return string.Empty; } }
        public string NetworkType { get { return string.Empty; } }
        public string Mode { get { return string.Empty; } }

        public string Vendor { get; set; }
        public string Alias { get; set; }
        public Color MyColor { get; set; }
        public bool Graph { get; set; }
        public bool Stale { get; set; }
        public bool RecentlyUpdated { get; set; }

        /// <summary>
        /// The graph check box column's value; read-only, so the grid leaves the toggling to
        /// NetworkGridUnit.CellContent_Click.
        /// </summary>
        public bool Spark { get { return Graph; } }

        public int CompareTo(AccessPoint other)
        {
            if (other == null)
                return 1;
            int result = string.Compare(Ssid, other.Ssid, StringComparison.CurrentCultureIgnoreCase);
            return result != 0 ? result : MacAddress.MyValue.CompareTo(other.MacAddress.MyValue);
        }

        public override bool Equals(object obj)
        {
            var other = obj as AccessPoint;
            return other != null && Equals(other.MacAddress, MacAddress);
        }

        public override int GetHashCode()
        {
            return MacAddress.GetHashCode();
        }

        /// <summary>
        /// Code reads Rssi as the latest reading, while the grid binds its sparkline column to
        /// "Rssi" and draws only int[] values; this provider hands the grid RssiHistory under that name.
        /// </summary>
        private sealed class GridDescriptionProvider : TypeDescriptionProvider
        {
            public GridDescriptionProvider()
                : base(TypeDescriptor.GetProvider(typeof(object)))
            {
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                return new GridTypeDescriptor(base.GetTypeDescriptor(objectType, instance));
            }
        }

        private sealed class GridTypeDescriptor : CustomTypeDescriptor
        {
            public GridTypeDescriptor(ICustomTypeDescriptor parent)
                : base(parent)
            {
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                return GetProperties(null);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                PropertyDescriptorCollection properties = base.GetProperties(attributes);
                return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>()
                    .Select(p => p.Name == "Rssi" ? new RssiHistoryDescriptor() : p).ToArray());
            }
        }

        private sealed class RssiHistoryDescriptor : PropertyDescriptor
        {
            public RssiHistoryDescriptor()
                : base("Rssi", null)
            {
            }

            public override Type ComponentType { get { return typeof(AccessPoint); } }
            public override bool IsReadOnly { get { return true; } }
            public override Type PropertyType { get { return typeof(int[]); } }
            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return ((AccessPoint)component).RssiHistory; }
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) { }
            public override bool ShouldSerializeValue(object component) { return false; }
        }
    }
}
