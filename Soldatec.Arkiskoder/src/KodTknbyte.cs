/*
 * Names a table and two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodTknbyte
    {
        public const string TableName = "tbl_kod_tknbyte";

        public const int Informationsklass1 = 1;
        public const int Informationsklass2 = 2;
    }
}
