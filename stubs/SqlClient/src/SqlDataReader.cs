// STAND-IN for Microsoft.Data.SqlClient.SqlDataReader (see SqlConnection.cs): the rows of one
// query result.
using System.Data;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlDataReader : IDisposable
    {
        private readonly IEnumerator<object[]> rows;
        private readonly SqlConnection connection;
        private readonly CommandBehavior behavior;

        internal SqlDataReader(IEnumerable<object[]> rows, SqlConnection connection, CommandBehavior behavior)
        {
            this.rows = rows.GetEnumerator();
            this.connection = connection;
            this.behavior = behavior;
        }

        public object this[int ordinal] => rows.Current[ordinal];

        public bool Read() => rows.MoveNext();

        public void Dispose()
        {
            if ((behavior & CommandBehavior.CloseConnection) != 0)
                connection.Close();
        }
    }
}
