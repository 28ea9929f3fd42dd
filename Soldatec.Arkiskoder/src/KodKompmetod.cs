/*
 * Compression method codes with their table name. Codes 1 to 8 and 32773 follow the TIFF
 * Compression tag numbering, so PackBits breaks the small run.
 */
namespace Soldatec.Arkiskoder
{
    public class KodKompmetod
    {
        public const string TableName = "tbl_kod_kompmetod";
        public const int Uncompressed = 1;
        public const int Ccitt1D = 2;
        public const int Group3Fax = 3;
        public const int Group4Fax = 4;
        public const int Lzw = 5;
        public const int Jpeg = 6;
        public const int AlsoJpeg = 7;
        public const int Deflate = 8;
        public const int PackBits = 32773;

    }
}
