/*
 * Names an information type table and seven codes, 1 to 7, ending with Audiovisuell.
 */
namespace Soldatec.Arkiskoder
{
    public class KodInftyp
    {
        public const string TableName = "tbl_kod_inftyp";

        public const int OstruktureradText = 1;
        public const int StruktureradText = 2;
        public const int BitmappadGrafik = 3;
        public const int VektoriseradGrafik = 4;
        public const int TarPaket = 5;
        public const int BildBatch = 6;
        public const int Audiovisuell = 7;
    }
}
