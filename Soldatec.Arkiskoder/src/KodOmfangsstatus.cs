/*
 * Names a table and two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodOmfangsstatus
    {
        public const string TableName = "tbl_kod_omfangsstatus";
        public const int OmfangUppskattat = 1;
        public const int OmfangKontrollerat = 2;
    }
}
