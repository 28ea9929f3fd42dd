/*
 * Names a table and its two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodBrukstyp
    {
        public const string TableName = "tbl_kod_bruktyp";
        public const int Arkivexemplar = 1;
        public const int Presentationsexemplar = 2;
    }
}
