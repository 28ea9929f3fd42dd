// STAND-IN for Microsoft.Data.SqlClient.SqlCommand (see SqlConnection.cs). It answers the
// database-exists query from the database folders, creates a folder for CREATE DATABASE
// (refusing an existing name), checks that the data and format files of a BULK INSERT exist and
// counts the data file's rows; every statement is recorded in the connection's database folder.
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Data.SqlClient
{
    public sealed class SqlCommand : IDisposable
    {
        private static readonly Regex DatabaseExists = new Regex(
            @"^\s*select\s+name\s+from\s+master\.\.sysdatabases\s+where\s+name\s*=\s*'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex CreateDatabase = new Regex(
            @"^\s*create\s+database\s+\[((?:[^\]]|\]\])*)\]\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex BulkInsert = new Regex(
            @"^\s*bulk\s+insert\s+\[(?:[^\]]|\]\])*\]\s+from\s+'((?:[^']|'')*)'\s+with\s*\(.*formatfile\s*=\s*'((?:[^']|'')*)'.*\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly string commandText;

        public SqlCommand(string cmdText)
        {
            commandText = cmdText;
        }

        public SqlConnection Connection { get; set; }

        public int CommandTimeout { get; set; } = 30;

        /// <summary>
        /// Unlike the real command, which sends any text to SQL Server, only a bracketed CREATE
        /// DATABASE or a BULK INSERT naming a FORMATFILE acts here. Anything else is just recorded
        /// and gives -1.
        /// </summary>
        public int ExecuteNonQuery()
        {
            Record();
            var create = CreateDatabase.Match(commandText);
            if (create.Success)
            {
                var name = create.Groups[1].Value.Replace("]]", "]");
                if (Directory.Exists(Connection.DatabaseFolder(name)))
                    throw new SqlException("CREATE DATABASE refused: '" + name + "' exists.");
                Directory.CreateDirectory(Connection.DatabaseFolder(name));
                return -1;
            }
            var bulk = BulkInsert.Match(commandText);
            if (bulk.Success)
            {
                var dataFile = bulk.Groups[1].Value.Replace("''", "'");
                var formatFile = bulk.Groups[2].Value.Replace("''", "'");
                foreach (var file in new[] { dataFile, formatFile })
                {
                    if (!File.Exists(file))
                        throw new SqlException("BULK INSERT refused: no file '" + file + "'.");
                }
                // The rows affected are the data file's line count, whatever the format file says.
                return File.ReadLines(dataFile).Count();
            }
            return -1;
        }

        /// <summary>
        /// Gives null for any query except the sysdatabases name lookup.
        /// </summary>
        public object ExecuteScalar()
        {
            return Query().Select(row => row[0]).FirstOrDefault();
        }

        public SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            Record();
            return new SqlDataReader(Connection, behavior);
        }

        public void Dispose()
        {
        }

        private IEnumerable<object[]> Query()
        {
            Record();
            var exists = DatabaseExists.Match(commandText);
            if (!exists.Success)
                yield break;
            var name = exists.Groups[1].Value.Replace("''", "'");
            if (Directory.Exists(Connection.DatabaseFolder(name)))
                yield return new object[] { name };
        }

        private void Record()
        {
            if (Connection == null || !Connection.IsOpen)
                throw new InvalidOperationException("The command needs an open connection.");
            File.AppendAllText(Path.Combine(Connection.DatabaseFolder(Connection.Database), "statements.sql"),
                commandText + "\nGO\n", new UTF8Encoding(false));
        }
    }
}
