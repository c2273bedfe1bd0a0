using System.Data;
using System.Data.SqlClient;

namespace CommonData
{
    /// <summary>
    /// Runs T-SQL text on SQL Server, one connection for each call.
    /// </summary>
    public class DataBaseManager
    {
        private readonly string connectionString;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="SqlConnectStr">连接字符串</param>
        public DataBaseManager(string SqlConnectStr)
        {
            connectionString = SqlConnectStr;
        }

        /// <summary>
        /// Runs a query batch.
        /// </summary>
        /// <param name="sql">T-SQL text</param>
        /// <returns>one table for each result set of the batch</returns>
        public DataSet ExecuteDataSet(string sql)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlDataAdapter adapter = new SqlDataAdapter(sql, conn))
            {
                adapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// Runs a batch that changes data.
        /// </summary>
        /// <param name="sql">T-SQL text</param>
        /// <returns>the rows affected</returns>
        public int ExecuteNonQuery(string sql)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
