// STAND-IN for Microsoft.Data.SqlClient.SqlDataReader (see SqlConnection.cs): it reads no rows,
// and only closes the connection it was given CommandBehavior.CloseConnection for.
using System.Data;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlDataReader : IDisposable
    {
        private readonly SqlConnection connection;
        private readonly CommandBehavior behavior;

        internal SqlDataReader(SqlConnection connection, CommandBehavior behavior)
        {
            this.connection = connection;
            this.behavior = behavior;
        }

        public void Dispose()
        {
            if ((behavior & CommandBehavior.CloseConnection) != 0)
                connection.Close();
        }
    }
}
