/*
 * Holds the sweeps of one settings set as a process-wide singleton, either read from the database
 * by Load or collected live. Start inserts a SweepSettings row into the default database and keeps
 * that connection open, and each Add then appends a sweep and writes its serialized form under
 * that row's ID. Load, Start, Add, FullClear and the time properties lock MySweepData, and events
 * are raised only after that lock is released. FullClear empties the list and closes the live
 * connection, but the device model stays from the last Load or Start and keeps driving the
 * reading-to-frequency conversions.
 */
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
        /// <summary>
        /// Opened by Start and kept until FullClear; Add writes through it, so Add needs Start to
        /// have run first.
        /// </summary>
        private DatabaseConnection _liveConnection;
        /// <summary>
        /// Row ID of the SweepSettings row made by the latest Start; each sweep row written by Add
        /// points to it.
        /// </summary>
        private long _liveSettingsId;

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
            // The newest sweep's time, since sweeps are appended in arrival order; with no sweeps
            // both this and MyTailTime fall back to the current time, so MyTimeSpan is about zero.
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
            // Rows are read into locals first and swapped in under the lock, so readers never see
            // a half-loaded list.
            var sweeps = new List<SweepData>();
            DeviceModel model;
            using (var conn = new DatabaseConnection())
            {
                conn.RunSqlCommand(new StringBuilder("SELECT * FROM SweepSettings WHERE ID = @p0;"), settingsId);
                DataRow row = conn.MyDataTable.Rows[0];
                // Frequencies are stored in kHz, and dividing by 1000 gives MHz, e.g. 2400000
                // becomes 2400.
                model = new DeviceModel((long)row["StartFrequencyKHz"] / 1000f, (long)row["EndFrequencyKHz"] / 1000f,
                    (int)(long)row["ReadingsPerSweep"], (HardwareVersion)(long)row["DeviceID"]);
                // Ordering by ID returns the sweeps in the order Add wrote them.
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
            // Handlers get every loaded sweep in one batch.
            RaiseIncomingData(sweeps);
        }

        /// <summary>
        /// Starts a live settings set: a SweepSettings row in the default database, to which the
        /// sweeps handed to Add are written.
        /// </summary>
        public void Start(ISweepSettings settings, HardwareVersion hardwareVersion)
        {
            lock (MySweepData)
            {
                if (_liveConnection == null)
                    _liveConnection = new DatabaseConnection(FileManager.Instance.DefaultDatabase);
                // Seconds since 1970-01-01 in UTC, stored as the settings row's timestamp.
                long unixSeconds = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                // The insert and last_insert_rowid run as one command, so the new row's ID comes
                // back as the result table's only row; Hz are rounded to whole kHz, e.g.
                // 2400000000 Hz is stored as 2400000.
                _liveConnection.RunSqlCommand(new StringBuilder("INSERT INTO SweepSettings (Timestamp, StartFrequencyKHz, EndFrequencyKHz, StepFrequencyKHz, ReadingsPerSweep, DeviceID) VALUES (@p0, @p1, @p2, @p3, @p4, @p5); SELECT last_insert_rowid() AS ID;"),
                    unixSeconds, (long)Math.Round(settings.MyStartFrequencyHz / 1000f), (long)Math.Round(settings.MyStopFrequencyHz / 1000f),
                    (long)Math.Round(settings.MyStepSizeHz / 1000f), (long)settings.MyReadingsPerSweep, (long)hardwareVersion);
                _liveSettingsId = (long)_liveConnection.MyDataTable.Rows[0]["ID"];
                // A new set starts empty, and no event is raised here.
                MySweepData.Clear();
                // Hz divided by 1e6 gives the MHz that the frequency conversions below work in.
                MyDeviceModel = new DeviceModel(settings.MyStartFrequencyHz / 1e6f, settings.MyStopFrequencyHz / 1e6f, (int)settings.MyReadingsPerSweep, hardwareVersion);
                IsInitialized = true;
            }
        }

        public void Add(SweepData sweep)
        {
            lock (MySweepData)
            {
                MySweepData.Add(sweep);
                _liveConnection.RunSqlCommand(new StringBuilder("INSERT INTO SweepAmpRowData (SweepSettingsID, SerializedData) VALUES (@p0, @p1);"), _liveSettingsId, sweep.Serialize());
            }
            // Handlers get only the new sweep, after the lock is released.
            RaiseIncomingData(new List<SweepData> { sweep });
        }

        public void FullClear()
        {
            lock (MySweepData)
            {
                MySweepData.Clear();
                IsInitialized = false;
                // Disposing and nulling the connection makes the next Start open a fresh one on
                // the default database.
                if (_liveConnection != null)
                    _liveConnection.Dispose();
                _liveConnection = null;
            }
        }

        /// <summary>
        /// The reading index nearest to a frequency, e.g. 2441.75 MHz on 2400-2483.5 MHz with 335
        /// readings is 167.
        /// </summary>
        public int MhzToFreqPt(float mhz)
        {
            return (int)Math.Round((mhz - MyDeviceModel.MyMinFrequencyMhz) / StepMhz);
        }

        public float FreqPtToMhz(int freqPt)
        {
            // The inverse of MhzToFreqPt: with a 0.25 MHz step from 2400 MHz, point 10 is 2402.5
            // MHz.
            return MyDeviceModel.MyMinFrequencyMhz + freqPt * StepMhz;
        }

        private float StepMhz
        {
            // The span divided by the gaps between readings, e.g. (2483.5 - 2400) / 334 = 0.25
            // MHz.
            get { return (MyDeviceModel.MyMaxFrequencyMhz - MyDeviceModel.MyMinFrequencyMhz) / (MyDeviceModel.MyReadingsPerSweep - 1); }
        }

        private void RaiseIncomingData(List<SweepData> sweeps)
        {
            // Copying the delegate first means a handler that unsubscribes in between cannot leave
            // a null to be called.
            var handler = IncomingDataEvent;
            if (handler != null)
                handler(this, new IncomingDataEventArgs<SweepData>(sweeps));
        }
    }
}
