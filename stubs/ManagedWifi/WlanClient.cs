// Stand-in for the ManagedWifi WLAN client (the managed wrapper of the Windows Native Wifi API).
// It offers one interface; the networks it "hears" are read, at every Scan(), from the text file
// named by the environment variable RALNOVAN_NETWORKS, one network a line:
// ssid,bssid,channel,rssi,privacy   (e.g. Home,00:11:22:33:44:55,6,-52,WPA2)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace ManagedWifi
{
    public class InterfaceNotificationEventsArgs : EventArgs
    {
    }

    public class WlanClient
    {
        public const string NetworksVariable = "RALNOVAN_NETWORKS";

        private static readonly Regex BssidPattern =
            new Regex("^[0-9A-Fa-f]{2}(:[0-9A-Fa-f]{2}){5}$");

        private readonly WlanInterface[] _interfaces;

        public WlanClient()
        {
            // The real ManagedWifi client opens a handle to the Windows WLAN service here and
            // throws when that fails; this one never fails and always has one fixed adapter.
            _interfaces = new[] { new WlanInterface("Wireless adapter (stand-in)") };
        }

        public WlanInterface[] Interfaces
        {
            get { return (WlanInterface[])_interfaces.Clone(); }
        }

        // Never raised: the stand-in's single adapter neither arrives nor leaves.
#pragma warning disable CS0067
        public event EventHandler<InterfaceNotificationEventsArgs> InterfaceArrivedEvent;

        public event EventHandler<InterfaceNotificationEventsArgs> InterfaceRemovedEvent;
#pragma warning restore CS0067

        public class WlanBssEntry
        {
            public string Ssid { get; set; }

            public string Bssid { get; set; }

            public uint Channel { get; set; }

            public int Rssi { get; set; }

            public string Privacy { get; set; }
        }

        public class WlanInterface
        {
            internal WlanInterface(string description)
            {
                InterfaceDescription = description;
            }

            public string InterfaceDescription { get; }

            /// <summary>
            /// Unlike the real Scan, which only asks the adapter to scan and returns nothing, this
            /// returns the networks at once; the real library reads them afterwards with
            /// GetNetworkBssList.
            /// </summary>
            public List<WlanBssEntry> Scan()
            {
                var result = new List<WlanBssEntry>();
                string path = Environment.GetEnvironmentVariable(NetworksVariable);
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return result;
                }
                string[] lines;
                try
                {
                    lines = File.ReadAllLines(path);
                }
                catch (IOException)
                {
                    return result;
                }
                catch (UnauthorizedAccessException)
                {
                    return result;
                }
                foreach (string line in lines)
                {
                    WlanBssEntry entry = Parse(line);
                    if (entry != null)
                    {
                        result.Add(entry);
                    }
                }
                return result;
            }

            private static WlanBssEntry Parse(string line)
            {
                // The last four fields are fixed; whatever precedes them is the SSID (it may hold commas).
                string[] parts = line.Split(',');
                int n = parts.Length;
                if (n < 5)
                {
                    return null;
                }
                string bssid = parts[n - 4].Trim();
                if (!BssidPattern.IsMatch(bssid)
                    || !uint.TryParse(parts[n - 3].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out uint channel)
                    || !int.TryParse(parts[n - 2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int rssi))
                {
                    return null;
                }
                return new WlanBssEntry
                {
                    Ssid = string.Join(",", parts, 0, n - 4).Trim(),
                    Bssid = bssid,
                    Channel = channel,
                    Rssi = rssi,
                    Privacy = parts[n - 1].Trim()
                };
            }
        }
    }
}
