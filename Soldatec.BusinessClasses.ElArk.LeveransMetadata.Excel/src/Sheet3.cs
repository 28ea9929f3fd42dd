/*
 * Holds the row numbers of the template's third sheet as static integer properties set by
 * SetupExternAdb or SetupIntern, with -1 for items a layout lacks. Unlike the second sheet there
 * is no reset: properties start at 0, and each setup assigns only its own values. Anything a setup
 * leaves out therefore keeps its previous value.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel
{
    // Flikstrukturen i Excelmallens tredje flik
    // Allt avgörs genom radnummer som sätts av ett setup-kommando!
    // Den tredje flikens struktur är olika för olika leveranstyper
    public static class Sheet3
    {
        public static int Filnamn { get; set; }
        public static int Posttyp { get; set; }
        public static int Postlangd { get; set; }
        public static int NyttFilnamn { get; set; }
        public static int UnderpostTill { get; set; }
        public static int Faltnamn { get; set; }
        public static int Faltniva { get; set; }
        public static int Datatyp { get; set; }
        public static int Start { get; set; }
        public static int Slut { get; set; }
        public static int Langd { get; set; }
        public static int Faltbeskrivning { get; set; }
        public static int IsPosttyp { get; set; }
        public static int Primarnyckel { get; set; }
        public static int FrammandeNyckel { get; set; }
        public static int Minvarde { get; set; }
        public static int Maxvarde { get; set; }
        public static int Kommentar { get; set; }

        public static void SetupExternAdb()
        {
            Posttyp = 0;
            Faltnamn = 1;
            Datatyp = 2;
            Start = 3;
            Slut = 4;
            Langd = 5;
            Faltbeskrivning = 6;
            Primarnyckel = 7;
            FrammandeNyckel = 8;
            Minvarde = 9;
            Maxvarde = 10;
            Kommentar = 11;

            // These six are set to -1 explicitly because nothing else clears them when switching
            // from SetupIntern.
            Filnamn = -1;
            Postlangd = -1;
            NyttFilnamn = -1;
            UnderpostTill = -1;
            Faltniva = -1;
            IsPosttyp = -1;
        }

        /// <summary>
        /// Assigns 17 of the 18 properties. Postlangd is left as it was, so it is 0 if no setup ran
        /// before and -1 after SetupExternAdb.
        /// </summary>
        public static void SetupIntern()
        {
            Filnamn = 0;
            Posttyp = 1;
            NyttFilnamn = 2;
            UnderpostTill = 3;
            Faltnamn = 4;
            Faltniva = 5;
            Datatyp = 6;
            Start = 7;
            Slut = 8;
            Langd = 9;
            Faltbeskrivning = 10;
            IsPosttyp = 11;
            Primarnyckel = 12;
            FrammandeNyckel = 13;
            Minvarde = 14;
            Maxvarde = 15;
            Kommentar = 16;
        }
    }
}
