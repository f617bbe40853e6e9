/*
 * Wraps one open SQLite connection and runs queries through a data adapter, leaving the rows of
 * the latest query in MyDataTable. The connection is opened in the constructor and stays open
 * until Dispose.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace RalnoVan.Model
{
    public sealed class DatabaseConnection : IDisposable
    {
        public DatabaseConnection(string database)
        {
            Initialize(database);
        }

        public DatabaseConnection()
        {
            // With no loaded file, the default database is used; either way the file is opened
            // right away.
            string user = FileManager.Instance.LoadedDatabaseFile;
            if (null == user)
                user = FileManager.Instance.DefaultDatabase;

            string name = user;
            Initialize(name);
        }

        public void Dispose()
        {
            Console.WriteLine(@"Disposing database connection");

            MyConnection.Close();
            // The table and the adapter exist only after RunSqlCommand has run, which is why they
            // are checked for null.
            if (null != MyDataTable)
                MyDataTable.Clear();

            if (null != MyDataAdapter)
                MyDataAdapter.Dispose();

            MyConnection.Dispose();
        }

        public int RunSqlCommand(StringBuilder sb, params object[] values)
        {
            string query = sb.ToString();
            // Each call replaces the adapter from the previous call, which is released first.
            MyDataAdapter?.Dispose();
            MyDataAdapter = new SQLiteDataAdapter(query, MyConnection);
            // Values are bound in order to the parameters @p0, @p1, ...
            for (int i = 0; i < values.Length; i++)
                MyDataAdapter.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
            // Fill returns the number of rows added to the table. Any exception gives -1, and
            // MyDataTable then holds the new table, not the previous query's rows.
            int rows;
            try
            {
                MyDataTable = new DataTable();
                rows = MyDataAdapter.Fill(MyDataTable);
            }
            catch (SQLiteException)
            {
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }

            return rows;
        }

        private SQLiteConnection MyConnection { get; set; }
        private SQLiteDataAdapter MyDataAdapter { get; set; }
        public DataTable MyDataTable { get; internal set; }

        private void Initialize(string database)
        {
            string conn = @"data source=" + database;
            MyConnection = new SQLiteConnection(conn);
            MyConnection.Open();
        }
    }
}
