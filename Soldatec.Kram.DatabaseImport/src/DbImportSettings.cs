/*
 * Settings for one import: the connection and target database, the local format and data folders,
 * the RootFolder prefix swapped for RootShare in paths sent to the server, and the bulk-insert
 * timeout.
 */
namespace Soldatec.Kram.DatabaseImport
{
    public class DbImportSettings
    {
        public string ConnectionString { get; set; }
        public string DatabaseName { get; set; }
        public string RootFolder { get; set; }
        public string RootShare { get; set; }
        public string FormatFileFolder { get; set; }
        public string DataFileFolder { get; set; }
        public int ImportCommandTimeout { get; set; }
    }
}
