/*
 * Sex codes with their table name. NotSet is 0, so an unassigned int field already reads as
 * NotSet.
 */
namespace Soldatec.Arkiskoder
{
    public class KodKon
    {
        public const string TableName = "tbl_kod_sex";
        public const int NotSet = 0;
        public const int Man = 1;
        public const int Kvinna = 2;
        public const int OkantKon = 3;
    }
}
