using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace RalnoVan.Model
{
    /// <summary>
    /// The sweeps of one settings set: loaded from the open recording, or handed in live from the
    /// analyser and written to the default database as they come.
    /// </summary>
    public sealed class IncomingSweepCollection
    {
        private static readonly IncomingSweepCollection _instance = new IncomingSweepCollection();

        private IncomingSweepCollection()
        {
            MySweepData = new List<SweepData>();
        }

        public static IncomingSweepCollection Instance
        {
            get { return _instance; }
        }

        public event EventHandler<IncomingDataEventArgs<SweepData>> IncomingDataEvent;

        public bool IsInitialized { get; private set; }

        public DeviceModel MyDeviceModel { get; private set; }

        public List<SweepData> MySweepData { get; private set; }

        public DateTime MyHeadTime
        {
            get { lock (MySweepData) return MySweepData.Count > 0 ? MySweepData[MySweepData.Count - 1].MyTimestamp : DateTime.Now; }
        }

        public DateTime MyTailTime
        {
            get { lock (MySweepData) return MySweepData.Count > 0 ? MySweepData[0].MyTimestamp : DateTime.Now; }
        }

        public TimeSpan MyTimeSpan
        {
            get { return MyHeadTime - MyTailTime; }
        }

        /// <summary>
        /// Loads the settings set with this ID and its sweeps from the database that
        /// DatabaseConnection picks (the loaded recording, else the default database).
        /// </summary>
        public void Load(int settingsId)
        {
            var sweeps = new List<SweepData>();
            DeviceModel model;
            using (var conn = new DatabaseConnection())
            {
                conn.RunSqlCommand(new StringBuilder("SELECT * FROM SweepSettings WHERE ID = @p0;"), settingsId);
                DataRow row = conn.MyDataTable.Rows[0];
                model = new DeviceModel((long)row["StartFrequencyKHz"] / 1000f, (long)row["EndFrequencyKHz"] / 1000f,
                    (int)(long)row["ReadingsPerSweep"], (HardwareVersion)(long)row["DeviceID"]);
                conn.RunSqlCommand(new StringBuilder("SELECT SerializedData FROM SweepAmpRowData WHERE SweepSettingsID = @p0 ORDER BY ID;"), settingsId);
                foreach (DataRow r in conn.MyDataTable.Rows)
                    sweeps.Add(SweepData.Deserialize((byte[])r["SerializedData"]));
            }
            lock (MySweepData)
            {
                MySweepData.Clear();
                MySweepData.AddRange(sweeps);
                MyDeviceModel = model;
                IsInitialized = true;
            }
            RaiseIncomingData(sweeps);
        }

        public void FullClear()
        {
            lock (MySweepData)
            {
                MySweepData.Clear();
                IsInitialized = false;
            }
        }

        /// <summary>
        /// The reading index nearest to a frequency, e.g. 2441.75 MHz on 2400-2483.5 MHz with 335
        /// readings is 167.
        /// </summary>
        public int MhzToFreqPt(float mhz)
        {
            float step = (MyDeviceModel.MyMaxFrequencyMhz - MyDeviceModel.MyMinFrequencyMhz) / (MyDeviceModel.MyReadingsPerSweep - 1);
            return (int)Math.Round((mhz - MyDeviceModel.MyMinFrequencyMhz) / step);
        }

        public float FreqPtToMhz(int freqPt)
        {
            float step = (MyDeviceModel.MyMaxFrequencyMhz - MyDeviceModel.MyMinFrequencyMhz) / (MyDeviceModel.MyReadingsPerSweep - 1);
            return MyDeviceModel.MyMinFrequencyMhz + freqPt * step;
        }

        private void RaiseIncomingData(List<SweepData> sweeps)
        {
            var handler = IncomingDataEvent;
            if (handler != null)
                handler(this, new IncomingDataEventArgs<SweepData>(sweeps));
        }
    }
}
