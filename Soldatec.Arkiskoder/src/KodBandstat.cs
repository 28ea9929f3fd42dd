/*
 * Names a table and its three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodBandstat
    {
        public const string TableName = "tbl_kod_bandstat";
        public const int Arkivmedia = 1;
        public const int Leveransmedia = 2;
        public const int Bruksmedia = 3;
    }
}
