/*
 * Names a table and four codes, 1 to 4.
 */
namespace Soldatec.Arkiskoder
{
    public class KodPulUt
    {
        public const string TableName = "tbl_kod_pulut";
        public const int Ja = 1;
        public const int Nej = 2;
        public const int Delvis = 3;
        public const int Oklart = 4;
    }
}
