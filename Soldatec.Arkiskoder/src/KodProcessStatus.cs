/*
 * Process status codes with their table name. Only 3000 and the four values from 4000 to 4020 are
 * named, so the numbers between them are unassigned.
 */
namespace Soldatec.Arkiskoder
{
    public class KodProcessStatus
    {
        public const string TableName = "tbl_kod_process_status";
        public const int AipArchived_PreEssArch3 = 3000;
        public const int SipCreated = 4000;
        public const int SipCreationError = 4005;
        public const int ESSArchError = 4010;
        public const int AipArchived_Current = 4020;
    }
}
