/*
 * Names a table with two line ending codes: 1 for CR LF and 2 for LF.
 */
namespace Soldatec.Arkiskoder
{
    public class KodPostslut
    {
        public const string TableName = "tbl_kod_postslut";
        public const int Cr_lf = 1;
        public const int Lf = 2;
    }
}
