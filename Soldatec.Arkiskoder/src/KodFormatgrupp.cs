/*
 * Names a format group table with three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodFormatgrupp
    {
        public const string TableName = "tbl_kod_formatgrupp";
        public const int Film = 1;
        public const int Video = 2;
        public const int Ljudupptagning = 3;
    }
}
