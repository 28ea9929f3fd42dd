/*
 * Names a table and two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodIndikator
    {
        public const string TableName = "tbl_kod_indikator";
        public const int NamnIRaktLed = 1;
        public const int InverteratNamn = 2;
    }
}
