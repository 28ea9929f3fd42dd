/*
 * Wraps Microsoft.Data.SqlClient to run one SQL text per call, each on a fresh connection that is
 * opened and closed inside the call. Static overloads take the connection string explicitly, and
 * the instance overloads pass the one stored at construction. The reader variant differs: its
 * connection stays open and is closed when the caller disposes the returned reader.
 */
namespace Soldatec.Kram.DatabaseImport
{
    using Microsoft.Data.SqlClient;

    public class SqlHelper
    {
        private string defaultConnectionString;

        public SqlHelper(string defaultConnectionString)
        {
            this.defaultConnectionString = defaultConnectionString;
        }

        public SqlDataReader ExecuteReader(string sql)
        {
            return ExecuteReader(sql, defaultConnectionString);
        }

        public static SqlDataReader ExecuteReader(string sql, string connectionString)
        {
            using (SqlCommand cmd = new SqlCommand(sql))
            {
                // The connection is left outside a using block because the returned reader still
                // needs it; CloseConnection ties its closing to the reader's.
                SqlConnection conn = new SqlConnection(connectionString);
                cmd.Connection = conn;
                conn.Open();
                try
                {
                    return cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
                }
                catch
                {
                    // Without a reader nothing else would close the opened connection.
                    conn.Dispose();
                    throw;
                }
            }
        }

        public int ExecuteNonQuery(string sql)
        {
            return ExecuteNonQuery(sql, defaultConnectionString);
        }

        public static int ExecuteNonQuery(string sql, string connectionString, int? commandTimeout = null)
        {
            using (SqlCommand cmd = new SqlCommand(sql))
            {
                // With null, the command keeps its default timeout of 30 seconds; the bulk insert
                // passes the configured value.
                if (commandTimeout != null)
                    cmd.CommandTimeout = commandTimeout.Value;

                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    cmd.Connection = conn;
                    conn.Open();

                    int res = cmd.ExecuteNonQuery();

                    conn.Close();

                    return res;
                }
            }
        }

        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, defaultConnectionString);
        }

        public static object ExecuteScalar(string sql, string connectionString)
        {
            using (SqlCommand cmd = new SqlCommand(sql))
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    cmd.Connection = conn;
                    conn.Open();

                    // Gives the first column of the first row, or null when there is no row, which
                    // finnsDatabasen relies on.
                    var res = cmd.ExecuteScalar();

                    conn.Close();

                    return res;
                }
            }
        }
    }
}
