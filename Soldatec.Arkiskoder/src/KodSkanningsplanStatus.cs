/*
 * Scanning plan status codes with their table name. 0 to 4 and 6 are named, and 5 is unassigned.
 */
namespace Soldatec.Arkiskoder
{
    public class KodSkanningsplanStatus
    {
        public const string TableName = "tbl_kod_status_skanningsplan";
        public const int IngetVarde = 0;
        public const int SkallDigitaliseras = 1;
        public const int DigitaliserasEJ = 2;
        public const int DigitaliseringSker = 3;
        public const int DigitaliseringKlar = 4;
        public const int HamtasMenDigitaliserasEj = 6;
    }
}
