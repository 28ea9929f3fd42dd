/*
 * Source codes with their table name, forming a contiguous run from 1 to 23. The set mixes general
 * kinds of source, such as AnnanKalla (9), with specific reference works and registers. Code 0 is
 * not named, so a field left at the default int value matches no constant here.
 */
namespace Soldatec.Arkiskoder
{
    public class KodKallkod
    {
        public const string TableName = "tbl_kod_kallkod";
        public const int Arkivforteckning = 1;
        public const int Leveransreversal = 2;
        public const int Inventeringsrapport = 3;
        public const int OttoWaldesKatalog = 4;
        public const int RA_Nytt = 5;
        public const int TrycktLitteratur = 6;
        public const int Arkivoversikt = 7;
        public const int Bestandsoversikt = 8;
        public const int AnnanKalla = 9;
        public const int Statskalender = 10;
        public const int Forfattningssamling = 11;
        public const int SvensktBiografisktLexikon = 12;
        public const int Libris = 13;
        public const int Nationalencyklopedin = 14;
        public const int AldreGeometriskaKartor = 15;
        public const int YngreGeometriskaKartor = 16;
        public const int SueciaAntiquaEtHodierna = 17;
        public const int DetMedeltidaSverige = 18;
        public const int InstitutetForSprakOchFolkminnen = 19;
        public const int TopografisktRegisterPaSoldatec = 20;
        public const int SverigesHerrgardar = 21;
        public const int Lantmateriet = 22;
        /// <summary>
        /// 23 is the highest named value.
        /// </summary>
        public const int SwedPop = 23;
    }
}
