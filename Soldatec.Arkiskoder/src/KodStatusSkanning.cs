/*
 * Scanning status codes 0 to 4, 6 and 7 with their table name. Godkand is 3 here, not 1 as in the
 * other status classes, so values cannot be compared across sets.
 */
namespace Soldatec.Arkiskoder
{
    public class KodStatusSkanning
    {
        public const string TableName = "tbl_kod_status_skanning";
        public const int IngetVarde = 0;
        public const int SkallDigitaliseras = 1;
        public const int Digitaliserat = 2;
        public const int Godkand = 3;
        public const int EjGodkand = 4;
        public const int Kontrollerad = 6;
        public const int Levererad = 7;
    }
}
