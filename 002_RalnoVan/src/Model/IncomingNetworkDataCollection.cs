using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using RalnoVan.Model.WiFi;

namespace RalnoVan.Model
{
    /// <summary>
    /// The network scan results: loaded from the recording's NetData table where it has one, or
    /// added as scans come in.
    /// </summary>
    public sealed class IncomingNetworkDataCollection : List<NetworkData>
    {
        private static readonly IncomingNetworkDataCollection _instance = new IncomingNetworkDataCollection();

        private IncomingNetworkDataCollection()
        {
        }

        public static IncomingNetworkDataCollection Instance
        {
            get { return _instance; }
        }

        public event EventHandler<EventArgs> IncomingDataEvent;

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Loads every NetData row of the database that DatabaseConnection picks; a database without
        /// the table leaves the collection empty and uninitialised.
        /// </summary>
        public void Load()
        {
            var records = new List<NetworkData>();
            using (var conn = new DatabaseConnection())
            {
                if (conn.RunSqlCommand(new StringBuilder("SELECT * FROM NetData ORDER BY Timestamp;")) < 0)
                    return;
                foreach (DataRow r in conn.MyDataTable.Rows)
                    records.Add(new NetworkData(new DateTime((long)r["Timestamp"]), new MacAddress((long)r["Mac"]), (string)r["Ssid"],
                        (uint)(long)r["Channel"], (int)(long)r["Rssi"], (string)r["Privacy"]));
            }
            lock (this)
            {
                Clear();
                AddRange(records);
                IsInitialized = true;
            }
            RaiseIncomingData();
        }

        public void Add(IEnumerable<NetworkData> records)
        {
            lock (this)
            {
                AddRange(records);
                IsInitialized = true;
            }
            RaiseIncomingData();
        }

        public void FullClear()
        {
            lock (this)
            {
                Clear();
                IsInitialized = false;
            }
        }

        private void RaiseIncomingData()
        {
            var handler = IncomingDataEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
