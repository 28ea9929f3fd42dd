/*
 * Names a case type table and its two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodArendeTyp
    {
        public const string TableName = "tbl_kod_arendetyp";
        public const int Ramavtal = 1;
        public const int Leveransarende = 2;
    }
}
