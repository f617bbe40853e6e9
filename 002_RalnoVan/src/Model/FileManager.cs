/*
 * Manages a single scratch .sqlite database in the temp directory. On first access to Instance,
 * the manager picks a random file name, deletes any file already at that path and runs one schema
 * script that creates the sweep settings, sweep row and version tables plus indexes.
 * ReInitializeDefaultDatabase clears the in-memory collections, drops the tables and reruns the
 * same script. TestDatabaseFile checks another file's version, sweep settings, hardware version
 * and network table in turn, recording flags and an error text in the DatabaseTestArgs it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data;

namespace RalnoVan.Model {
    public sealed class FileManager {
        /// <summary>
        /// Counts constructions inside Instance; a second one raises an exception instead of
        /// building another manager.
        /// </summary>
        private static int _instanceCount;
        private static FileManager _instance;
        private string _defaultPath;
        /// <summary>
        /// The random name is fixed per manager; DefaultDatabase joins it to DefaultPath on every
        /// read.
        /// </summary>
        private readonly string _defaultDatabase = Path.GetRandomFileName() + ".sqlite";
        private string _loadedDatabase;
        /// <summary>
        /// Holds the last DatabaseTestArgs from a TestDatabaseFile call that finished without an
        /// early return or an exception.
        /// </summary>
        private DatabaseTestArgs _currentDbTestArgs;

        private FileManager() {
            // DefaultPath must be set before DefaultDatabase is read. Any existing file is deleted
            // because the schema script's CREATE TABLE statements would fail on existing tables.
            DefaultPath = Path.GetTempPath();
            if (File.Exists(DefaultDatabase))
            {
                File.Delete(DefaultDatabase);
            }
            InitializeDatabase();
        }

        #region Properties
        public static FileManager Instance {
            get {
                // Creation runs under a lock on the type, so concurrent first calls build one
                // manager. If the constructor throws, _instance stays null, and the next access
                // throws the multiple-instances exception instead of retrying.
                lock (typeof (FileManager)) {
                    if (_instance == null) {
                        _instanceCount++;
                        if (_instanceCount > 1) {
                            throw new Exception("Creating multiple instances of FileManager, use Instance Property.");
                        }
                        _instance = new FileManager();
                    }
                    return _instance;
                }
            }
        }

        public string DefaultPath {
            get {
                return _defaultPath;
            }
            set {
                if (value == null)
                {
                    _defaultPath = String.Empty;
                    return;
                }
                // Null becomes an empty string, which leaves DefaultDatabase as a bare file name.
                // A missing trailing separator is added, so the file name can be appended
                // directly.
                string newPath = value;
                if (!newPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    newPath += Path.DirectorySeparatorChar;
                _defaultPath = newPath;
            }
        }

        public string DefaultDatabase {
            get {
                // Recomputed on each read, so changing DefaultPath later points every use at a new
                // location while the file created earlier stays where it was.
                return DefaultPath + _defaultDatabase;
            }
        }

        public string LoadedDatabaseFile {
            get {
                return _loadedDatabase;
            }
            set {
                _loadedDatabase = value;
            }
        }

        public DatabaseTestArgs MyCurrentDatabaseTestArgs {
            get {
                return _currentDbTestArgs;
            }

            set {
              _currentDbTestArgs = value;  
            }
        }
        #endregion

        #region Public Methods
        private void InitializeDatabase()
        {
            // The whole schema is one batch of statements run in a single RunSqlCommand call. Its
            // CREATE statements have no IF NOT EXISTS, so callers first delete the file or drop
            // the tables.
            StringBuilder sql = new StringBuilder();
            // Create the Sweep Settings table
            sql.Append("CREATE TABLE SweepSettings (");
            sql.Append("ID INTEGER PRIMARY KEY AUTOINCREMENT, ");               //column 0
            sql.Append("Timestamp INTEGER NOT NULL DEFAULT 0, ");               //column 1, seconds since 1/1/1970
            sql.Append("StartFrequencyKHz INTEGER NOT NULL DEFAULT 0, ");       //column 2
            sql.Append("EndFrequencyKHz INTEGER NOT NULL DEFAULT 0, ");         //column 3
            sql.Append("StepFrequencyKHz INTEGER NOT NULL DEFAULT 0, ");        //column 4
            sql.Append("ReadingsPerSweep INTEGER NOT NULL DEFAULT 0, ");        //column 5
            sql.Append("Location TEXT, ");                                      //column 6
            sql.Append("Notes TEXT, ");                                         //column 7
            sql.Append("Latitude REAL, ");                                      //column 8
            sql.Append("Longitude REAL, ");                                     //column 9
            sql.Append("DeviceID INTEGER NOT NULL DEFAULT 0,");                 //column 10
            sql.Append("Gain INTEGER NOT NULL DEFAULT 0,");                     //column 11
            sql.Append("AttenuationDB INTEGER NOT NULL DEFAULT 0,");            //column 12
            sql.Append("RbwKHz INTEGER NOT NULL DEFAULT 0);");                  //column 13

            // Used to speed up queries on teh Sweep Settings table
            sql.Append("CREATE INDEX IndexSweepSettings_Timestamp ON SweepSettings (Timestamp);");
            sql.Append("CREATE INDEX IndexSweepSettings_StartFrequencyKHz ON SweepSettings (StartFrequencyKHz);");
            sql.Append("CREATE INDEX IndexSweepSettings_EndFrequencyKHz ON SweepSettings (EndFrequencyKHz);");
            sql.Append("CREATE INDEX IndexSweepSettings_DeviceID ON SweepSettings (DeviceID);");
            sql.Append("CREATE INDEX IndexSweepSettings_Gain ON SweepSettings (Gain);");
            sql.Append("CREATE INDEX IndexSweepSettings_AttenuationDB ON SweepSettings (AttenuationDB);");
            sql.Append("CREATE INDEX IndexSweepSettings_RbwKHz ON SweepSettings (RbwKHz);");
            
            // Create the Sweep Rows table
            sql.Append("CREATE TABLE SweepAmpRowData (");
            sql.Append("ID INTEGER PRIMARY KEY AUTOINCREMENT, ");               // column 0
            sql.Append("SweepSettingsID INTEGER NOT NULL DEFAULT 0, ");         // column 1
            sql.Append("SerializedData BLOB);");                                // column 2

            // create version number table
            sql.Append("CREATE TABLE Version (");
            sql.Append("ID INTEGER PRIMARY KEY UNIQUE, ");
            sql.Append("VersionString TEXT);");
            // The Version row always has ID 1, the key TestDatabaseFile reads back; the DBVersion
            // setting is placed between single quotes in the SQL text.
            sql.Append("INSERT INTO Version (ID, VersionString) VALUES (1,'");
            sql.Append(Properties.Settings.Default.DBVersion);
            sql.Append("');");
 
            // The connection is disposed in finally even when the script throws.
            DatabaseConnection conn = new DatabaseConnection(DefaultDatabase);
            try {
                int result = conn.RunSqlCommand(sql);
            }
            finally {
                conn.Dispose();
            }

        }

        public void ReInitializeDefaultDatabase()
        {
            //Make sure we don't have any connections open to the database we are about to delete.
            IncomingSweepCollection.Instance.FullClear();
            IncomingNetworkDataCollection.Instance.FullClear();
            //so we can delete and re-initialize the db file.

            StringBuilder sql1 = new StringBuilder();
            // Every table InitializeDatabase creates is dropped, so its script can create them all
            // again; the network log goes too, so no data of the old session is left.
            sql1.Append("DROP TABLE SweepAmpRowData; DROP TABLE SweepSettings; DROP TABLE Version; DROP TABLE IF EXISTS NetData;");
            DatabaseConnection conn = new DatabaseConnection(DefaultDatabase);
            try
            {
                int result = conn.RunSqlCommand(sql1);
                
            }
            finally
            {
                conn.Dispose();
            }
            // Recreates the tables with the same script the constructor uses, so the rebuilt file
            // matches a freshly created one, including the Version row.
            InitializeDatabase();
            LoadedDatabaseFile = null;

        }

        public DatabaseTestArgs TestDatabaseFile(string database)
        {
            DatabaseTestArgs args = new DatabaseTestArgs(database);
            StringBuilder sql = new StringBuilder();
            try
            {
                using (DatabaseConnection conn = new DatabaseConnection(database))
                {
                    //first make sure it has the right version number. Can't import anything that old.
                    sql = new StringBuilder("Select VersionString from Version Where ID = 1;");
                    // Rows[0] throws if Version has no row with ID 1. Any failure here falls to
                    // the outer catch, which marks the file as not a valid data file.
                    int result = conn.RunSqlCommand(sql);
                    object obj = conn.MyDataTable.Rows[0]["VersionString"];
                    args.DBVersion = obj.ToString();
                    // The version text is parsed as a double and compared with
                    // MinDBVersionSupported; for example, 1.5 against 2.0 fails. A file that is
                    // too old returns without becoming the current args.
                    double dbVerActual = Convert.ToDouble(obj.ToString());
                    double dbVerMin = Properties.Settings.Default.MinDBVersionSupported;
                    if (dbVerActual < dbVerMin)
                    {
                        args.IsDBVersionSupported = false;
                        args.Error = "Unsupported Database Version."; 
                        return args;
                    }

                    //Make sure it is a wi-spy database
                    sql = new StringBuilder("SELECT ID FROM SweepSettings LIMIT 1;");
                    try
                    {
                        result = conn.RunSqlCommand(sql);
                    }
                    catch (Exception)
                    {
                        // A failing query only clears IsWiSpyDatabase; checking continues with the
                        // row count below.
                        args.IsWiSpyDatabase = false;
                    }
                    
                    //make sure it has some rows of data in it.
                    int rows = conn.MyDataTable.Rows.Count;
                    if (rows == 0)
                    {
                        args.HasWiSpyData = false;
                        args.Error = "Database file does not contain any sweep data. No data to import.";
                        return args;
                    }

                    //Retrieve the Sweep Settings table, put item in dictionary
                    //We need StartSettingID to populate datagridview with sweep settings anyway, so grab all three pieces here.
                    //key is ID, values used later for Filter presets             
                    sql = new StringBuilder("SELECT * from SweepSettings;");
                    result = conn.RunSqlCommand(sql);
                    // The cast shows that ID arrives as Int64. The first row's ID becomes
                    // StartSettingID, and the full row set feeds GetSettingsDict.
                    args.StartSettingID = (int)((Int64)conn.MyDataTable.Rows[0]["ID"]);
                    args.SettingsDict = GetSettingsDict(conn.MyDataTable.Rows);
                    // Enum.Parse accepts the DeviceID text as either an enum name or a number;
                    // text it cannot map throws into the outer catch. Only None and Chan33 are
                    // supported. An unsupported value sets the flag and error text but does not
                    // return, so the network checks still run.
                    obj = conn.MyDataTable.Rows[0]["DeviceID"];


                    //Get the hardware version number to only allow spy and analyzer imports
                    HardwareVersion hw = (HardwareVersion) Enum.Parse(typeof(HardwareVersion), obj.ToString());
                    args.HardwareVersion = hw;
                    if ((HardwareVersion.None != hw) && (HardwareVersion.Chan33 != hw)) 
                    {
                        args.IsHardwareVersionSupported = false;
                        args.Error = "Unsupported Device Hardware Version";
                    } 

                    //Retrieve the Network Data table.
                    sql = new StringBuilder("SELECT ID FROM NetData LIMIT 1;");
                    // NetData is optional. A failing query clears IsNetworkDatabase and an empty
                    // result clears HasNetworkData, but neither ends the test.
                    try
                    {
                        result = conn.RunSqlCommand(sql);
                    }
                    catch (Exception)
                    {
                        args.IsNetworkDatabase = false;
                    }

                    rows = conn.MyDataTable.Rows.Count;
                    if (rows == 0)
                    {
                        args.HasNetworkData = false; 
                        //Do not return here yet. Next, the spectrum amp data will be checked if this file isn't just network data only.
                    }
                }
            }
            catch (Exception)
            {
                // Any exception above, from opening the file to a failed cast, ends up here.
                args.IsSqliteFile = false;
                args.Error = "This file is not a valid Wi-Spy data file type.";
                return args;
            }
            // Only a test that reaches this point is stored as the current args.
            _currentDbTestArgs = args;
            return args;
        }

        private Dictionary<int, string> GetSettingsDict(DataRowCollection dataRowCollection)
        {
            Dictionary<int, string> settingsFound = new Dictionary<int, string>();
            foreach (DataRow row in dataRowCollection)
            {
                //The list seen in the UI should show all sweep settings sets in the database file
                long timeStamp = (long)row["Timestamp"];
                // Timestamp holds seconds since 1970 and is cast to int before the TimeSpan is
                // built.
                DateTime initTimestamp = new DateTime(1970, 1, 1) + new TimeSpan(0, 0, 0, (int)timeStamp);
                // Column lookups on a DataRow ignore case, so StartFrequencyKhz finds the
                // StartFrequencyKHz column.
                long minHz = (long)row["StartFrequencyKhz"];
                long maxHz_rounded_step_size = (long)row["EndFrequencyKhz"];
                long stepSize = (long)row["StepFrequencyKhz"];
                long ID = (long)row["ID"];
                float minMhz = minHz / 1000.0f;
                float maxMhz_actual = maxHz_rounded_step_size / 1000.0f;

                // Frequencies are kHz divided by 1000 and truncated to whole MHz. For example,
                // 2400000 and 2483500 kHz give "2400 - 2483MHz @ " followed by the timestamp's
                // short time.
                string value = (int)minMhz + " - " + (int)(maxMhz_actual) + "MHz @ " + initTimestamp.ToShortTimeString();
                // Keys come from the ID primary key, so no two rows share one.
                settingsFound.Add((int)ID, value);
            }
            return settingsFound;
        }
        #endregion Public Methods
    }
}
