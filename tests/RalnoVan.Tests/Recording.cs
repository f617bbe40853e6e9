/*
 * Creates throwaway SQLite recordings for the tests. Parameters choose the version string,
 * settings sets, sweeps per set, device ID, network rows, a repeated signal and a flat level. Each
 * set s starts 10 minutes and 2000 kHz after the one before, and its sweeps are one second apart.
 * Tables are created first and rows inserted after, all through Run, which binds its values to
 * @p0, @p1 and so on in order.
 */
using System;
using System.Data.SQLite;
using System.IO;

namespace RalnoVan.Tests
{
    /// <summary>
    /// Writes recordings in the schema FileManager creates: settings sets, and sweeps stored as
    /// 8 bytes of little-endian ticks followed by one byte per reading; a flat level above 0 gives
    /// every reading that level.
    /// </summary>
    static class Recording
    {
        /// <summary>
        /// Base time for every timestamp written: settings rows, sweeps and network rows.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2026, 1, 5, 10, 0, 0);

        public static string Write(string version = "1.0", int sets = 1, int sweeps = 20, int deviceId = 0, bool netData = false, bool signal = false, int flat = 0)
        {
            // A fresh random name on each call keeps recordings apart.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sqlite");
            using (var c = new SQLiteConnection("data source=" + path))
            {
                c.Open();
                Run(c, "CREATE TABLE SweepSettings (ID INTEGER PRIMARY KEY AUTOINCREMENT, Timestamp INTEGER NOT NULL DEFAULT 0, StartFrequencyKHz INTEGER NOT NULL DEFAULT 0, EndFrequencyKHz INTEGER NOT NULL DEFAULT 0, StepFrequencyKHz INTEGER NOT NULL DEFAULT 0, ReadingsPerSweep INTEGER NOT NULL DEFAULT 0, Location TEXT, Notes TEXT, Latitude REAL, Longitude REAL, DeviceID INTEGER NOT NULL DEFAULT 0, Gain INTEGER NOT NULL DEFAULT 0, AttenuationDB INTEGER NOT NULL DEFAULT 0, RbwKHz INTEGER NOT NULL DEFAULT 0);" +
                       "CREATE TABLE SweepAmpRowData (ID INTEGER PRIMARY KEY AUTOINCREMENT, SweepSettingsID INTEGER NOT NULL DEFAULT 0, SerializedData BLOB);" +
                       "CREATE TABLE Version (ID INTEGER PRIMARY KEY UNIQUE, VersionString TEXT);");
                Run(c, "INSERT INTO Version VALUES (1, @p0);", version);
                for (int s = 0; s < sets; s++)
                {
                    // Settings timestamps are Unix seconds, while sweep blobs and NetData rows
                    // hold .NET ticks.
                    long unix = (long)(Start.AddMinutes(10 * s) - new DateTime(1970, 1, 1)).TotalSeconds;
                    int start = 2400000 + 2000 * s;
                    // A step of 250 kHz with 335 readings covers start to start + 83500 kHz: 83500
                    // / 250 = 334 steps, giving 335 points.
                    Run(c, "INSERT INTO SweepSettings (Timestamp, StartFrequencyKHz, EndFrequencyKHz, StepFrequencyKHz, ReadingsPerSweep, DeviceID) VALUES (@p0, @p1, @p2, 250, 335, @p3);",
                        unix, start, start + 83500, deviceId);
                    for (int k = 0; k < sweeps; k++)
                    {
                        byte[] blob = new byte[8 + 335];
                        // Sweep k of set s is stamped Start + 10 min × s + k seconds.
                        BitConverter.GetBytes(Start.AddMinutes(10 * s).AddSeconds(k).Ticks).CopyTo(blob, 0);
                        // Without flat, byte i is 68 + i % 5 + s, which is 68 to 72 in set 1. With
                        // signal, every third sweep from k = 0 adds 60 to bytes 117 to 195. Those
                        // are readings 109 to 187, about 2427 to 2447 MHz, and they lift the peak
                        // to 72 + 60 = 132.
                        for (int i = 8; i < blob.Length; i++)
                            blob[i] = (byte)(flat > 0 ? flat : 68 + (i % 5) + s + (signal && k % 3 == 0 && i > 116 && i < 196 ? 60 : 0));
                        // AUTOINCREMENT IDs start at 1 in an empty table, so set s is row s + 1 of
                        // SweepSettings.
                        Run(c, "INSERT INTO SweepAmpRowData (SweepSettingsID, SerializedData) VALUES (@p0, @p1);", s + 1, blob);
                    }
                }
                if (netData)
                {
                    // Created only on request: two sightings of MAC 17, 30 s apart.
                    Run(c, "CREATE TABLE NetData (ID INTEGER PRIMARY KEY AUTOINCREMENT, Timestamp INTEGER, Mac INTEGER, Ssid TEXT, Channel INTEGER, Rssi INTEGER, Privacy TEXT);");
                    Run(c, "INSERT INTO NetData (Timestamp, Mac, Ssid, Channel, Rssi, Privacy) VALUES (@p0, 17, 'home', 6, -55, 'WPA2');", Start.Ticks);
                    Run(c, "INSERT INTO NetData (Timestamp, Mac, Ssid, Channel, Rssi, Privacy) VALUES (@p0, 17, 'home', 6, -57, 'WPA2');", Start.AddSeconds(30).Ticks);
                }
            }
            return path;
        }

        static void Run(SQLiteConnection c, string sql, params object[] values)
        {
            using (var cmd = new SQLiteCommand(sql, c))
            {
                // Each value is bound to the @pN placeholder that matches its position.
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
