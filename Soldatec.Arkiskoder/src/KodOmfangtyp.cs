/*
 * Names a table and two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodOmfangtyp
    {
        public const string TableName = "tbl_kod_omfangtyp";
        public const int Arkivenhet = 1;
        public const int Accession = 2;
    }
}
