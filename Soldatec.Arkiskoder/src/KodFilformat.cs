/*
 * File format codes with their table name. Only the listed values are named: 1 to 10, then 24 and
 * 25, then 43 and 44, so the set is sparse.
 */
namespace Soldatec.Arkiskoder
{
    public class KodFilformat
    {
        public const string TableName = "tbl_kod_filformat";
        public const int Textfil = 1;
        public const int Tiff = 2;
        public const int Xml = 3;
        public const int Sgml = 4;
        public const int Fixed = 5;
        public const int Delim = 6;
        public const int Tar = 7;
        public const int Pdf = 8;
        public const int Jpeg = 9;
        public const int PdfA = 10;
        public const int Wave = 24;
        public const int Wma = 25;
        public const int Mov = 43;
        public const int Mkv = 44;
    }
}
