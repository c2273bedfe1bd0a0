using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using CommonData;
using Microsoft.Data.Sqlite;
using SqlServerStandIn;

namespace SystemDao.Tests
{
    /// <summary>
    /// Each test gets the SQL Server stand-in in-process on a free loopback port, with a fresh
    /// database made from sql/schema.sql; the DAOs reach it through a connection string.
    /// </summary>
    public abstract class DbTest : IDisposable
    {
        private readonly string dbFile = Path.Combine(Path.GetTempPath(), "systemdao-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly StandInServer server;

        protected readonly string ConnStr;

        protected DbTest()
        {
            server = new StandInServer(0, dbFile);
            server.RunScript(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            server.Start();
            ConnStr = "Data Source=127.0.0.1," + server.Port + ";User ID=sa;Password=x";
        }

        public void Dispose()
        {
            server.Dispose();
            SqlConnection.ClearAllPools();
            File.Delete(dbFile);
        }

        /// <summary>
        /// WorkParameters from name, value pairs.
        /// </summary>
        protected static WorkParameters P(params string[] pairs)
        {
            WorkParameters param = new WorkParameters();
            for (int i = 0; i < pairs.Length; i += 2) param.SetParam(pairs[i], pairs[i + 1]);
            return param;
        }

        /// <summary>
        /// The values of one column of a table, in row order.
        /// </summary>
        protected static string[] Col(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => r[column] as string).ToArray();
        }

        /// <summary>
        /// Inserts a test row into a table that has no DAO, with a parameterised command on the
        /// stand-in's database file.
        /// </summary>
        protected void Insert(string table, params string[] pairs)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + dbFile + ";Pooling=False"))
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                conn.Open();
                string[] columns = Enumerable.Range(0, pairs.Length / 2).Select(i => pairs[2 * i]).ToArray();
                cmd.CommandText = "INSERT INTO [" + table + "] ([" + string.Join("],[", columns) + "]) VALUES (" + string.Join(",", columns.Select((c, i) => "@p" + i)) + ")";
                for (int i = 0; i < columns.Length; i++) cmd.Parameters.AddWithValue("@p" + i, pairs[2 * i + 1]);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
