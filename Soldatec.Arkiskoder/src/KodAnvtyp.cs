/*
 * Names a table and its three codes, 1 to 3, as integer constants.
 */
namespace Soldatec.Arkiskoder
{
    public class KodAnvtyp
    {
        public const string TableName = "tbl_kod_anvtyp";
        public const int Anvandare = 1;
        public const int Agargrupp = 2;
        public const int Formulargrupp = 3;
    }
}
