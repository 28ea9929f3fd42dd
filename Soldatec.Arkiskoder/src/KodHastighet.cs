/*
 * Names a speed unit table and four codes, 1 to 4.
 */
namespace Soldatec.Arkiskoder
{
    public class KodHastighet
    {
        public const string TableName = "tbl_kod_hastighet";
        public const int VarvMin = 1;
        public const int TumSek = 2;
        public const int CmSek = 3;
        public const int FotSek = 4;
    }
}
