/*
 * Placement type codes 1 to 10 with their table name, one code for each kind of shelf, cabinet or
 * storage.
 */
namespace Soldatec.Arkiskoder
{
    public class KodPlaceringstyp
    {
        public const string TableName = "tbl_kod_placeringstyp";
        public const int Arkivhylla = 1;
        public const int Kartskap = 2;
        public const int ADBHylla = 3;
        public const int Ljudhylla = 4;
        public const int SpelfilmVideohylla = 5;
        public const int Mikrofilmlada = 6;
        public const int Konverteringshylla = 7;
        public const int Dokumentskap = 8;
        public const int Databarare = 9;
        public const int Fotoskap = 10;
    }
}
