/*
 * Runs the SQL steps of the import: checking for and creating a database, creating a table,
 * bulk-loading a text file through a format file, and turning a comma-decimal text column into
 * float. Instance methods go through a SqlHelper that holds the constructor's connection string,
 * while static methods take the connection string on each call. Names are bracket-quoted with ]
 * doubled, and paths are single-quoted with ' doubled, before being joined into the SQL.
 */
namespace Soldatec.Kram.DatabaseImport
{
    public class DbAccess
    {
        private SqlHelper sqlApi;

        public DbAccess(string connectionString)
        {
            this.sqlApi = new SqlHelper(connectionString);
        }

        public bool skapaSQLDatabas(string databasnamn)
        {
            var sqlFraga = "CREATE DATABASE [" + databasnamn?.Replace("]", "]]") + "]";
            if (!finnsDatabasen(databasnamn))
            {
                sqlApi.ExecuteNonQuery(sqlFraga);
                return true;
            }
            return false;
        }
        public bool finnsDatabasen(string DbNamn)
        {
            var sqlStr = "select name from master..sysdatabases where name='" + DbNamn?.Replace("'", "''") + "'";
            object res = sqlApi.ExecuteScalar(sqlStr);

            // A null scalar means the query returned no row, so no database has that name.
            if (res == null)
                return false;
            

            return true;
        }

        public static void SkapaTabell(string connStr, string sqlFraga)
        {
            SqlHelper.ExecuteNonQuery(sqlFraga, connStr);
        }

        public static void BulkInsertImporteraTextfil(string connStr, string tabellnamn, string pathTextFile, string kodsida, string pathFormatFile, int commandTimeOut)
        {
            string bulkInsertQuerry = $"BULK INSERT [{tabellnamn?.Replace("]", "]]")}] FROM '{pathTextFile?.Replace("'", "''")}' WITH (CODEPAGE ='{kodsida}', FORMATFILE = '{pathFormatFile?.Replace("'", "''")}')";

            SqlHelper.ExecuteNonQuery(bulkInsertQuerry, connStr, commandTimeOut);
        }

        public void ErsaettDecimalteckenOchAendraDatatypPaaFaeltet(string tabellnamn, string faltnamn)
        {
            var tabell = tabellnamn?.Replace("]", "]]");
            var falt = faltnamn?.Replace("]", "]]");
            // Commas become points first, because text such as '3,14' fails to convert to float
            // while '3.14' converts.
            var replaceDecimalMark = $"update [{tabell}] set [{falt}] = replace([{falt}],',','.')";
            sqlApi.ExecuteNonQuery(replaceDecimalMark);
            var alter = $"alter table [{tabell}] alter column [{falt}] float";
            sqlApi.ExecuteNonQuery(alter);
        }
    }
}
