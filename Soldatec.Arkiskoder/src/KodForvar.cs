/*
 * Names a table and its three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodForvar
    {
        public const string TableName = "tbl_kod_forvar";
        public const int Ja = 1;
        public const int Nej = 2;
        public const int Del = 3;
    }
}
