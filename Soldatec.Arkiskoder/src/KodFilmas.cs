/*
 * Names a table and six codes, 1 to 6, that record whether an item is to be or has been filmed.
 */
namespace Soldatec.Arkiskoder
{
    public class KodFilmas
    {
        public const string TableName = "tbl_kod_filmas";
        public const int SkallFilmas = 1;
        public const int FilmasEJ = 2;
        public const int UnderArbete = 3;
        public const int Filmad = 4;
        public const int UtlaningsbarMikrofilmFinns = 5;
        public const int HamtasMenFilmasEj = 6;
    }
}
