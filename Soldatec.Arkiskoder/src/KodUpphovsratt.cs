/*
 * Names a table and four codes, 1 to 4, for who holds the rights.
 */
namespace Soldatec.Arkiskoder
{
    public class KodUpphovsratt
    {
        public const string TableName = "tbl_kod_upphovsr";
        public const int Arkivinstitution = 1;
        public const int Upphovsmannen = 2;
        public const int Oklart = 3;
        public const int IngenUpphovsratt = 4;
    }
}
