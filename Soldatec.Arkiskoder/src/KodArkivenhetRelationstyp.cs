/*
 * Gives the relation type codes with their table name. The numbering skips 2, so the codes do not
 * form a contiguous range.
 */
namespace Soldatec.Arkiskoder
{
    public class KodArkivenhetRelationstyp
    {
        public const string TableName = "tbl_arkivenhet_reltyp";
        public const int BestarAv = 1;

        public const int ReproduceradPa = 3;
        public const int LagradI = 4;
        public const int Se = 5;
        public const int SeAven = 6;
        public const int KonverteratArkivpaket = 7;
    }
}
