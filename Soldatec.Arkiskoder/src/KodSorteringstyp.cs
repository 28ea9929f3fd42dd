/*
 * Sort order codes 1 to 10 for archive listings. The combined codes, such as 5, 7 and 9, pair time
 * with remark, title or content.
 */
namespace Soldatec.Arkiskoder
{
    public class KodSorteringstyp
    {
        public const int Kronologisk = 1;
        public const int Referenskod = 2;
        public const int Lopnummer = 3;
        public const int Anmarkning = 4;
        public const int TidOchAnmarkning = 5;
        public const int Titel = 6;
        public const int TidOchTitel = 7;
        public const int Inehall = 8;
        public const int TidOchInnehall = 9;
        public const int ReferenskodMedRomerskaSiffror = 10;
    }
}
