/*
 * Names a status table and its three codes, numbered 1 to 3, as integer constants.
 */
namespace Soldatec.Arkiskoder
{
    public class KodAccessionRelStatus
    {
        public const string TableName = "tbl_kod_status_accession_rel";
        public const int Godkand = 1;
        public const int Preliminar = 2;
        public const int EjGodkand = 3;
    }
}
