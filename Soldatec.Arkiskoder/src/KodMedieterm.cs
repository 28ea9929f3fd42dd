/*
 * Media term codes 0 to 10 with their table name. Ingen is 0, so an int field left at its default
 * means no media term.
 */
namespace Soldatec.Arkiskoder
{
    public class KodMedieterm
    {
        public const string TableName = "tbl_kod_medieterm";
        public const int Ingen = 0;
        public const int Text = 1;
        public const int Musikalie = 2;
        public const int KartografisktMaterial = 3;
        public const int Ritning = 4;
        public const int FilmOchVideoupptagning = 5;
        public const int LjudupptagningTal = 6;
        public const int LjudupptagningMusik = 7;
        public const int Bild = 8;
        public const int Multimedium = 9;
        public const int Foremal = 10;
    }
}
