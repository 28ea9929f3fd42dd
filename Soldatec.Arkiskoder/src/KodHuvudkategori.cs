/*
 * Category codes with their table name, running from 0 to 9 with 8 unnamed. ArkisKodSynonyms maps
 * a text label onto PersonSlaktSamlare (3).
 */
namespace Soldatec.Arkiskoder
{
    public class KodHuvudkategori
    {
        public const string TableName = "tbl_kod_hkateg";
        public const int EjFaststalld = 0;
        public const int StatligMyndighet = 1;
        public const int KommunalMyndighet = 2;
        public const int PersonSlaktSamlare = 3;
        public const int Gard = 4;
        public const int By = 5;
        public const int Forening = 6;
        public const int Foretag = 7;
        public const int Ovriga = 9;
    }
}
