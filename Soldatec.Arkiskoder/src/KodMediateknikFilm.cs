/*
 * Names a film media table and three film gauge codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodMediateknikFilm
    {
        public const string TableName = "tbl_kod_mediateknik_film";
        public const int ÅttaMillimeter = 1;
        public const int Super8 = 2;
        public const int NioKommaFemMillimeter = 3;
    }
}
