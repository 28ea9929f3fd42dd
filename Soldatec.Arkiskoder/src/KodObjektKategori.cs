/*
 * Names an object category table and three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodObjektKategori
    {
        public const string TableName = "tbl_kod_objektkategori";
        public const int File = 1;
        public const int Bitstream = 2;
        public const int Representation = 3;
    }
}
