/*
 * Names a status table and its three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodStatusHanvisning
    {
        public const string TableName = "tbl_kod_status_hanvisning";
        public const int Godkand = 1;
        public const int Preliminar = 2;
        public const int EjGodkand = 3;
    }
}
