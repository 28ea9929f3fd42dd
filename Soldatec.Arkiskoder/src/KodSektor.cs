/*
 * Sector codes with their table name. Okand is 0, and StatligaKommittéer (7) is declared after it,
 * which makes the run 0 to 7.
 */
namespace Soldatec.Arkiskoder
{
    public class KodSektor
    {
        public const string TableName = "tbl_kod_sektor";
        public const int Statlig = 1;
        public const int Kommunal = 2;
        public const int Enskild = 3;
        public const int OffentligOvrig = 4;
        public const int Kyrkokommunal = 5;
        public const int EjFaststallt = 6;
        public const int Okand = 0;
        public const int StatligaKommittéer = 7;
    }
}
