/*
 * Names a sound media table and three gramophone record codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodMediateknikLjud
    {
        public const string TableName = "tbl_kod_mediateknik_ljud";
        public const int GrammofonskivaShellac = 1;
        public const int GrammofonskivaAluminium = 2;
        public const int GrammofonskivaVinyl7Tum = 3;
    }
}
