/*
 * Names a term relation table and its three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodArkivenhetsTermTyp
    {
        public const string TableName = "tbl_arkivenhet_term_reltyp";
        public const int Amne = 1;
        public const int Redovisningsort = 2;
        public const int Dateringsort = 3;
    }
}
