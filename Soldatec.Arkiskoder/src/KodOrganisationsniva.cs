/*
 * Organisation level codes 0 to 6 with their table name. Okand is 0, although it is declared last.
 */
namespace Soldatec.Arkiskoder
{
    public class KodOrganisationsniva
    {
        public const string TableName = "tbl_kod_organisationsniva";
        public const int Central = 1;
        public const int Distrikt = 2;
        public const int Lokal = 3;
        public const int Internationell = 4;
        public const int Overnationell = 5;
        public const int EjFaststallt = 6;
        public const int Okand = 0;
    }
}
