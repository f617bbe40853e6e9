using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ManagedWifi;

namespace RalnoVan.Model.WiFi
{
    /// <summary>
    /// Scans the chosen WLAN interface every MyScanInterval milliseconds while started and hands
    /// each scan's results, stamped with the time of the scan, to ScanCompletedEvent (raised on a
    /// thread-pool thread).
    /// </summary>
    public sealed class NetworkScanner : IDisposable
    {
        private readonly Timer _timer;

        public NetworkScanner()
        {
            MyScanInterval = 2000;
            _timer = new Timer(Timer_Tick);
        }

        public event EventHandler<DataEventArgs<List<NetworkData>>> ScanCompletedEvent;

        public bool IsScanning { get; private set; }

        public int MyScanInterval { get; set; }

        public WlanClient.WlanInterface MyWlanInterface { get; set; }

        /// <summary>
        /// Does nothing until an interface is chosen; the first scan runs at once.
        /// </summary>
        public void Start()
        {
            lock (_timer)
            {
                if (MyWlanInterface == null)
                    return;
                IsScanning = true;
                _timer.Change(0, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (_timer)
            {
                IsScanning = false;
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            Stop();
            _timer.Dispose();
        }

        /// <summary>
        /// The next scan is scheduled only after this one is handled, so scans never overlap. A
        /// failing scan is reported and scanning goes on.
        /// </summary>
        private void Timer_Tick(object state)
        {
            WlanClient.WlanInterface wlanInterface = MyWlanInterface;
            if (!IsScanning || wlanInterface == null)
                return;
            try
            {
                DateTime now = DateTime.Now;
                List<NetworkData> results = wlanInterface.Scan()
                    .Select(b => new NetworkData(now, MacAddress.Parse(b.Bssid), b.Ssid, b.Channel, b.Rssi, b.Privacy))
                    .ToList();
                var handler = ScanCompletedEvent;
                if (handler != null)
                    handler(this, new DataEventArgs<List<NetworkData>>(results));
            }
            catch (Exception ex)
            {
                Console.WriteLine(@"Network scan failed: " + ex.Message);
            }
            lock (_timer)
            {
                if (IsScanning)
                    _timer.Change(MyScanInterval, Timeout.Infinite);
            }
        }
    }
}
