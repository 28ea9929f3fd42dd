/*
 * Names a type group table and five codes, 1 to 5.
 */
namespace Soldatec.Arkiskoder
{
    public class KodTypgrupp
    {
        public const string TableName = "tbl_kod_typgrupp";
        public const int Arkivenhet = 1;
        public const int Auktoritet = 2;
        public const int Topografi = 3;
        public const int Accession = 4;
        public const int Placering = 5;
    }
}
