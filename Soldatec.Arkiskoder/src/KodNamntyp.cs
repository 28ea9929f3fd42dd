/*
 * Name type codes 0 to 6 with their table name. AuktoriseradNamnform is 0, so a default int field
 * equals the authorised form.
 */
namespace Soldatec.Arkiskoder
{
    public class KodNamntyp
    {
        public const string TableName = "tbl_kod_namntyp";
        public const int AuktoriseradNamnform = 0;
        public const int Forkortning = 1;
        public const int TidigareSenareNamn = 2;
        public const int OspecifieratAlternativnamn = 3;
        public const int Oversattning = 4;
        public const int Parallellform = 5;
        public const int Pseudonym = 6;
    }
}
