/*
 * Names a table and two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodRegniva
    {
        public const string TableName = "tbl_kod_regniva";
        public const int Dokument = 1;
        public const int Aggregerad = 2;
    }
}
