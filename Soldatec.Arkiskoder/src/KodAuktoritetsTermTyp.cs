/*
 * Term relation codes with their table name. 0 is a named value here (Odefinierad), so an int
 * field left at its default already equals it.
 */
namespace Soldatec.Arkiskoder
{
    public class KodAuktoritetsTermTyp
    {
        public const string TableName = "tbl_auktoritet_term_reltyp";
        public const int Odefinierad = 0;
        public const int Verksamhetsort = 1;
        public const int Satesort = 2;
        public const int Fodelseort = 3;
        public const int Dodsort = 4;
        public const int Amne = 5;
    }
}
