/*
 * Names a relation type table and its two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodAccessionRelTyp
    {
        public const string TableName = "tbl_kod_accession_reltyp";
        public const int Accessionsrelation = 1;
        public const int Hanvisning = 2;
    }
}
