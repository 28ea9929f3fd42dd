/*
 * Names a language table and nine codes, 1 to 9, as a contiguous run.
 */
namespace Soldatec.Arkiskoder
{
    public class KodSprak
    {
        public const string TableName = "tbl_kod_sprak";
        public const int Svenska = 1;
        public const int Finska = 2;
        public const int Samiska = 3;
        public const int Tornedalsfinska = 4;
        public const int Romani = 5;
        public const int Jiddisch = 6;
        public const int Engelska = 7;
        public const int Franska = 8;
        public const int Tyska = 9;
    }
}
