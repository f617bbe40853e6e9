/*
 * Holds the result of checking one database file: what kind of file it is, which data it holds,
 * which versions it has, and any error.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace RalnoVan.Model
{
    public sealed class DatabaseTestArgs
    {
        public DatabaseTestArgs(string file)
        {
            // Every check starts true and Error starts null; code in the same assembly records
            // results through the internal setters. DBVersion and HardwareVersion keep their
            // defaults until they are set.
            IsSqliteFile = true;
            IsWiSpyDatabase = true;
            IsNetworkDatabase = true;
            HasWiSpyData = true;
            HasNetworkData = true;
            IsDBVersionSupported = true;
            IsHardwareVersionSupported = true;
            Error = null;

            Database = file;
            StartSettingID = 0;
            // The dictionary starts empty, with StartSettingID at 0.
            SettingsDict = new Dictionary<int, string>();
        }

        public string Database { get; internal set; }
        public bool IsSqliteFile { get; internal set; }
        public bool IsWiSpyDatabase { get; internal set; }
        public bool IsNetworkDatabase { get; internal set; }
        public bool HasWiSpyData { get; internal set; }
        public bool HasNetworkData { get; internal set; }
        public Dictionary<int, string> SettingsDict { get; internal set; }
        public int StartSettingID { get; internal set; }
        public bool IsDBVersionSupported { get; internal set; }
        public string DBVersion { get; internal set; }
        public bool IsHardwareVersionSupported { get; internal set; }
        public HardwareVersion HardwareVersion { get; internal set; }
        public string Error;
    }
}
