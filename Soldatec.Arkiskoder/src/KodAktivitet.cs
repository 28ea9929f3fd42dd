/*
 * Names an activity table and four codes, 1 to 4, as integer constants.
 */
namespace Soldatec.Arkiskoder
{
    public class KodAktivitet
    {
        public const string TableName = "tbl_kod_aktivitet";

        public const int Aktiv = 1;
        public const int Inaktiv = 2;
        public const int Parallellfortecknad = 3;
        public const int EjArkivexmplar = 4;
    }
}
