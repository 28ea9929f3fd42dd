/*
 * Rule codes 0 to 13 with their table name, forming a contiguous run. Ingen is 0, so an int field
 * left at its default means no rule.
 */
namespace Soldatec.Arkiskoder
{
    public class KodRegel
    {
        public const string TableName = "tbl_kod_regel";
        public const int Ingen = 0;
        public const int NAD2 = 1;
        public const int NAD1 = 2;
        public const int ARKIS1 = 3;
        public const int GLA1 = 4;
        public const int REA = 5;
        public const int ASL = 6;
        public const int KRS = 7;
        public const int SVAR = 8;
        public const int SVAR2 = 9;
        public const int Kartia = 10;
        public const int NAD_EAC = 11;
        public const int NAD2_WALDE_PRIVAT = 12;
        public const int NAD2_WALDE_INSTITUTION = 13;
    }
}
