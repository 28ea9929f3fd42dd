/*
 * Names a table and its three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodPersonuppgiftPul
    {
        public const string TableName = "tbl_kod_persupp";
        public const int Ja = 1;
        public const int Nej = 2;
        public const int Delvis = 3;
    }
}
