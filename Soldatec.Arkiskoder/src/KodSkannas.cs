/*
 * Scan codes with their table name. Only 0, 4, 5, 7 and 8 are named. DigitaliseringKlar is 4 here,
 * the same value as in KodSkanningsplanStatus.
 */
namespace Soldatec.Arkiskoder
{
    public class KodSkannas
    {
        public const string TableName = "tbl_kod_skannas";
        public const int IngetVarde = 0;
        public const int DigitaliseringKlar = 4;
        public const int DigitaliseradeObjektFinns = 5;
        public const int DigitaliseradeObjektUtanSekretessFinns = 7;
        public const int DigitaliseradeObjektUtanPULFinns = 8;
    }
}
