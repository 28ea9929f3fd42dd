/*
 * Names a table and two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodLevtyp
    {
        public const string TableName = "tbl_kod_levtyp";
        public const int Soldatec = 1;
        public const int SSA_MSA_VA = 2;
    }
}
