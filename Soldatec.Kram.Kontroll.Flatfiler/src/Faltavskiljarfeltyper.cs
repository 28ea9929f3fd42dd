/*
 * Holds the Swedish message texts that Faltavskiljarkontroll writes to its file and row logs, plus
 * two builders for messages that need text known only at run time.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler
{
    /// <summary>
    /// En klass med statiska vectorer som kan existera för ett loggobjekt
    /// </summary>
    public static class Faltavskiljarfeltyper
    {
        public const string OgiltigTextavgransare = "Textavgränsare hittades på en oväntad position";
        public const string FaltSaknarTextavgransare = "Ett icke numeriskt fält saknar textavgränsare";
        public const string FaltavskiljareITextFalt = "Fältavskiljare påträffades i ett textfält";
        public const string FaltavskiljareSaknasIRaden = "Kunde inte hitta någon fältavskiljare";
        /// <summary>
        /// Faltavskiljarkontroll logs this text by itself, as a file error, when the checked lines
        /// do not all have the same field count.
        /// </summary>
        public const string AllaRaderHarInteSammaAntalFalt = "Följande rad har";
        public const string TommaRaderForekommer = "Tomma rader förekommer";
        public const string BlankaRaderForekommer = "Blanka rader förekommer";
        public const string FaltavskiljareFattasIfilen = "Fältavskiljare saknas i alla rader";

        /// <summary>
        /// Used when detecting the file's encoding throws an IOException; the exception's own
        /// message is appended after the fixed text.
        /// </summary>
        public static string datafilUpptagen(string felMeddelande)
        {
            return string.Format("Datafilen är öppen. Stäng den och fortsätt sedan. {0}", felMeddelande);
        }

        /// <summary>
        /// Logged just before a read failure is rethrown, with the path placed between single
        /// quotes.
        /// </summary>
        public static string AllmantLasFel(string filnamn)
        {
            return string.Format("Det uppstod ett fel vid läsning av filen '{0}'", filnamn);
        }
    }
}
