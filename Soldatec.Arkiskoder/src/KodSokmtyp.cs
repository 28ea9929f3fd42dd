/*
 * Search aid type codes with their table name. Ingen is 0. Codes 1 to 10 carry an Obsolete
 * comment, and the codes still in use start at 11. The numbering has gaps, so check a value
 * against the named constants rather than a range.
 */
namespace Soldatec.Arkiskoder
{
    public class KodSokmtyp
    {
        public const string TableName = "tbl_kod_sokmtyp";
        public const int Ingen = 0;

        /// <summary>
        /// Codes 1 to 10 stay defined as constants, so existing values still compare equal to a
        /// name.
        /// </summary>
        public const int ArkivforteckningGodkand = 1;               // Obsolete
        public const int ArkivforteckningKoncept = 2;               // Obsolete
        public const int Reversal = 3;                              // Obsolete
        public const int Brevskrivarregister = 4;                   // Obsolete
        public const int Ortregister = 5;                           // Obsolete
        public const int KronologisktRegister = 6;                  // Obsolete
        public const int Sakregister = 7;                           // Obsolete
        public const int StatshistoriskaInstitutetsRegister = 8;    // Obsolete
        public const int Bouppteckningsregister = 9;                // Obsolete
        public const int Personregister = 10;                       // Obsolete

        /// <summary>
        /// Codes 11 to 23 run without a gap. 24 is unassigned before ADDML (25).
        /// </summary>
        public const int Arkivbildningsplan = 11;
        public const int Arkivhistorik = 12;
        public const int Arkivinledning = 13;
        public const int HistorikBiografi = 14;
        public const int Lanevillkor = 15;
        public const int Dossierplan = 16;
        public const int Gallringsplan = 17;
        public const int Gruppbeskrivning = 18;
        public const int Kalledition = 19;
        public const int Litteratur = 20;
        public const int PM = 21;
        public const int Urkund = 22;
        public const int Webbsida = 23;
        public const int ADDML = 25;
        public const int METS = 26;
        public const int PREMIS = 27;
        public const int RES = 28;
        /// <summary>
        /// Nothing is named for 29 to 33. After them the codes run from 34 to 43 without a gap.
        /// </summary>
        public const int BildlankPasiktsbild = 34;
        public const int BildlankVisningsbild = 35;
        public const int OttoWaldesKatalogInstitutionellForvaring = 36;
        public const int OttoWaldesKatalogPrivatForvaring = 37;
        public const int BouPdf = 38;               // Bouppteckningsregister
        public const int NadPdfÖvrigt = 39;
        public const int RegisterOvriga = 40;
        public const int LjudVisningsfil = 41;
        public const int RorligBildVisningsfil = 42;
        public const int AVDokumentationPDF = 43;
    }
}
