/*
 * Checks a delimited text file line by line and records what it finds in a flat-file log. The
 * file's encoding is detected first, then each line is read in that encoding and, from LasaFranRad
 * on, its fields are counted by delimiters outside text qualifiers, while unqualified fields must
 * look numeric. Row errors, warnings, each line's field count and file-level errors all go to one
 * Flatfilslogg inside a new Flatfilspaketlogg. Set the file, delimiter and qualifier through a
 * constructor, InitieraFaltavskiljarKontroll or the four-argument KontrolleraEnskildFil before a
 * check. Progress reporting and cancellation go through an optional BackgroundWorker between
 * lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler
{
    /// <summary>
    /// Innehåller logik för att kontrollera fältavskiljartyp rad för rad
    /// och uppdaterar Paketloggen med ofullständiga entreer allteftersom
    /// </summary>
    public class Faltavskiljarkontroll
    {
        #region Members

        /// <summary>
        /// Replaced by a new instance on every KontrolleraEnskildFil call, so read the results
        /// after a check and before starting the next one.
        /// </summary>
        public Flatfilspaketlogg Paketlogg;
        /// <summary>
        /// The single file log attached to Paketlogg; every error and warning of a check is added
        /// here.
        /// </summary>
        private Flatfilslogg aktuellFillogg;
        /// <summary>
        /// Innehåller aktuellt filnamn samt filsökväg
        /// </summary>
        public string AktuelltFilnamnMedSokvag;
        /// <summary>
        /// Innehåller aktuell fältavskiljare för filen som kontrolleras
        /// </summary>
        public char? AktuellFaltavskiljare;
        /// <summary>
        /// Innehåller aktuellt antal fält för filen som kontrolleras
        /// </summary>
        public int? AktuelltAntalFaltParRad = null;
        /// <summary>
        /// Innehåller aktuell textavgränsare för filen som kontrolleras
        /// </summary>
        public char? AktuellTextavgransare = null;
        /// <summary>
        /// Progress is only reported when this is true and Bakgrundsarbetare is set.
        /// </summary>
        public bool RapporteraUtveckling;
        /// <summary>
        /// Also polled for CancellationPending after each checked line, whether or not progress is
        /// reported.
        /// </summary>
        public BackgroundWorker Bakgrundsarbetare;
        /// <summary>
        /// Gets Cancel set to true when the check stops because of a cancellation request.
        /// </summary>
        public DoWorkEventArgs BakgrundsarbetareEventArgs;
        /// <summary>
        /// All 256 entries are set to zero by InitializeArray.
        /// </summary>
        public int[] countCharArray = new int[256];
        /// <summary>
        /// Stream length in bytes, the denominator of the progress percentage.
        /// </summary>
        private long aktuellFilstorlek;
        /// <summary>
        /// Stays true until a line with more than one field is seen; if still true after reading, a
        /// file error is logged.
        /// </summary>
        private bool FaltavskiljareFatts = true;
        public Dictionary<int, string> Dictionarytecken = new Dictionary<int, string>();
        /// <summary>
        /// Set by KontrolleraFlatfil and exposed through AktuellEncoding; stays null until a check
        /// gets as far as encoding detection.
        /// </summary>
        private Encoding enc;
        /// <summary>
        /// Counts every line read, including those skipped before LasaFranRad, and becomes the
        /// 1-based number of the current line.
        /// </summary>
        private int aktuelltRadnr = 0;
        /// <summary>
        /// Holds the byte position of the underlying stream, not a character count.
        /// </summary>
        private long ackumulativTeckenraknare;
        /// <summary>
        /// Last percentage sent to ReportProgress, reset to zero for each check.
        /// </summary>
        private int andelLastHittills;
        /// <summary>
        /// Om read ska starta från andra raden eller någon annan, används denna för att 
        /// ange start
        /// </summary>
        public int LasaFranRad;
        /// <summary>
        /// Per-line flag, cleared by analyseraRad as soon as the line holds real content.
        /// </summary>
        private bool isTomRad = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves file name and delimiter null, so KontrolleraEnskildFil without arguments logs
        /// both as missing and returns false until they are set.
        /// </summary>
        public Faltavskiljarkontroll()
        {
            InitializeArray();
        }

        /// <summary>
        /// Initierar rimliga default-värden
        /// </summary>
        /// <param name="filnamnMedSokvag">Filens namn inkl sökväg</param>
        /// <param name="faltavskiljare">Fältavskiljare</param>
        /// <param name="antalFaltPerRad">Antal fält för varje rad</param>
        /// <param name="textavgransare">Anger textavgränsare om sådan ska inkluderas</param>
        public void InitieraFaltavskiljarKontroll(
            string filnamnMedSokvag,
            char? faltavskiljare,
            int? antalFaltPerRad,
            char? textavgransare,
            int lasaFranRad)
        {
            // Only stores the settings and zeroes the character counters; no file is touched until
            // KontrolleraEnskildFil runs.
            LasaFranRad = lasaFranRad;
            AktuelltFilnamnMedSokvag = filnamnMedSokvag;
            AktuellFaltavskiljare = faltavskiljare;
            AktuelltAntalFaltParRad = antalFaltPerRad;
            AktuellTextavgransare = textavgransare;
            InitializeArray();
        }


        public Faltavskiljarkontroll(
            string filnamnMedSokvag,
            char? faltavskiljare,
            int? antalFaltPerRad,
            char? textavgransare)
        {
            // With zero every line is checked, because the line number is already 1 when first
            // compared; a value of 2 skips the first line.
            int lasaFranRad = 0;
            InitieraFaltavskiljarKontroll(filnamnMedSokvag, faltavskiljare, antalFaltPerRad, textavgransare, lasaFranRad);
        }

        public Faltavskiljarkontroll(
            string filnamnMedSokvag,
            char? faltavskiljare,
            int? antalFaltPerRad,
            char? textavgransare,
            int lasaFranRad)
        {
            InitieraFaltavskiljarKontroll(filnamnMedSokvag, faltavskiljare, antalFaltPerRad, textavgransare, lasaFranRad);
        }

        #endregion

        public Encoding AktuellEncoding
        {
            get
            {
                return enc;
            }
        }

        #region Metoder

        /// <summary>
        /// Overwrites the current settings; the delimiter is non-nullable here, so only an empty
        /// file name can stop the check early.
        /// </summary>
        public bool KontrolleraEnskildFil(
            string filnamnMedSokvag,
            char faltavskiljare,
            int? antalFaltPerRad,
            char? textavgransare)
        {
            AktuelltFilnamnMedSokvag = filnamnMedSokvag;
            AktuellFaltavskiljare = faltavskiljare;
            AktuelltAntalFaltParRad = antalFaltPerRad;
            AktuellTextavgransare = textavgransare;
            return KontrolleraEnskildFil();
        }

        public bool KontrolleraEnskildFil()
        {
            // A fresh package log and reset counters keep results of earlier checks from carrying
            // over.
            Paketlogg = new Flatfilspaketlogg(PaketMetadatatyp.Unknown, Globals.MaxAntalLoggRader, false, false, true);
            aktuellFillogg = new Flatfilslogg(Paketlogg, null);
            aktuelltRadnr = 0;
            FaltavskiljareFatts = true;
            andelLastHittills = 0;

            aktuellFillogg.Flatfil = new NyFlatfil { Filnamn = AktuelltFilnamnMedSokvag };
            // Both a file name and a delimiter are required; when either is missing, each missing
            // one is logged as its own file error.
            if (string.IsNullOrEmpty(AktuelltFilnamnMedSokvag) == false &&
                AktuellFaltavskiljare != null)
            {
                return KontrolleraFlatfil();
            }
            else
            {
                if (string.IsNullOrEmpty(AktuelltFilnamnMedSokvag))
                {
                    aktuellFillogg.addFaltavskiljarKontrollFilfel(string.Format("Filnamnsfältet är tomt. Det finns inget att kontrollera."));
                }
                if (AktuellFaltavskiljare == null)
                {
                    aktuellFillogg.addFaltavskiljarKontrollFilfel(string.Format("Fältavskiljare saknas."));
                }
                return false;
            }
        }

        private bool KontrolleraFlatfil()
        {
            bool retur = true;

            FileStream strm = null;
            StreamReader sr = null;
            string data = null;

            // A missing path or file returns false without adding any entry to the log.
            if (AktuelltFilnamnMedSokvag == null)
            {
                return false;
            }
            if (File.Exists(AktuelltFilnamnMedSokvag) == false)
            {
                return false;
            }

            //Hämta filens encoding med vår egen.
            try
            {
                // Detection opens the file on its own, so a file locked by another program fails
                // here before the read stream is opened.
                enc = FileUtilities.GetFileEncoding(AktuelltFilnamnMedSokvag);
            }
            catch (System.IO.IOException ex)
            {
                //Beror förmodligen på att den aktuella filen är upplåst i Excel
                aktuellFillogg.addFaltavskiljarKontrollFilfel(Faltavskiljarfeltyper.datafilUpptagen(ex.Message));
                return false;

            }

            strm = File.OpenRead(AktuelltFilnamnMedSokvag);
            try
            {
                aktuellFilstorlek = strm.Length;
                //Sätt aktuell filstorlek
                aktuellFillogg.Flatfil.Storlek = aktuellFilstorlek;
                //Sätt korrekt encoding för filen
                aktuellFillogg.FilEncoding = enc;
                //läs alltid med samma encoding som filen 
                //har när den skapades ->  ingen konvertering, flaggar med felmeddelande istället
                using (sr = new StreamReader(strm, enc))
                {
                    //Vi kan inte kolla position i denna strm eftersom
                    //streamreadern sköter dataflödet med buffring
                    while (sr.Peek() >= 0)
                    {
                        data = sr.ReadLine();
                        // Incremented before the LasaFranRad test, so skipped lines still count
                        // toward FaktisktRadAntal.
                        aktuelltRadnr += 1;
                        if (aktuelltRadnr >= LasaFranRad)
                        {
                            // StreamReader reads ahead in buffers, so this position and the
                            // reported percentage move in buffer-sized steps, not per line.
                            ackumulativTeckenraknare = strm.Position;
                            rapporteraUtveckling();
                            kontrolleraRad(data);
                            //Slå efter om någon avbryter 
                            if ((Bakgrundsarbetare != null) && (Bakgrundsarbetare.CancellationPending == true))
                            {
                                if (BakgrundsarbetareEventArgs != null)
                                {
                                    BakgrundsarbetareEventArgs.Cancel = true;
                                }
                                break;
                            }
                        }
                    }
                    aktuellFillogg.FaktisktRadAntal = aktuelltRadnr;
                    // An empty file or one holding only empty lines never clears the flag and so
                    // gets this error too.
                    if (FaltavskiljareFatts)
                    {
                        aktuellFillogg.addFaltavskiljarKontrollFilfel(Faltavskiljarfeltyper.FaltavskiljareFattasIfilen);
                    }
                }
            }

            catch (Exception ex)
            {
                // The file error is logged before rethrowing, so the log shows which file failed
                // even though the caller gets the exception.
                aktuellFillogg.addFaltavskiljarKontrollFilfel(Faltavskiljarfeltyper.AllmantLasFel(AktuelltFilnamnMedSokvag));
                throw ex;
            }
            finally
            {
                if (strm != null)
                {
                    strm.Close();
                }
                if (sr != null)
                {
                    sr.Close();
                }
            }
            aktuellFillogg.FaktisktRadAntal = aktuelltRadnr;
            //Kontrollera om alla raderna i Faltavskiljartabellen har samma antal fält
            if (aktuellFillogg.Faltavskiljartabell.Count > 1)
            {
                aktuellFillogg.addFaltavskiljarKontrollFilfel(Faltavskiljarfeltyper.AllaRaderHarInteSammaAntalFalt);
            }

            // The result depends only on the error count of the file log, so a file with warnings
            // alone still returns true.
            if (aktuellFillogg.AntalFel > 0)
            {
                retur = false;
            }
            return retur;
        }

        private void kontrolleraRad(string rad)
        {
            // Reset before analysis; analyseraRad clears it on the first content character, so a
            // line of only spaces, delimiters or qualifiers keeps it true.
            isTomRad = true;

            // An empty line is logged as a row error at column 0 and is not added to the
            // field-count table.
            if (string.IsNullOrEmpty(rad))
            {
                aktuellFillogg.AddFaltavskiljarkontrollRadfel(Faltavskiljarfeltyper.BlankaRaderForekommer, aktuelltRadnr, 0, "", "");
                return;
            }
            int antalFalt = analyseraRad(rad);
            // Empty lines return before this point, so only lines with content can clear the flag.
            if (antalFalt != 1 && FaltavskiljareFatts) { FaltavskiljareFatts = false; }

            if (antalFalt == 1)
            {
                // A one-field line is only a warning; the file error for a missing delimiter comes
                // later, and only if no line had more than one field.
                aktuellFillogg.AddFaltavskiljarkontrollRadvarning(Faltavskiljarfeltyper.FaltavskiljareSaknasIRaden, aktuelltRadnr, 0, "", "");
            }

            // Example with delimiter ';' and no qualifier: the line ";;" counts 3 fields but has
            // no content, so it gets this warning.
            if (isTomRad == true)
            {
                aktuellFillogg.AddFaltavskiljarkontrollRadvarning(Faltavskiljarfeltyper.TommaRaderForekommer, aktuelltRadnr, 0, "", "");
            }

            // Every non-empty checked line is added with its field count, including those that got
            // warnings.
            aktuellFillogg.LaggTillRadIfaltavskiljarlistan(antalFalt, aktuelltRadnr);
        }

        /// <summary>
        /// Returns the field count of one line, starting at 1 and adding one per delimiter outside
        /// an open qualifier, and logs qualifier and numeric errors with 1-based columns. Example
        /// with ';' and '"': "a;b";12 opens at column 1, skips the inner ';', closes before the
        /// second ';', counts that one, and accepts 12 as numeric, giving 2.
        /// </summary>
        private int analyseraRad(string rad)
        {
            int aktuelltantalkolumner = 1;
            char[] chararray = rad.ToCharArray();
            char ettTecken;
            bool textavgransareIlaggning = false;//Obligatorisk för text som ska vara med i fält
            bool varitIfaltInnan = false;
            // Limits each kind of field error to one log entry until the next delimiter resets it.
            bool felTextavgransareAnvands = false;

            for (int y = 0; y < rad.Length; y++)
            {
                ettTecken = chararray[y];
                if (AktuellTextavgransare != null)
                {
                    //Getarna är otroligt låååångsamma så så litet som möjligt
                    if (ettTecken == AktuellTextavgransare.GetValueOrDefault() && (AktuellTextavgransare.HasValue))
                    {
                        //Om den är öppen med textavg
                        if (textavgransareIlaggning == true)
                        {
                            //Stäng av den om den är på
                            //Kolla kommande värde och kontrollera på fältavskiljaren(ev slut på rad)
                            if ((rad.Length == y + 1) || (((y + 1) < rad.Length) && chararray[y + 1] == AktuellFaltavskiljare.GetValueOrDefault() && AktuellFaltavskiljare.HasValue))
                            {
                                // A qualifier closes only when followed by a delimiter or the end
                                // of the line; any other closing qualifier is logged and the field
                                // stays open.
                                textavgransareIlaggning = false;
                            }
                            else
                            {
                                if (felTextavgransareAnvands == false)
                                {
                                    aktuellFillogg.AddFaltavskiljarkontrollRadfel(Faltavskiljarfeltyper.OgiltigTextavgransare, aktuelltRadnr, y + 1, "", "");
                                }
                                felTextavgransareAnvands = true;
                            }

                        }
                        else
                        {
                            //Ta hänsyn till att textavgränsare förväntas i början av raden
                            if (y == 0 || (chararray[y - 1] == AktuellFaltavskiljare))
                            {
                                //Sätt igång att inkludera tecken till det att den stänger igen,
                                //dvs man läser alla tecknen mellan textavgränsarna
                                textavgransareIlaggning = true;
                            }
                            else
                            {
                                if (felTextavgransareAnvands == false)
                                {
                                    aktuellFillogg.AddFaltavskiljarkontrollRadfel(Faltavskiljarfeltyper.OgiltigTextavgransare, aktuelltRadnr, y + 1, "", "");
                                }
                                felTextavgransareAnvands = true;
                            }
                        }
                    }
                    else
                    {
                        //Hanterar det skede då textavgränsare använs i sammandrag med fältavskiljare
                        //om fältavskiljaren (men ej textavgränsare) hittats och ändå är innanför en textavgränsad fältning, räknas
                        //inte kolumnerna eftersom fältet fortsätter efter passerande fältavskiljare
                        if (ettTecken == AktuellFaltavskiljare && AktuellFaltavskiljare.HasValue)
                        {
                            // Runs for every delimiter, even inside an open qualifier, so each new
                            // field can log its own errors again.
                            felTextavgransareAnvands = false;
                            varitIfaltInnan = false;
                            if (textavgransareIlaggning == false)
                            {
                                aktuelltantalkolumner += 1;
                            }
                        }
                        else
                        {
                            //Räknar endast om det ej ingår i texten

                            if (ettTecken != ' ')
                            {
                                isTomRad = false;
                            }
                            if (textavgransareIlaggning == false)
                            {
                                //Kontrollera om det är minus, som då ofta förekommer i början
                                if (ettTecken == '-')
                                {
                                    //Kontrollera att det ej varit några andra tecken innan
                                    if (varitIfaltInnan == true)
                                    {
                                        // A minus sign is allowed only as the first non-space
                                        // character of an unqualified field; this entry is logged
                                        // even when the field already has one.
                                        felTextavgransareAnvands = true;
                                        aktuellFillogg.AddFaltavskiljarkontrollRadfel(Faltavskiljarfeltyper.FaltSaknarTextavgransare,
                                            aktuelltRadnr, y + 1, "", "");
                                    }
                                }
                                if (ettTecken != ' ')
                                {
                                    varitIfaltInnan = true;
                                    if (felTextavgransareAnvands == false)
                                    {
                                        //Kontrollera om fältet har några tecken förutom siffror, decimaler och kommatecken
                                        if (char.IsNumber(ettTecken) == false
                                                && ettTecken != ',' && ettTecken != '.' && ettTecken != '-')
                                        {
                                            felTextavgransareAnvands = true;
                                            aktuellFillogg.AddFaltavskiljarkontrollRadfel(Faltavskiljarfeltyper.FaltSaknarTextavgransare,
                                            aktuelltRadnr, y + 1, "", "");
                                        }
                                    }
                                }
                                else if (varitIfaltInnan == true)
                                {
                                    // A space after content in an unqualified field is an error,
                                    // so "12 ;5" is logged at column 3, while leading spaces are
                                    // allowed.
                                    felTextavgransareAnvands = true;
                                    aktuellFillogg.AddFaltavskiljarkontrollRadfel(Faltavskiljarfeltyper.FaltSaknarTextavgransare,
                                           aktuelltRadnr, y + 1, "", "");
                                }
                            }
                        }

                    }
                }
                //Om textavgränsare ej är angiven
                else
                {
                    //Räknar endast om det ej ingår i texten
                    if (ettTecken == AktuellFaltavskiljare && AktuellFaltavskiljare.HasValue)
                    {
                        aktuelltantalkolumner += 1;
                    }
                    else
                    {
                        // In this branch no qualifier is set, so the test reduces to the character
                        // not being a space.
                        if (ettTecken != ' ' && ((ettTecken != AktuellTextavgransare.GetValueOrDefault()) || !AktuellTextavgransare.HasValue))
                        {
                            isTomRad = false;
                        }
                    }
                }
            }
            return aktuelltantalkolumner;
        }

        private void InitializeArray()
        {
            // Sets every counter back to zero, so counts from an earlier setup do not carry over.
            for (int i = 0; i < countCharArray.Length; i++)
            {
                countCharArray[i] = 0;
            }
        }

        private long HamtaFilstorlek(string filnamnMedSokVag)
        {
            // Takes the size from file system metadata without opening the file.
            FileInfo fileInfo = new FileInfo(filnamnMedSokVag);
            return fileInfo.Length;
        }

        private void rapporteraUtveckling()
        {
            // Example: position 4096 in a 10000-byte file gives 40.96, which Convert.ToInt32
            // rounds to 41; an empty file never gets here, since no line is read and no division
            // by zero can occur.
            if ((RapporteraUtveckling == true) && Bakgrundsarbetare != null)
            {
                decimal andel = ((Convert.ToDecimal(ackumulativTeckenraknare) / aktuellFilstorlek) * 100);
                int andelInt = Convert.ToInt32(andel);
                // Only a higher percentage is sent, so at most about one hundred reports are made
                // per file, and 0 is never reported.
                if (andelInt > andelLastHittills)
                {
                    //Skickar ett meddelande för varje ny procent
                    andelLastHittills = andelInt;
                    // BackgroundWorker throws here unless WorkerReportsProgress is true, so it
                    // must be enabled whenever RapporteraUtveckling is set.
                    Bakgrundsarbetare.ReportProgress(andelLastHittills);
                }
            }

        }
        #endregion
    }
}
