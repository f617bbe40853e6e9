/*
 * Holds one scan result: the time, the network's MAC, its SSID, channel, RSSI and privacy text,
 * each set once in the constructor and never changed afterwards.
 */
using System;

namespace RalnoVan.Model.WiFi
{
    /// <summary>
    /// One scan result: what one network (BSS) was heard with at one time.
    /// </summary>
    public sealed class NetworkData
    {
        public NetworkData(DateTime timestamp, MacAddress macAddress, string ssid, uint channel, int rssi, string privacy)
        {
            MyTimestamp = timestamp;
            MyMacAddress = macAddress;
            Ssid = ssid;
            Channel = channel;
            Rssi = rssi;
            Privacy = privacy;
        }

        public DateTime MyTimestamp { get; private set; }
        public MacAddress MyMacAddress { get; private set; }
        public string Ssid { get; private set; }
        public uint Channel { get; private set; }
        public int Rssi { get; private set; }
        public string Privacy { get; private set; }
    }
}
