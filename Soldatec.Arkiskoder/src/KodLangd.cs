/*
 * Names a length unit table and three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodLangd
    {
        public const string TableName = "tbl_kod_langd";
        public const int Meter = 1;
        public const int Fot = 2;
        public const int Centimeter = 3;
    }
}
