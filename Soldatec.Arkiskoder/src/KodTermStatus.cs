/*
 * Names a term status table and its three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodTermStatus
    {
        public const string TableName = "tbl_kod_status_term";
        public const int Godkand = 1;
        public const int Preliminar = 2;
        public const int EjGodkand = 3;
    }
}
