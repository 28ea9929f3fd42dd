/*
 * Names the date type table and nine codes, 1 to 9, as a contiguous run, so the highest code in
 * use is 9 and any new one would follow it.
 */
namespace Soldatec.Arkiskoder
{
    public class KodDatumtyp
    {
        public const string TableName = "tbl_kod_datumtyp";
        public const int Tidsomfang = 1;
        public const int HuvudsakligTid = 2;
        public const int Handlaggningstid = 3;
        public const int Situationstid = 4;
        public const int Tryckar = 5;
        public const int TidpunktFore = 6;
        public const int TidpunktEfter = 7;
        public const int Upprattandetid = 8;
        public const int Kopieringstid = 9;
    }
}
