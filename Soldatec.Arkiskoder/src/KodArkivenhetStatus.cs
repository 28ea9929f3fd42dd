/*
 * Status codes 1 to 5 with their table name; codes 1 to 3 match those in KodAuktoritetStatus and
 * KodTermStatus.
 */
namespace Soldatec.Arkiskoder
{
    public class KodArkivenhetStatus
    {
        public const string TableName = "tbl_kod_status_arkivenhet";
        public const int Godkand = 1;
        public const int Preliminar = 2;
        public const int EjGodkand = 3;
        public const int ArkivpostOchForteckningArGodkand = 4;
        public const int Samlingspost = 5;
    }
}
