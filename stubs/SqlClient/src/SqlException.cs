// STAND-IN for Microsoft.Data.SqlClient.SqlException (see SqlConnection.cs).
using System.Data.Common;

namespace Microsoft.Data.SqlClient
{
    /// <summary>
    /// Only a message here. The real class also carries Number and Errors.
    /// </summary>
    public sealed class SqlException : DbException
    {
        internal SqlException(string message)
            : base(message)
        {
        }
    }
}
