/*
 * Writes a plain-text report of the field-separator check for one flat file, taking everything
 * from a Flatfilslogg that is already filled in. The report has a timestamped header, then a
 * field-count section, then an error section that lists file errors, row errors, file warnings and
 * row warnings in that order. Every body line goes through skrivIndenterat, which turns a nesting
 * level into leading spaces. The target file is created or overwritten on each call.
 */
using System.IO;
using Soldatec.Kram.Kontroll.Flatfiler;
using System.Text;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll
{
    public class LogWriter
    {
        public static void SkrivForkonverteringskontrollogg(string ArbetsloggensFilnamn, string encodingName, Flatfilslogg fillogg)
        {
            // FileMode.Create truncates an existing log. The stream is handed to the StreamWriter,
            // and disposing the writer at the end of the using block also closes the stream.
            FileStream fs = File.Open(ArbetsloggensFilnamn, FileMode.Create);


            // encodingName must be a name that Encoding.GetEncoding recognises, such as utf-8, or
            // the call throws.
            using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding(encodingName)))
            {
                sw.WriteLine(string.Format("Loggfil {0}", System.DateTime.Now.ToString()));
                sw.WriteLine(string.Format("Fil som kontrolleras: {0}", fillogg.Flatfil.Filnamn));
                sw.WriteLine("======================");
                sw.WriteLine("Teckenseparatorkontroll");
                sw.WriteLine("======================");
                // Faltavskiljartabell has one entry per distinct number of fields per row, so a
                // count of 1 means every row is equally wide. With any other count this section
                // prints only its heading.
                int antalOlikaAntalfalt = fillogg.Faltavskiljartabell.Count;
                skrivIndenterat(0, "Antal fält:", sw);
                if (antalOlikaAntalfalt == 1)
                {
                    skrivIndenterat(1, string.Format("Alla rader har samma antal fält ({0} fält per rad)", fillogg.Faltavskiljartabell[0].AntalFalt), sw);
                }
                


                skrivIndenterat(0, "Fel:", sw);
                // Only these two counters decide. The lists below are walked only when at least
                // one counter is positive, so their entries are not printed when both counters are
                // zero.
                if ((fillogg.AntalFel > 0) || (fillogg.AntalFaltavskiljarvarningar > 0))
                {
                    //*********FILFEL och Varningar
                    foreach (string faltavskiljarkontrollfilfel in fillogg.Faltavskiljarkontrollfilfel)
                    {
                        // The exact text "Följande rad har" acts as a marker. Under it, the whole
                        // Faltavskiljartabell is expanded: each field count with its number of
                        // occurrences, followed by its row numbers one level deeper.
                        if (faltavskiljarkontrollfilfel == "Följande rad har")
                        {
                            skrivIndenterat(1, "Följande rad har", sw);
                            foreach (var kontroll in fillogg.Faltavskiljartabell)
                            {

                                skrivIndenterat(2, string.Format("{0} fält per rad - Antal förekomster: {1}", kontroll.AntalFalt.ToString(), kontroll.AntalForekomster.ToString()), sw);
                                foreach (var radLogg in kontroll.Radlogg)
                                {
                                    skrivIndenterat(3, string.Format("Rad: {0}", radLogg.Radnr), sw);
                                }
                            }
                        }
                        else
                        {
                            skrivIndenterat(1, faltavskiljarkontrollfilfel, sw);
                        }
                    }
                    //*********Radfel och Radvarningar
                    foreach (var rf in fillogg.FaltavskiljarkontrollRadfel)
                    {
                        // Each row error type gets one summary line at level 1, then one line per
                        // affected row and column at level 2. Row warnings below follow the same
                        // layout.
                        skrivIndenterat(1, rf.Feltyp + "  - Antal fel: " + rf.Antal.ToString(), sw);
                        foreach (var rl in rf.Radlogg)
                        {
                            skrivIndenterat(2, string.Format("Rad: {0}, Kolumn: {1}", rl.Radnr, rl.Kolumn), sw);
                        }
                    }
                    foreach (var kontrollresultat in fillogg.Faltavskiljarkontrollfilvarningar)
                    {
                        skrivIndenterat(1, "Varning: " + kontrollresultat, sw);
                    }
                    foreach (var rf in fillogg.FaltavskiljarkontrollRadvarningar)
                    {
                        skrivIndenterat(1, "Varning: " + rf.Feltyp + " - Antal varningar: " + rf.Antal.ToString(), sw);
                        foreach (var rl in rf.Radlogg)
                        {
                            skrivIndenterat(2, string.Format("Rad: {0}, Kolumn: {1}", rl.Radnr, rl.Kolumn), sw);
                        }
                    }
                }
                else
                {
                    skrivIndenterat(1, "Inga fel påträffades", sw);
                }
            }
        }
        /// <summary>
        /// Indentera och skriv ut felmeddelande i loggen
        /// </summary>
        /// <param name="antalTecken">Antal indenteringar</param>
        /// <param name="utStrang">Strängen som skall skrivas ut i loggen</param>
        private static void skrivIndenterat(int antalTecken, string utStrang, StreamWriter sw)
        {
            // Each level is six spaces. For example, level 2 with "Rad: 5" (6 characters) pads the
            // string to 18 characters, which gives 12 leading spaces.
            antalTecken = antalTecken * 6;
            sw.WriteLine(utStrang.PadLeft(utStrang.Length + antalTecken, ' '));
        }
    }
}
