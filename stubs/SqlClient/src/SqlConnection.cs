// STAND-IN for Microsoft.Data.SqlClient (the real client needs a Windows-only native DLL and a
// SQL Server, neither of which runs here). Only the members the delivery database import uses.
// The "server" is a directory named by "Data Source" in the connection string; each database is
// a folder in it ("Database" or "Initial Catalog", default master). Every statement sent is
// appended to statements.sql in its database's folder, each followed by a line "GO".
using System.Data.Common;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        public SqlConnection(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            ServerDirectory = builder.TryGetValue("Data Source", out var server) ? (string)server : null;
            Database = builder.TryGetValue("Database", out var database) || builder.TryGetValue("Initial Catalog", out database)
                ? (string)database
                : "master";
        }

        internal string ServerDirectory { get; }

        internal string Database { get; }

        internal bool IsOpen { get; private set; }

        internal string DatabaseFolder(string database) => Path.Combine(ServerDirectory, database);

        public void Open()
        {
            if (string.IsNullOrEmpty(ServerDirectory) || !Directory.Exists(ServerDirectory))
                throw new SqlException("Connection refused: no server folder '" + ServerDirectory + "'.");
            if (Database.Equals("master", StringComparison.OrdinalIgnoreCase))
                Directory.CreateDirectory(DatabaseFolder(Database));
            else if (!Directory.Exists(DatabaseFolder(Database)))
                throw new SqlException("Connection refused: no database '" + Database + "'.");
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
