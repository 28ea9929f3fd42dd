/*
 * Hänvisning type codes with their table name. Codes 1 to 6 and 16 are named, then 18 to 22.
 * Nothing is named for 7 to 15 or for 17.
 */
namespace Soldatec.Arkiskoder
{
    public class KodHanvtyp
    {
        public const string TableName = "tbl_kod_hanvtyp";

        public const int Sokmedel = 1;
        public const int Original = 2;
        public const int Kopia = 3;
        public const int ExternArkivhanvisning = 4;
        public const int Publikation = 5;
        public const int AnnanHanvisning = 6;
        public const int Bildlank = 16;
        public const int LokalPost = 18;
        public const int TillhandahållandeMaterial = 19;
        public const int HanvisningLjudupptagning = 20;
        public const int HanvisningRorligBild = 21;
        public const int AVDokumentation = 22;
    }
}
