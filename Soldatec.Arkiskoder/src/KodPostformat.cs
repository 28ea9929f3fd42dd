/*
 * Names a table and two codes, 1 for AIC and 2 for AIP.
 */
namespace Soldatec.Arkiskoder
{
    public class KodPostformat
    {
        public const string TableName = "tbl_kod_postformat";
        public const int AIC = 1;
        public const int AIP = 2;
    }
}
