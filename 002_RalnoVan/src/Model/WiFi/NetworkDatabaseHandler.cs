/*
 * Subscribes to its own NetworkScanner, and on each completed scan first writes the results to the
 * NetData table of the default database when logging is on, then adds them to
 * IncomingNetworkDataCollection. Start and Stop pass straight through to the scanner, and Dispose
 * unsubscribes before disposing it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RalnoVan.Model.WiFi
{
    /// <summary>
    /// Owns the network scanner: each scan's results go to IncomingNetworkDataCollection and,
    /// while MyLogNetworkData is set, to the NetData table of the default (recording) database.
    /// </summary>
    public sealed class NetworkDatabaseHandler : IDisposable
    {
        public NetworkDatabaseHandler()
        {
            MyNetworkScanner = new NetworkScanner();
            MyNetworkScanner.ScanCompletedEvent += NetworkScanner_ScanCompletedEvent;
        }

        public bool MyLogNetworkData { get; set; }

        public NetworkScanner MyNetworkScanner { get; private set; }

        public void Start()
        {
            MyNetworkScanner.Start();
        }

        public void Stop()
        {
            MyNetworkScanner.Stop();
        }

        public void Dispose()
        {
            MyNetworkScanner.ScanCompletedEvent -= NetworkScanner_ScanCompletedEvent;
            MyNetworkScanner.Dispose();
        }

        private void NetworkScanner_ScanCompletedEvent(object sender, DataEventArgs<List<NetworkData>> e)
        {
            // Empty scans are not written, yet they still reach the collection, which marks it
            // initialised and raises its event; a failed write also still lets the add go ahead.
            if (MyLogNetworkData && e.Data.Count > 0)
                WriteNetworkData(e.Data);
            IncomingNetworkDataCollection.Instance.Add(e.Data);
        }

        /// <summary>
        /// One batch per scan: Timestamp in ticks, Mac as its 48-bit number.
        /// </summary>
        private static void WriteNetworkData(List<NetworkData> records)
        {
            // Creating the table when needed lets each batch go to a default database that has no
            // NetData table yet.
            var sql = new StringBuilder("CREATE TABLE IF NOT EXISTS NetData (ID INTEGER PRIMARY KEY AUTOINCREMENT, " +
                                        "Timestamp INTEGER, Mac INTEGER, Ssid TEXT, Channel INTEGER, Rssi INTEGER, Privacy TEXT);");
            var values = new List<object>();
            foreach (NetworkData data in records)
            {
                // Each record takes the six parameter numbers after the previous record's, e.g.
                // the second record uses @p6 to @p11.
                int p = values.Count;
                sql.AppendFormat("INSERT INTO NetData (Timestamp, Mac, Ssid, Channel, Rssi, Privacy) VALUES (@p{0}, @p{1}, @p{2}, @p{3}, @p{4}, @p{5});",
                                 p, p + 1, p + 2, p + 3, p + 4, p + 5);
                // Ticks, the MAC number and the channel as long match the casts that
                // IncomingNetworkDataCollection.Load reads them back with.
                values.AddRange(new object[] { data.MyTimestamp.Ticks, data.MyMacAddress.MyValue, data.Ssid, (long)data.Channel, data.Rssi, data.Privacy });
            }
            using (var conn = new DatabaseConnection(FileManager.Instance.DefaultDatabase))
            {
                if (conn.RunSqlCommand(sql, values.ToArray()) < 0)
                    Console.WriteLine(@"Network data could not be written to the database");
            }
        }
    }
}
