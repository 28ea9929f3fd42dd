/*
 * Writes a readable work log for a delivery package by appending sections to one text file, with
 * one public method for each checking or conversion stage. Each public method opens the file in
 * append mode and writes under a section heading chosen by NyttStycke. It then calls private
 * helpers that format that stage's log objects, and disposes the writer when its using block ends.
 * All output goes through SkrivIndenterat and Skriv, which indent by level and tag errors and
 * warnings with running numbers that the helpers reset at section, file and list boundaries. State
 * carries over between calls on one instance: the first call writes a header, a repeated heading
 * is not printed again, and a total error count grows across calls and decides whether the Excel
 * notice in the metadata check appears.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;
using Soldatec.Kram.Kontroll;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Kram.Kontroll.Pdf;
using Soldatec.Text.Flatfiler.Konvertering;
using System.IO.Abstractions;
using System.Text;

namespace Soldatec.Kram.Arbetslogg
{
    /// <summary>
    /// The file system is reached only through IFileSystem, so any implementation of it can receive
    /// the log. Heading state, header state and the error total live in instance fields, so calls
    /// on the same instance share them and calls on separate instances do not.
    /// </summary>
    public class ArbetsloggWriter(IFileSystem fileSystem, TeckenanalysSettings teckenanalysSettings, string loggFilnamn, string encodingName, string leveransmapp)
    {
        /// <summary>
        /// Path that each public call passes to IFileSystem.File.Open in append mode, so every call
        /// adds to the same file.
        /// </summary>
        public string LoggFilnamn { get; private set; } = loggFilnamn;

        /// <summary>
        /// When false, most lists shrink to counts or disappear: per-item conversion lines, Korrekt
        /// lists, files and record types without errors or warnings, and the detail lines for valid
        /// XML and PDF files.
        /// </summary>
        public bool IsDetaljeradArbetslogg { get; set; } = true; // Som default skriver vi detaljerad arbetslogg. Om det behövs i framtiden kan vi göra möjligt att välja

        /// <summary>
        /// Counts every line written with the error flag over the instance's whole life. Nothing in
        /// the class resets it, so SkrivMetadatakontrollogg also sees errors logged by earlier
        /// calls, such as a failed metadata read.
        /// </summary>
        private int totaltAntalFel = 0;
        /// <summary>
        /// Running number printed in the (***n***) marker. It is reset at each new section and at
        /// many sub-lists, so numbering restarts at 1 inside each file or list block.
        /// </summary>
        private int felnummer = 0;
        /// <summary>
        /// Running number printed in the (###n###) marker, reset at the same points as the error
        /// number.
        /// </summary>
        private int varningnummer = 0;
        /// <summary>
        /// True until the first section starts. It belongs to the instance, not to the file, so a
        /// new instance appending to an existing log writes the header again.
        /// </summary>
        private bool isFirstWrite = true;
        /// <summary>
        /// Last heading printed by NyttStycke. It starts as null, so the first heading always
        /// differs from it and its banner is written.
        /// </summary>
        private string senasteRubrik = null!;
        private IFileSystem fileSystem = fileSystem;
        private TeckenanalysSettings teckenanalysSettings = teckenanalysSettings;
        private string EncodingName { get; set; } = encodingName;
        private string Leveransmapp { get; set; } = leveransmapp;
        /// <summary>
        /// Writer for the current append session. OpenLogFile sets it and Skriv uses it; outside a
        /// public method's using block it is either null or already disposed.
        /// </summary>
        private StreamWriter LoggWriter { get; set; } = null!;

        /// <summary>
        /// Starts a section. It resets the error and warning numbers, writes the log header on the
        /// first call, and writes a banner only when the heading differs from the previous one.
        /// Consecutive calls with the same heading, such as the GRUNDKONTROLL writers, therefore
        /// share one banner while their numbering restarts at 1.
        /// </summary>
        private void NyttStycke(string rubrik)
        {
            felnummer = 0;
            varningnummer = 0;
            if (isFirstWrite)
            {
                // The header holds the current local time in the current culture's format, the
                // delivery folder and a legend for the error and warning markers.
                Skriv("Arbetslogg " + DateTime.Now);
                Skriv("Leveransmapp: " + Leveransmapp);
                Skriv("Fel markeras: (***<nr>***)  -  Varningar markeras: (###<nr>###)");
                isFirstWrite = false;
            }
            else
            {
                // A blank line separates a new heading from the section before it; none is written
                // before the very first banner.
                if (rubrik != senasteRubrik)
                {
                    Skriv("");
                }
            }
            if (rubrik != senasteRubrik)
            {
                // PadRight on a one-character string gives a row of '=' as long as the heading,
                // for example 12 for KONVERTERING. A heading of length 0 or 1 still gives a single
                // '='.
                Skriv("=".PadRight(rubrik.Length, '='));
                Skriv(rubrik);
                Skriv("=".PadRight(rubrik.Length, '='));
            }
            senasteRubrik = rubrik;
        }

        #region Grundkontroll

        /// <summary>
        /// Logs the result of reading one kind of metadata: a count line, then each error as a
        /// numbered error at level 1, or a success line when the sequence is empty.
        /// </summary>
        public void SkrivUtMetadataInlasning(string typAvMetadata, IEnumerable<string> errors)
        {
            // This check runs before the file is opened, so a null sequence leaves the log
            // untouched.
            ArgumentNullException.ThrowIfNull(errors);
            using (OpenLogFile())
            {
                NyttStycke("GRUNDKONTROLL");
                // The count is written before the list. Count, Any and the loop each enumerate the
                // sequence separately.
                Skriv($"INLÄSNING AV {typAvMetadata}  -  Antal fel: {errors.Count()}");
                if (errors.Any())
                {
                    foreach (string error in errors)
                    {
                        // Each of these numbered errors raises totaltAntalFel, which later keeps
                        // the Excel notice in SkrivMetadatakontrollogg from appearing.
                        SkrivIndenterat(1, error, true);
                    }
                }
                else
                {
                    Skriv("Inläsningen lyckades.");
                }
            }
        }

        /// <summary>
        /// Logs checksum deviations under GRUNDKONTROLL. Each deviation carries its own
        /// Avvikelsetyp, so one list can mix numbered errors and numbered warnings, while the
        /// heading counts all of them together as deviations.
        /// </summary>
        public void SkrivUtChecksummekontroll(IEnumerable<ChecksummaFel> errors)
        {
            ArgumentNullException.ThrowIfNull(errors);
            using (OpenLogFile())
            {
                NyttStycke("GRUNDKONTROLL");
                Skriv($"CHECKSUMMEKONTROLL  -  Antal avvikelser: {errors.Count()}");
                if (errors.Any())
                {
                    foreach (ChecksummaFel error in errors)
                    {
                        SkrivIndenterat(1, error.Meddelande, error.Avvikelsetyp);
                    }
                }
                else
                {
                    // Written as plain text with no marker, so it adds nothing to the error count.
                    SkrivIndenterat(1, "Alla filer som listas i METS har korrekta checksummor.");
                }
            }
        }

        #region Överenstämmelse Mets/Metadata (Eard el Aktapost)
        /// <summary>
        /// A null sequence counts as empty. Files present in METS but missing from the other
        /// metadata are warnings when allMustMatch is false; the reverse direction is always an
        /// error.
        /// </summary>
        public void SkrivMetsMetadataMismatch(IEnumerable<string> filerIMetsInteIAndra, IEnumerable<string> filerIAndralInteIMets, string metadataNamn, bool allMustMatch = true)
        {
            // There is no argument check here; null lists are handled inline by the ?. operators
            // and the != null tests below.
            using (OpenLogFile())
            {
                NyttStycke("GRUNDKONTROLL");
                Skriv("ÖVERENSSTÄMMELSE METS/" + metadataNamn);
                // Sums both counts, treating null as 0. For example, null and an empty list give 0
                // and the match line, while 0 and 2 lead to the else branch.
                if ((filerIMetsInteIAndra?.Count() ?? 0) + (filerIAndralInteIMets?.Count() ?? 0) == 0)
                {
                    SkrivIndenterat(1, "Fillistorna i METS och " + metadataNamn + " matchar varandra.");
                }
                else
                {
                    if (filerIMetsInteIAndra != null && filerIMetsInteIAndra.Any())
                    {
                        // Default severity for files that are only in METS. allMustMatch=false
                        // turns them into numbered warnings, which do not raise totaltAntalFel.
                        Avvikelsetyp avvikelsetyp = Avvikelsetyp.Fel;

                        string avvikelsetypSomText = "fel";
                        if (!allMustMatch)
                        {
                            avvikelsetyp = Avvikelsetyp.Varning;
                            avvikelsetypSomText = "varningar";
                        }

                        SkrivIndenterat(1, $"Följande filer finns i METS men inte i {metadataNamn} - Antal {avvikelsetypSomText}: {filerIMetsInteIAndra.Count()}");
                        foreach (string filnamn in filerIMetsInteIAndra)
                        {
                            SkrivIndenterat(2, filnamn, avvikelsetyp);
                        }
                    }
                    if (filerIAndralInteIMets != null && filerIAndralInteIMets.Any())
                    {
                        SkrivIndenterat(1, $"Följande filer finns i {metadataNamn} men inte i METS - Antal fel: {filerIAndralInteIMets.Count()}");
                        foreach (string filnamn in filerIAndralInteIMets)
                        {
                            // Files missing from METS are always numbered errors, whatever
                            // allMustMatch is.
                            SkrivIndenterat(2, filnamn, true);
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Metadatakontroll (Eard el Aktapost)
        /// <summary>
        /// Writes the metadata check result for the original package under GRUNDKONTROLL, in this
        /// order: an optional Excel notice, a summary, the file check, the metadata check and, for
        /// AdbProjekt47 packages only, the list of needed conversions.
        /// </summary>
        public void SkrivMetadatakontrollogg(Paketlogg filkontrollLogg, MetadataPaketlogg metadatakontrollLogg, Paket originalpaket)
        {
            ArgumentNullException.ThrowIfNull(filkontrollLogg);
            ArgumentNullException.ThrowIfNull(metadatakontrollLogg);
            ArgumentNullException.ThrowIfNull(originalpaket);
            using (OpenLogFile())
            {
                NyttStycke("GRUNDKONTROLL");
                // The notice needs Excel metadata, no error logged yet by this instance, no errors
                // in either log, and a package type other than Adb2012. totaltAntalFel is read
                // before the summary and checks below write anything, so only errors from earlier
                // calls count.
                if (originalpaket.Metadatatyp == PaketMetadatatyp.Excel && totaltAntalFel == 0 && filkontrollLogg.AntalFel == 0 && metadatakontrollLogg.AntalFel == 0 && originalpaket.Typ != Pakettyp.Adb2012)
                {
                    // AdbProjekt47 packages get the shorter text; the other types are also told to
                    // move files back to the 'o' folder.
                    if (originalpaket.Typ == Pakettyp.AdbProjekt47)
                    {
                        Skriv("<<<<<<<<<< Ändrar du i Excel-arket måste du börja om från början med Hem-knappen >>>>>>>>>>");
                    }
                    else
                    {
                        Skriv("<<<<<<<<<< Ändrar du i Excel-arket måste du flytta filer tillbaka till 'o'-mappen och börja om från början med Hem-knappen >>>>>>>>>>");
                    }
                }
                // SkrivSammanfattning, SkrivFilkontroll and SkrivMetadatakontroll each reset the
                // error number, so the summary, file check and metadata check number their errors
                // from 1 independently.
                SkrivSammanfattning(originalpaket, metadatakontrollLogg);
                if (filkontrollLogg != null)
                {
                    SkrivFilkontroll(filkontrollLogg);
                }
                else
                {
                    SkrivFilKontrollLoggSaknas();
                }
                if (metadatakontrollLogg != null)
                {
                    SkrivMetadatakontroll(metadatakontrollLogg);
                }
                else
                {
                    SkrivMetadatakontrollLoggSaknas();
                }
                // Only AdbProjekt47 packages get a conversion-need section in this log.
                if (originalpaket.Typ == Pakettyp.AdbProjekt47)
                {
                    SkrivKonverteringsbehov(originalpaket);
                }
            }
        }
        #endregion

        #region Förkonverteringskontroll
        /// <summary>
        /// Logs the pre-conversion check of flat files: the file check, followed by character
        /// analysis and health check taken from the same log.
        /// </summary>
        public void SkrivForkonverteringskontrollogg(Flatfilspaketlogg forkonverteringslogg, Paket originalpaket)
        {
            ArgumentNullException.ThrowIfNull(forkonverteringslogg);
            ArgumentNullException.ThrowIfNull(originalpaket);
            using (OpenLogFile())
            {
                // Clearing the last heading makes NyttStycke write the blank line (unless this is
                // the first write) and the banner, even when the previous call also used
                // FÖRKONVERTERINGSKONTROLL, so every pre-conversion run gets its own banner.
                this.senasteRubrik = "";
                NyttStycke("FÖRKONVERTERINGSKONTROLL");
                // Because a Flatfilspaketlogg is passed, SkrivFilkontroll reports AntalGrundfel
                // here rather than AntalFel.
                SkrivFilkontroll(forkonverteringslogg);
                SkrivTeckenanalysOchHalsokontroll(forkonverteringslogg);
            }
        }
        #endregion

        #region Konvertering
        /// <summary>
        /// Logs what the conversion did, in fixed order: EBCDIC files, record-type splits,
        /// repeating-group splits, unpacking of packed fields with a note on corrupt fields, and
        /// blanking of filler fields. Each part except EBCDIC writes a subheading and then either
        /// one line per item (detailed mode) or a single count line.
        /// </summary>
        public void SkrivKonverteringslogg(Konverteringslogg konverteringslogg)
        {
            ArgumentNullException.ThrowIfNull(konverteringslogg);
            using (OpenLogFile())
            {
                NyttStycke("KONVERTERING");
                // Unlike the other parts, the EBCDIC part is left out entirely when empty, with no
                // 'none' line.
                if (konverteringslogg.Ebcdickonvertering.Count > 0)
                {
                    Skriv("EBCDIC-till-ASCII-konvertering gjordes på följande filer:");
                    foreach (Flatfil flatfil in konverteringslogg.Ebcdickonvertering)
                    {
                        SkrivIndenterat(1, flatfil.Filnamn);
                    }
                }

                // This subheading and the ones after it are always written, each followed either
                // by entries or by a 'none' line.
                Skriv("Posttypsuppdelning");
                if (konverteringslogg.Posttypsuppdelningar.Count > 0)
                {
                    if (IsDetaljeradArbetslogg)
                    {
                        foreach (KonvLoggPosttypsuppdelning posttypsuppdelning in konverteringslogg.Posttypsuppdelningar)
                        {
                            string utLog = $"{posttypsuppdelning.Posttyp.Flatfil.Filnamn}, posttyp '{posttypsuppdelning.Posttyp.Namn}' blir fil {posttypsuppdelning.NyttFilnamn}";
                            SkrivIndenterat(1, utLog);
                        }
                    }
                    else
                    {
                        // Summary mode picks the singular noun for a count of 1 and the plural for
                        // any other count; 0 never gets here because the empty list is handled
                        // below.
                        int antalPosttypsupg = konverteringslogg.Posttypsuppdelningar.Count;
                        string posttypsupplf = "posttypsuppdelningar";
                        if (antalPosttypsupg == 1) { posttypsupplf = "posttypsuppdelning"; }
                        string utLog = $"Det gjordes totalt {antalPosttypsupg} {posttypsupplf}. För mer information välj 'Detaljerad beskrivning'";
                        SkrivIndenterat(1, utLog);
                    }
                }
                else
                {
                    SkrivIndenterat(1, "Ingen posttypsuppdelning");
                }

                Skriv("Uppdelning av repeterande grupper");
                if (konverteringslogg.RepeterandeGrupper.Count > 0)
                {
                    if (IsDetaljeradArbetslogg)
                    {
                        foreach (KonvLoggRepeterandeGrupp repGruppLogg in konverteringslogg.RepeterandeGrupper)
                        {
                            string utLog = $"Repeterande grupp '{repGruppLogg.RepGrupp.Namn}' i fil '{repGruppLogg.RepGrupp.GammalPosttyp.Flatfil.Filnamn}', posttyp '{repGruppLogg.RepGrupp.Posttyp.Namn}' blir fil {repGruppLogg.NyttFilnamn}";
                            SkrivIndenterat(1, utLog);
                        }
                    }
                    else
                    {
                        // Same singular or plural choice as for record-type splits: 1 gives
                        // 'repeterande grupp', more gives 'repeterande grupper'.
                        int antalRepG = konverteringslogg.RepeterandeGrupper.Count;
                        string repg = "repeterande grupper";
                        if (antalRepG == 1) { repg = "repeterande grupp"; }
                        string utLog = $"Totalt konverterades {antalRepG} {repg}. För mer information välj 'Detaljerad beskrivning'";
                        SkrivIndenterat(1, utLog);
                    }
                }
                else
                {
                    SkrivIndenterat(1, "Inga repeterande grupper");
                }

                LoggaUppackning(konverteringslogg.PackadeFält);
                // The corrupt-field note follows the unpacking list at level 1 and only appears
                // when at least one packed-field occurrence was zeroed. It splits the total into
                // blank and other corrupt ones.
                if (konverteringslogg.AntalPackadeFaltSomNollades > 0)
                {
                    string utLog = $"OBS! Totalt {konverteringslogg.AntalPackadeFaltSomNollades} förekomster av packade fält var korrupta och nollställdes vid konverteringen. " +
                        $"Av dessa var {(konverteringslogg.AntalKorruptaBlankaPackadeFält)} 'blanka korrupta' och {(konverteringslogg.AntalKorruptaÖvrigaPackadeFält)} var 'övriga korrupta'.";
                    SkrivIndenterat(1, utLog);
                }
                LoggaBlankning(konverteringslogg.FillerFalt);
            }
        }

        /// <summary>
        /// Writes the unpacking subsection. An empty list gives a single 'none found' line and
        /// returns before the detailed-or-summary choice. In detailed mode each field gets its
        /// unpack count and, if some occurrences were zeroed, a level-2 line splitting them into
        /// blank and other corrupt ones.
        /// </summary>
        private void LoggaUppackning(List<KonvLoggPackatFalt> pfLoggar)
        {
            Skriv("Uppackning av packade fält");
            if (pfLoggar.Count == 0)
            {
                SkrivIndenterat(1, "Inga packade fält kunde hittas");
                return;
            }
            if (IsDetaljeradArbetslogg)
            {
                foreach (KonvLoggPackatFalt packatFaltLogg in pfLoggar)
                {
                    GammaltFalt packatFalt = packatFaltLogg.PackatFalt;
                    string utLog = $"Fältet '{packatFalt.Namn}' i filen '{packatFalt.GammalPosttyp.Flatfil.Filnamn}', posttyp '{packatFalt.Posttyp.Namn}' packades upp {packatFaltLogg.AntalUppackade} ggr.";
                    SkrivIndenterat(1, utLog);
                    if (packatFaltLogg.FinnsNollade)
                    {
                        utLog = $"OBS! Fältet nollades {packatFaltLogg.AntalNollade} ggr p.g.a korrupta packade fält. {packatFaltLogg.AntalKorruptaBlanka} av dessa var 'blanka korrupta' och {packatFaltLogg.AntalKorruptaÖvriga} var 'övriga korrupta'.";
                        SkrivIndenterat(2, utLog);
                    }
                }
            }
            else
            {
                // This counts fields in the list, not the number of unpacked occurrences.
                string utLog = $"{pfLoggar.Count} packade fält packades upp. För mer information välj 'Detaljerad beskrivning'";
                SkrivIndenterat(1, utLog);
            }
        }

        /// <summary>
        /// Same layout as LoggaUppackning, applied to filler fields: 'none found' when empty,
        /// otherwise one line per field or one count line.
        /// </summary>
        private void LoggaBlankning(List<GammaltFalt> falts)
        {
            Skriv("Blankning av filler-fält");
            if (falts.Count == 0)
            {
                SkrivIndenterat(1, "Inga filler-fält kunde hittas");
                return;
            }
            if (IsDetaljeradArbetslogg)
            {
                foreach (GammaltFalt fillerFalt in falts)
                {
                    string utLog = $"Fältet '{fillerFalt.Namn}' i filen '{fillerFalt.GammalPosttyp.Flatfil.Filnamn}', posttyp '{fillerFalt.Posttyp.Namn}' blankades.";
                    SkrivIndenterat(1, utLog);
                }
            }
            else
            {
                string utLog = $"{falts.Count} filler-fält blankades. För mer information välj 'Detaljerad beskrivning'";
                SkrivIndenterat(1, utLog);
            }
        }
        #endregion

        #region Leveranskontroll
        /// <summary>
        /// Logs the delivery check under LEVERANSKONTROLL. Each part appears only when its log
        /// exists, in this order: metadata check (only for a converted package), character and
        /// health check, XML check, PDF check.
        /// </summary>
        public void SkrivUtLeveranskontrollogg(LeveranskontrollLogg leveranskontrollLogg, bool konverteratPaket, MetadataPaketlogg metadatakontrollLogg)
        {
            ArgumentNullException.ThrowIfNull(leveranskontrollLogg);
            // Required even when konverteratPaket is false, because the XML part reads the package
            // from this log.
            ArgumentNullException.ThrowIfNull(metadatakontrollLogg);
            using (OpenLogFile())
            {
                NyttStycke("LEVERANSKONTROLL");
                if (konverteratPaket)
                {
                    SkrivMetadatakontroll(metadatakontrollLogg);
                }
                if (leveranskontrollLogg.Flatfilspaketlogg != null)
                {
                    SkrivTeckenanalysOchHalsokontroll(leveranskontrollLogg.Flatfilspaketlogg);
                }
                if (leveranskontrollLogg.XmlKontroll != null)
                {
                    // The package passed to the XML part comes from the metadata log, not from
                    // leveranskontrollLogg.
                    SkrivXmlLogg(metadatakontrollLogg.Paket, leveranskontrollLogg.XmlKontroll);
                }
                if (leveranskontrollLogg.PdfKontrollLogg != null)
                {
                    SkrivPdfLogg(leveranskontrollLogg.PdfKontrollLogg);
                }
            }
        }
        #endregion

        #region Metoder för grundkontroll
        /// <summary>
        /// Writes the total file count and, for flat-file deliveries, the count of sequential
        /// files. The counts come from originalpaket, while the flat-file test reads the package
        /// held by the metadata log.
        /// </summary>
        private void SkrivSammanfattning(Paket originalpaket, MetadataPaketlogg paketlogg)
        {
            felnummer = 0;
            Skriv("SAMMANFATTNING");
            string utStrang = $"Antal filer i paketet: {originalpaket.AllaFiler.Count}";
            SkrivIndenterat(1, utStrang);
            if (paketlogg.Paket.IsFlatfilsleverans)
            {
                utStrang = $"Antal sekventiella filer i paketet: {originalpaket.AllaFlatfiler.Count()}";
                SkrivIndenterat(1, utStrang);
            }
        }
        /// <summary>
        /// Written in place of the file check when no file check log is supplied.
        /// </summary>
        private void SkrivFilKontrollLoggSaknas()
        {
            Skriv("FILKONTROLL");
            SkrivIndenterat(1, "Filkontroll-logg saknas.");
        }
        /// <summary>
        /// Writes the file check: files on disk missing from metadata, files in metadata missing
        /// from disk, size mismatches and checksum mismatches. Each listed item is a numbered
        /// error, except checksum entries, which follow their own Avvikelsetyp.
        /// </summary>
        private void SkrivFilkontroll(Paketlogg paketlogg)
        {
            felnummer = 0;
            int antalFel;
            // Flat-file logs show AntalGrundfel in the heading; every other Paketlogg shows
            // AntalFel.
            if (paketlogg is Flatfilspaketlogg)
            {
                antalFel = (paketlogg as Flatfilspaketlogg)!.AntalGrundfel;
            }
            else
            {
                antalFel = paketlogg.AntalFel;
            }
            Skriv($"FILKONTROLL  -  Antal fel: {antalFel}");
            if (paketlogg.FilerIMappEjIMetadata.Count > 0)
            {
                SkrivIndenterat(1, "Filer som finns på disk saknas i metadata:");
                foreach (string filnamn in paketlogg.FilerIMappEjIMetadata)
                {
                    SkrivIndenterat(2, filnamn, true);
                }
            }
            else
            {
                SkrivIndenterat(1, "Filerna på disk finns angivna i metadata");
            }
            // Zero files in metadata takes precedence, and the missing-on-disk list is then not
            // shown at all.
            if (paketlogg.AntalFilerIMetadata == 0)
            {
                SkrivIndenterat(1, "Det saknas information om filer i metadata");
            }
            else if (paketlogg.FilerIMetadataEjIMapp.Count > 0)
            {
                SkrivIndenterat(1, "Filer som finns i metadata saknas på disk:");
                foreach (string s in paketlogg.FilerIMetadataEjIMapp)
                {
                    var filnamn = s;
                    // Blank or whitespace names are printed as '<tomt filnamn>' so that the
                    // numbered line is not empty.
                    if (string.IsNullOrWhiteSpace(filnamn))
                    {
                        filnamn = "<tomt filnamn>";
                    }
                    SkrivIndenterat(2, filnamn, true);
                }
            }
            else
            {
                SkrivIndenterat(1, "Filerna som anges i metadata finns på disk");
            }
            if (paketlogg.FilstorlekFel.Count > 0)
            {
                SkrivIndenterat(1, "Filer vars storlek inte stämmer med metadata:");
                foreach (FilstorlekFel felstorlek in paketlogg.FilstorlekFel)
                {
                    SkrivIndenterat(2, $"{felstorlek.Fil.FilnamnMedSokvag} - angiven storlek: {felstorlek.Fil.Storlek}, verklig storlek: {felstorlek.VerkligStorlek}", true);
                }
            }
            else if (paketlogg.AntalFilerIMetadata > 0 && paketlogg.FilerIMetadataEjIMapp.Count == 0)
            {
                SkrivIndenterat(1, "Alla angivna filstorlekar stämmer.");
            }
            // Nothing at all is written when there are no checksum errors.
            if (paketlogg.ChecksummaFel.Count > 0)
            {
                SkrivIndenterat(1, "Filer vars checksumma inte stämmer med metadata:");
                foreach (ChecksummaFel fel in paketlogg.ChecksummaFel)
                {
                    SkrivIndenterat(2, fel.Meddelande, fel.Avvikelsetyp);
                }
            }
        }

        /// <summary>
        /// Lists the conversions the package needs. It first walks files, record types and fields
        /// to collect candidates, then prints each category only when the package's matching Ska
        /// flag is set.
        /// </summary>
        private void SkrivKonverteringsbehov(Paket originalPaket)
        {
            Skriv("KONVERTERINGSBEHOV");
            if (originalPaket.HarKonverteringsbehov)
            {
                // Archive-only packages get a note and a blank level-1 line, but the lists below
                // are still written.
                if (originalPaket.IsEndastArkivering)
                {
                    SkrivIndenterat(1, "Paketet har konverteringsbehov, men kommer att arkiveras i sitt originalformat. ");
                    SkrivIndenterat(1, "Om du vill göra konverteringar, kör standardflödet med kontroll och konverteringar.");
                    SkrivIndenterat(1, "");
                }

                List<GammalPosttyp> posttypslistaPosttypsuppdelning = [];
                List<RepeterandeGrupp> repgruppslistaUppdelningRepgr = [];
                List<GammaltFalt> faltslistaUppackningPackadeFalt = [];
                List<GammaltFalt> faltslistaBlankningFillerFalt = [];
                foreach (GammalFlatfil flatfil in originalPaket.GamlaFlatfiler)
                {
                    foreach (GammalPosttyp posttyp in flatfil.GamlaPosttyper)
                    {
                        // Every record type of a file with several record types is a split
                        // candidate, so a file with three record types adds three entries.
                        if (flatfil.HarFleraPosttyper)
                        {
                            posttypslistaPosttypsuppdelning.Add(posttyp);
                        }
                        foreach (GammaltFalt falt in posttyp.GamlaFalt)
                        {
                            if (falt.IsPackatFalt)
                            {
                                faltslistaUppackningPackadeFalt.Add(falt);
                            }
                            if (falt.IsFillerFalt)
                            {
                                faltslistaBlankningFillerFalt.Add(falt);
                            }
                            // Fields inside a repeating group are also checked for being packed or
                            // filler fields. Only the group's direct IngaendeFalt are walked, and
                            // those are not themselves checked for being groups.
                            if (falt is RepeterandeGrupp)
                            {
                                RepeterandeGrupp repGrupp = (falt as RepeterandeGrupp)!;
                                repgruppslistaUppdelningRepgr.Add(repGrupp);
                                foreach (GammaltFalt ingGFalt in repGrupp.IngaendeFalt)
                                {
                                    if (ingGFalt.IsPackatFalt)
                                    {
                                        faltslistaUppackningPackadeFalt.Add(ingGFalt);
                                    }
                                    if (ingGFalt.IsFillerFalt)
                                    {
                                        faltslistaBlankningFillerFalt.Add(ingGFalt);
                                    }
                                }
                            }
                        }
                    }
                }

                // EBCDIC files are picked by Teckenuppsattning, ignoring case, rather than taken
                // from the lists collected above.
                if (originalPaket.SkaEbcdicKonverteras)
                {
                    SkrivIndenterat(1, "EBCDIC-till-ASCII-konvertering");
                    foreach (Flatfil ffl in originalPaket.GamlaFlatfiler
                                                             .Where(f => f.Teckenuppsattning
                                                             .Equals("EBCDIC", StringComparison.OrdinalIgnoreCase)))
                    {
                        SkrivIndenterat(2, ffl.Filnamn);
                    }
                }

                if (originalPaket.SkaPosttypKonverteras)
                {
                    SkrivIndenterat(1, "Posttypsuppdelning");
                    foreach (GammalPosttyp pt in posttypslistaPosttypsuppdelning)
                    {
                        SkrivIndenterat(2, $"Posttyp '{pt.Namn}' i filen '{pt.Flatfil.Filnamn}'");
                    }
                }
                if (originalPaket.SkaRepeterandeGrupperKonverteras)
                {
                    SkrivIndenterat(1, "Uppdelning av repeterande grupper");
                    foreach (RepeterandeGrupp rgr in repgruppslistaUppdelningRepgr)
                    {
                        SkrivIndenterat(2, $"Repeterande grupp '{rgr.Namn}', posttyp '{rgr.Posttyp.Namn}', fil '{rgr.GammalPosttyp.Flatfil.Filnamn}'");
                    }
                }
                if (originalPaket.SkaPackadeFaltKonverteras)
                {
                    SkrivIndenterat(1, "Uppackning av packade fält");
                    foreach (GammaltFalt packatFalt in faltslistaUppackningPackadeFalt)
                    {
                        SkrivIndenterat(2, $"Packat fält '{packatFalt.Namn}', posttyp '{packatFalt.Posttyp.Namn}', fil '{packatFalt.GammalPosttyp.Flatfil.Filnamn}'");
                    }
                }
                if (originalPaket.SkaFillerFaltBlankas)
                {
                    SkrivIndenterat(1, "Blankning av filler-fält");
                    foreach (GammaltFalt bfalt in faltslistaBlankningFillerFalt)
                    {
                        SkrivIndenterat(2, $"Filler-fält '{bfalt.Namn}', posttyp '{bfalt.Posttyp.Namn}', fil '{bfalt.GammalPosttyp.Flatfil.Filnamn}'");
                    }
                }
            }
            else
            {
                SkrivIndenterat(1, "Leveransen har inga konverteringsbehov.");
            }
        }
        #endregion

        #region Metoder för metadatakontroll
        /// <summary>
        /// True when EnklaFel or any of the six duplicate and tab-mismatch lists holds an entry;
        /// the else-if chain stops at the first non-empty one. Varningar and
        /// FiltyperGemensamTeckenuppsättning are not consulted.
        /// </summary>
        private static bool FinnsFelPaPaketNiva(MetadataPaketlogg paketlogg)
        {
            bool finnsFel = false;
            if (paketlogg.EnklaFel.Count > 0)
            {
                finnsFel = true;
            }
            else if (paketlogg.FilDubbletterIPaketet.FelLista.Count > 0)
            {
                finnsFel = true;
            }
            else if (paketlogg.FilDubbletterIFlik3.FelLista.Count > 0)
            {
                finnsFel = true;
            }
            else if (paketlogg.FilerIFlik2MenInteIFlik3.FelLista.Count > 0)
            {
                finnsFel = true;
            }
            else if (paketlogg.FilerIFlik3MenInteIFlik2.FelLista.Count > 0)
            {
                finnsFel = true;
            }
            else if (paketlogg.PosttyperIFlik2MenInteIFlik3.FelLista.Count > 0)
            {
                finnsFel = true;
            }
            else if (paketlogg.PosttyperIFlik3MenInteIFlik2.FelLista.Count > 0)
            {
                finnsFel = true;
            }
            return finnsFel;
        }

        private void SkrivMetadatakontrollLoggSaknas()
        {
            Skriv("METADATAKONTROLL");
            SkrivIndenterat(1, "Logg för metadatakontroll saknas.");
        }

        /// <summary>
        /// Writes the metadata check in three parts: the package level (Korrekt, errors, warnings,
        /// package error lists), then each file's log, then, for flat-file deliveries other than
        /// AdbProjekt47, a POSTER section. Error and warning numbers restart here.
        /// </summary>
        private void SkrivMetadatakontroll(MetadataPaketlogg paketlogg)
        {
            felnummer = 0;
            varningnummer = 0;
            int antalFel = paketlogg.AntalFel;
            int antalVarningar = paketlogg.AntalVarningar;

            Skriv($"METADATAKONTROLL  -  Antal fel: {antalFel}  Antal varningar: {antalVarningar}");
            // The PAKET heading appears in detailed mode, or in summary mode only when
            // package-level errors exist.
            if (IsDetaljeradArbetslogg || FinnsFelPaPaketNiva(paketlogg))
            {
                Skriv("PAKET");
            }
            // In detailed mode the Korrekt heading is written even when the list is empty.
            if (IsDetaljeradArbetslogg)
            {
                SkrivIndenterat(1, "Korrekt:");
                foreach (string korrektText in paketlogg.KorrektLista)
                {
                    SkrivIndenterat(2, korrektText);
                }
            }

            if (FinnsFelPaPaketNiva(paketlogg))
            {
                SkrivIndenterat(1, "Fel:");
            }

            foreach (string error in paketlogg.EnklaFel)
            {
                SkrivIndenterat(2, error, Avvikelsetyp.Fel);
            }

            // Package warnings are numbered with the warning marker at level 2 and do not raise
            // totaltAntalFel.
            if (paketlogg.Varningar.Count > 0)
            {
                SkrivIndenterat(1, "Varningar:");
            }
            foreach (string error in paketlogg.Varningar)
            {
                SkrivIndenterat(2, error, Avvikelsetyp.Varning);
            }

            // Each list writes its message at level 2 and its entries as numbered errors at level
            // 3, and writes nothing when empty.
            SkrivMetadataPaketFel(2, paketlogg.FilDubbletterIPaketet);
            SkrivMetadataPaketFel(2, paketlogg.FilDubbletterIFlik3);
            SkrivMetadataPaketFel(2, paketlogg.FilerIFlik2MenInteIFlik3);
            SkrivMetadataPaketFel(2, paketlogg.FilerIFlik3MenInteIFlik2);
            SkrivMetadataPaketFel(2, paketlogg.PosttyperIFlik2MenInteIFlik3);
            SkrivMetadataPaketFel(2, paketlogg.PosttyperIFlik3MenInteIFlik2);
            SkrivMetadataPaketFel(2, paketlogg.FiltyperGemensamTeckenuppsättning);

            // Passed by reference so that the FILER heading is printed exactly once, above the
            // first file that produces output, whichever file that is.
            bool filRubrikRedanSkriven = false;
            foreach (MetadataFillogg fillogg in paketlogg.FilloggsLista)
            {
                SkrivFillogg(fillogg, ref filRubrikRedanSkriven);
            }

            if ((paketlogg.Paket.IsFlatfilsleverans) && (paketlogg.Paket.Typ != Pakettyp.AdbProjekt47))
            {
                // The POSTER section is written when any record type has errors or warnings, or in
                // detailed mode. Inside it, record types with neither are skipped unless in
                // detailed mode.
                if (paketlogg.PosttypsloggLista.Sum(l => l.AntalFel) > 0
                    || paketlogg.PosttypsloggLista.Sum(l => l.AntalVarningar) > 0 || IsDetaljeradArbetslogg)
                {
                    Skriv("POSTER");
                    SkrivMetadataPaketFel(1, paketlogg.PosttypsDubbletter);
                    foreach (MetadataPosttypslogg posttypslogg in paketlogg.PosttypsloggLista)
                    {
                        if (posttypslogg.AntalFel > 0 || posttypslogg.AntalVarningar > 0 || IsDetaljeradArbetslogg)
                        {
                            SkrivPosttypslogg(posttypslogg, 1);
                            Skriv("");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a titled list: the list's message at niva and each entry as a numbered error at
        /// niva+1. An empty list writes nothing, not even the title.
        /// </summary>
        private void SkrivMetadataPaketFel(int niva, MetadataFelLista<string> fel)
        {
            if (fel.FelLista.Count == 0)
            {
                return;
            }
            SkrivIndenterat(niva, fel.Felmeddelande);
            foreach (string s in fel.FelLista)
            {
                SkrivIndenterat(niva + 1, s, true);
            }
        }

        /// <summary>
        /// Writes one file's metadata log: a file line, the Korrekt list, file-level errors,
        /// duplicate lists, record types in the wrong position, warnings, and then each record type
        /// at level 2.
        /// </summary>
        private void SkrivFillogg(MetadataFillogg fillogg, ref bool filRubrikRedanSkriven)
        {
            int antalFelFilNiva = 0;
            int antalVarningarFilNiva = 0;
            // The file line appears in detailed mode or when the file has any error or warning;
            // the parts below follow their own conditions.
            if (IsDetaljeradArbetslogg || (fillogg.AntalFel + fillogg.AntalVarningar) > 0)
            {
                if (!filRubrikRedanSkriven)
                {
                    Skriv("FILER");
                    filRubrikRedanSkriven = true;
                }
                SkrivIndenterat(1, $"Filnamn: {fillogg.Fil.FilnamnMedSokvag} ({fillogg.Fil.Filformat})");
            }
            if (IsDetaljeradArbetslogg)
            {
                SkrivIndenterat(2, "Korrekt:");
                foreach (string korrektText in fillogg.KorrektLista)
                {
                    SkrivIndenterat(3, korrektText);
                }
            }
            // The 'Fel:' heading depends on AntalFelPaFilniva, while the entries below come from
            // separate lists, so heading and entries are decided independently.
            if (fillogg.AntalFelPaFilniva > 0)
            {
                SkrivIndenterat(2, "Fel:");
            }
            foreach (string fel in fillogg.EnklaFel)
            {
                antalFelFilNiva++;
                SkrivIndenterat(3, fel, true);
            }
            // Only the keys of the duplicate dictionaries are printed, each as a numbered error at
            // level 4 under the list's message.
            if (fillogg.NyaFilnamnsDubbletter.HasValues())
            {
                SkrivIndenterat(3, fillogg.NyaFilnamnsDubbletter.Felmeddelande);
                foreach (string dubblett in fillogg.NyaFilnamnsDubbletter.FelDictionary.Keys)
                {
                    SkrivIndenterat(4, dubblett, true);
                }
            }
            if (fillogg.PosttypsDubbletter.HasValues())
            {
                SkrivIndenterat(3, fillogg.PosttypsDubbletter.Felmeddelande);
                foreach (string dubblett in fillogg.PosttypsDubbletter.FelDictionary.Keys)
                {
                    SkrivIndenterat(4, dubblett, true);
                }
            }
            // Cast needs every entry of PosttypsloggLista to be a MetadataGammalPosttypslogg, or
            // it throws InvalidCastException. When any record type already has an error on its
            // record-type field value, the wrong-position list is left out.
            bool inteBadaFelen = fillogg.PosttypsloggLista.Cast<MetadataGammalPosttypslogg>().Any(pl => pl.ArPosttypsfaltVarde.IsFel);
            if (fillogg.PosttyperIFelPosition.HasValues() && !inteBadaFelen)
            {
                SkrivIndenterat(3, fillogg.PosttyperIFelPosition.Felmeddelande);
                foreach (Posttyp posttyp in fillogg.PosttyperIFelPosition.FelLista)
                {
                    SkrivIndenterat(4, posttyp.Namn, true);
                }
            }
            if (fillogg.VarningsLista.Count > 0)
            {
                SkrivIndenterat(2, "Varningar:");
            }
            foreach (string varning in fillogg.VarningsLista)
            {
                antalVarningarFilNiva++;
                // Warnings carry the warning marker and do not add to the error total.
                SkrivIndenterat(3, varning, false, true);
            }
            foreach (MetadataPosttypslogg posttypslogg in fillogg.PosttypsloggLista)
            {
                // Record types start at level 2 here, one level deeper than in the POSTER section.
                SkrivPosttypslogg(posttypslogg, 2);
            }
        }

        /// <summary>
        /// Writes one record type and its fields, indented relative to indentStart. The type sits
        /// at indentStart, its Korrekt and Fel headings at +1 and their entries at +2. Each field
        /// sits at +1 and its entries at +3, so with indentStart 2 a field error lands at level 5,
        /// 30 spaces in.
        /// </summary>
        private void SkrivPosttypslogg(MetadataPosttypslogg posttypslogg, int indentStart)
        {
            int antalFelPosttypNiva = 0;
            int antalFelFaltNiva = 0;
            if (IsDetaljeradArbetslogg || (posttypslogg.AntalFel + posttypslogg.AntalVarningar) > 0)
            {
                SkrivIndenterat(indentStart, $"Posttypsnamn: " + posttypslogg.Posttyp.Namn);
            }
            if (IsDetaljeradArbetslogg)
            {
                if (posttypslogg.KorrektLista.Count > 0)
                {
                    SkrivIndenterat(indentStart + 1, "Korrekt:");
                }

                foreach (string korrekt in posttypslogg.KorrektLista)
                {
                    SkrivIndenterat(indentStart + 2, korrekt);
                }
            }
            if (posttypslogg.AntalFelPaPosttypsniva > 0)
            {
                SkrivIndenterat(indentStart + 1, "Fel:");
            }
            foreach (string fel in posttypslogg.EnklaFel)
            {
                antalFelPosttypNiva++;
                SkrivIndenterat(indentStart + 2, fel, true);
            }
            // Duplicate field-name keys are listed under the message, one level deeper, as
            // numbered errors.
            if (posttypslogg.Faltnamnskolumn.FelDictionary.Count > 0)
            {
                SkrivIndenterat(indentStart + 2, posttypslogg.Faltnamnskolumn.Felmeddelande);
                foreach (string dubblett in posttypslogg.Faltnamnskolumn.FelDictionary.Keys)
                {
                    SkrivIndenterat(indentStart + 3, dubblett, true);
                }
            }
            foreach (MetadataFaltlogg faltlogg in posttypslogg.FaltloggLista)
            {
                antalFelFaltNiva = 0;
                // The field line appears in detailed mode or when the field has errors or
                // warnings.
                if (IsDetaljeradArbetslogg || (faltlogg.AntalFel + faltlogg.AntalVarningar) > 0)
                {
                    string utStrang = "Fältnamn: " + faltlogg.Falt.Namn
                        + " (Datatyp: " + faltlogg.Falt.Datatyp;
                    // Excel metadata adds the row number inside the parentheses, for example
                    // '(Datatyp: X, Rad i Excel: 14)'; otherwise the parentheses close right after
                    // the data type.
                    if (faltlogg.Falt.Paket.Metadatatyp == PaketMetadatatyp.Excel)
                    {
                        utStrang += $", Rad i Excel: {faltlogg.Falt.RadIExcel})";
                    }
                    else
                    {
                        utStrang += ")";
                    }
                    SkrivIndenterat(indentStart + 1, utStrang);
                }
                if (IsDetaljeradArbetslogg)
                {
                    if (faltlogg.KorrektLista.Count > 0)
                    {
                        SkrivIndenterat(indentStart + 2, "Korrekt:");
                    }

                    foreach (string korrekt in faltlogg.KorrektLista)
                    {
                        SkrivIndenterat(indentStart + 3, korrekt);
                    }
                }
                // Field 'Fel:' and 'Varningar:' headings depend on the counts, while the entries
                // come from the lists.
                if (faltlogg.AntalFel > 0)
                {
                    SkrivIndenterat(indentStart + 2, "Fel:");
                }
                foreach (string fel in faltlogg.EnklaFel)
                {
                    antalFelFaltNiva++;
                    SkrivIndenterat(indentStart + 3, fel, true);
                }
                if (faltlogg.AntalVarningar > 0)
                {
                    SkrivIndenterat(indentStart + 2, "Varningar:");
                }
                foreach (string varning in faltlogg.VarningsLista)
                {
                    SkrivIndenterat(indentStart + 3, varning, false, true);
                }
            }
        }

        /// <summary>
        /// Makes two passes over the same file logs: character analysis first, then health check.
        /// Each file gets its own counts and resets both numbers, so numbering restarts for each
        /// file in each pass.
        /// </summary>
        private void SkrivTeckenanalysOchHalsokontroll(Flatfilspaketlogg paketlogg)
        {
            Skriv($"TECKENANALYS  -  Antal fel: {paketlogg.AntalTeckenanalysfel}  Antal varningar: {paketlogg.AntalTeckenanalysvarningar}");

            foreach (Flatfilslogg flfslogg in paketlogg.Filloggar)
            {
                felnummer = 0;
                varningnummer = 0;
                SkrivIndenterat(1, $"{flfslogg.Flatfil.Filnamn}");
                SkrivIndenterat(2, $"Antal fel: {flfslogg.AntalTeckenanalysfel}");
                SkrivIndenterat(2, $"Antal varningar: {flfslogg.AntalTeckenanalysvarningar}");
                if (IsDetaljeradArbetslogg)
                {
                    if (flfslogg.TeckenanalysKorrektlista.Count > 0)
                    {
                        SkrivIndenterat(2, "Korrekt:");
                    }

                    foreach (string korrekt in flfslogg.TeckenanalysKorrektlista)
                    {
                        SkrivIndenterat(3, korrekt);
                    }
                }
                if (flfslogg.AntalTeckenanalysfel > 0)
                {
                    SkrivIndenterat(2, "Fel:");
                }
                // Every kind of error in this pass is numbered: file errors and row errors here,
                // and disallowed characters through SkrivTeckenlogg.
                foreach (string fil in flfslogg.Teckenanalysfilfel)
                {
                    SkrivIndenterat(3, fil, true);
                }
                foreach (Feltyplogg ftyp in flfslogg.TeckenanalysRadfel)
                {
                    SkrivIndenterat(3, $"Typ av fel: {ftyp.Feltyp}  Antal: {ftyp.Antal}");
                    foreach (Radlogg rad in ftyp.Radlogg)
                    {
                        SkrivIndenterat(4, SkapaMeddelande(rad.Radnr, rad.Kolumn, rad.Posttypsnamn, rad.Beskrivning), true);
                    }
                }
                // Disallowed characters are grouped by character, and each row where one occurs
                // gets its own error number.
                if (flfslogg.Teckenfel.Count > 0)
                {
                    SkrivIndenterat(3, "Otillåtna tecken:");
                    foreach (Teckenlogg tlogg in flfslogg.Teckenfel)
                    {
                        SkrivTeckenlogg(tlogg, true, false);
                    }
                }
                if (flfslogg.AntalTeckenanalysvarningar > 0)
                {
                    SkrivIndenterat(2, "Varningar:");
                }
                // File-level and row warnings in this pass carry no marker; only the
                // suspicious-character rows below get warning numbers.
                foreach (string fil in flfslogg.Teckenanalysfilvarningar)
                {
                    SkrivIndenterat(3, fil);
                }
                foreach (Feltyplogg ftyp in flfslogg.TeckenanalysRadvarningar)
                {
                    SkrivIndenterat(3, $"Typ av varning: {ftyp.Feltyp}  Antal: {ftyp.Antal} ");
                    foreach (Radlogg rad in ftyp.Radlogg)
                    {
                        SkrivIndenterat(4, SkapaMeddelande(rad.Radnr, rad.Kolumn, rad.Posttypsnamn, rad.Beskrivning));
                    }
                }
                if (flfslogg.Teckenvarningar.Count > 0)
                {
                    SkrivIndenterat(3, "Suspekta tecken:");
                    foreach (Teckenlogg tlogg in flfslogg.Teckenvarningar)
                    {
                        SkrivTeckenlogg(tlogg, false, true);
                    }
                }
            }

            // Health check pass over the same files, with its own totals in the heading.
            Skriv($"HÄLSOKONTROLL  -  Antal fel: {paketlogg.AntalHalsokontrollfel}  Antal varningar: {paketlogg.AntalHalsokontrollvarningar}");

            foreach (Flatfilslogg flfslogg in paketlogg.Filloggar)
            {
                felnummer = 0;
                varningnummer = 0;
                SkrivIndenterat(1, $"{flfslogg.Flatfil.Filnamn}");
                SkrivIndenterat(2, $"Antal fel: {flfslogg.AntalHalsokontrollfel}");
                SkrivIndenterat(2, $"Antal varningar: {flfslogg.AntalHalsokontrollvarningar}");
                if (IsDetaljeradArbetslogg)
                {
                    if (flfslogg.HalsokontrollKorrektlista.Count > 0)
                    {
                        SkrivIndenterat(2, "Korrekt:");
                    }

                    foreach (string korrekt in flfslogg.HalsokontrollKorrektlista)
                    {
                        SkrivIndenterat(3, korrekt);
                    }
                }
                if (flfslogg.AntalHalsokontrollfel > 0)
                {
                    felnummer = 0;
                    varningnummer = 0;
                    SkrivIndenterat(2, "Fel:");
                }
                foreach (string fil in flfslogg.Halsokontrollfilfel)
                {
                    SkrivIndenterat(3, fil, true);
                }
                foreach (Feltyplogg ftyp in flfslogg.HalsokontrollRadfel)
                {
                    SkrivIndenterat(3, $"Typ av fel: {ftyp.Feltyp}  Antal: {ftyp.Antal}");
                    foreach (Radlogg rad in ftyp.Radlogg)
                    {
                        // Every row error is numbered and counted, as in the character analysis
                        // above.
                        SkrivIndenterat(4, SkapaMeddelande(rad.Radnr, rad.Kolumn, rad.Posttypsnamn, rad.Beskrivning), true);
                    }
                }
                if (flfslogg.AntalHalsokontrollvarningar > 0)
                {
                    SkrivIndenterat(2, "Varningar:");
                }
                // Health-check file warnings carry no marker, while the row warnings below are
                // numbered.
                foreach (string fil in flfslogg.Halsokontrollfilvarningar)
                {
                    SkrivIndenterat(3, fil);
                }
                foreach (Feltyplogg ftyp in flfslogg.HalsokontrollRadvarningar)
                {
                    SkrivIndenterat(3, $"Typ av varning: {ftyp.Feltyp}  Antal: {ftyp.Antal}");
                    foreach (Radlogg rad in ftyp.Radlogg)
                    {
                        SkrivIndenterat(4, SkapaMeddelande(rad.Radnr, rad.Kolumn, rad.Posttypsnamn, rad.Beskrivning), false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one character's heading line at level 4 and each row where it occurs at level 5,
        /// numbered as error or warning according to the flags. Control characters are labelled
        /// 'Kontrolltecken', followed by the character itself when a settings list names it; other
        /// characters are shown in quotes.
        /// </summary>
        private void SkrivTeckenlogg(Teckenlogg teckenlogg, bool isFel, bool isVarning)
        {
            // ConvertFromUtf32 throws ArgumentOutOfRangeException for values above 0x10FFFF or
            // inside the surrogate range, so the stored value must be a valid code point.
            string tecken = char.ConvertFromUtf32(teckenlogg.TeckenIDecimalform);
            string teckenRubrik;
            if (char.IsControl(tecken, 0))
            {
                teckenRubrik = "Kontrolltecken" + HämtaTeckenEncoded(teckenlogg);
            }
            else
            {
                teckenRubrik = "Tecken '" + tecken + "'";
            }
            string avvikelsetypSomText = "fel";
            if (isVarning)
            {
                avvikelsetypSomText = "varningar";
            }
            // The comparison is exact and case-sensitive. UTF-8 files show the code point as eight
            // hex digits plus its UTF-8 bytes, so 233 gives 'U+000000E9' and 'C3 A9'. Other files
            // show at least two hex digits, so 233 gives 'E9'.
            if (teckenlogg.Fillogg.Flatfil.Teckenuppsattning == "UTF-8")
            {
                string hexTeckenUtf32 = teckenlogg.TeckenIDecimalform.ToString("X8");
                string hexTeckenUtf8 = GetHexUtf8Tecken(teckenlogg.TeckenIDecimalform);
                SkrivIndenterat(4, $"{teckenRubrik} (Hexadecimalt U+{hexTeckenUtf32}, UTF-8 '{hexTeckenUtf8}') -  Antal {avvikelsetypSomText}: {teckenlogg.AntalRadfel}");
            }
            else
            {
                string hexTeckenUtf32 = teckenlogg.TeckenIDecimalform.ToString("X2");
                SkrivIndenterat(4, $"{teckenRubrik} " + $"(Hexadecimalt {hexTeckenUtf32}) -  Antal {avvikelsetypSomText}: {teckenlogg.AntalRadfel}");
            }
            foreach (Radlogg rad in teckenlogg.Radlogg)
            {
                SkrivIndenterat(5, SkapaMeddelande(rad.Radnr, rad.Kolumn, rad.Posttypsnamn, rad.Beskrivning), isFel, isVarning);
            }
        }

        /// <summary>
        /// Encodes the code point as UTF-8 and joins the bytes as two-digit hex separated by
        /// spaces; for example, 8364 gives 'E2 82 AC'. The Rune constructor throws for values that
        /// are not Unicode scalar values.
        /// </summary>
        private static string GetHexUtf8Tecken(int teckenIDecimalform)
        {
            Rune rune = new(teckenIDecimalform);
            byte[] utf8Bytes = new byte[rune.Utf8SequenceLength];
            rune.EncodeToUtf8(utf8Bytes);
            return string.Join(" ", utf8Bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Returns the character in quotes with a leading space when its byte is in a settings
        /// list, and an empty string otherwise. The cast to byte keeps only the low 8 bits, so
        /// 0x0181 is looked up as 0x81. UTF-8 files check the Unicode list first; any file that
        /// fails that check is then tried against the ISO-8859-1 list.
        /// </summary>
        private string HämtaTeckenEncoded(Teckenlogg teckenlogg)
        {
            if (teckenlogg.Fillogg.Flatfil.Teckenuppsattning == "UTF-8"
                && teckenanalysSettings.UnicodeTeckenSomGerVarning.Contains((byte)teckenlogg.TeckenIDecimalform))
            {
                return $" '{char.ConvertFromUtf32(teckenlogg.TeckenIDecimalform)}'";
            }
            else if (teckenanalysSettings.Iso88591TeckenSomGerVarning.Contains((byte)teckenlogg.TeckenIDecimalform))
            {
                // Code page 1252 is not built into .NET Core, so GetEncoding(1252) throws unless a
                // provider such as CodePagesEncodingProvider has been registered.
                return $" '{Encoding.GetEncoding(1252).GetString(new[] { (byte)teckenlogg.TeckenIDecimalform })}'";
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the XML check. Erms and Personnel packages first get a summary with attachment
        /// counts (Erms also gets case and document counts) and an extra missing-attachment count
        /// in the heading. Each XML file is then listed with its errors.
        /// </summary>
        private void SkrivXmlLogg(Paket originalpaket, XmlKontroll xmlKontroll)
        {
            if (originalpaket.Typ == Pakettyp.Erms || originalpaket.Typ == Pakettyp.Personnel)
            {
                string utStrang = "SUMMERING";
                // When any XML error exists, the note warns that the summary counts come only from
                // error-free files.
                if (xmlKontroll.AntalXmlFel > 0)
                {
                    utStrang += " - OBS! Nedanstående beräkning grundar sig endast på de filer som är felfria. Det är alltså inte kompletta uppgifter.";
                }
                Skriv($"{utStrang}");
            }
            if (originalpaket.Typ == Pakettyp.Erms)
            {
                SkrivIndenterat(1, $"Antal ärenden: {xmlKontroll.AntalArenden}");
                SkrivIndenterat(1, $"Antal handlingar: {xmlKontroll.AntalHandlingar}");
            }
            if (originalpaket.Typ == Pakettyp.Erms || originalpaket.Typ == Pakettyp.Personnel)
            {
                // The attachment reference count is set beside the package's total file count, for
                // example '40 (45 filer totalt)'.
                SkrivIndenterat(1, $"Antal bilage-referenser: {xmlKontroll.Bilagor.Count} ({originalpaket.AllaFiler.Count} filer totalt)");
                if (IsDetaljeradArbetslogg)
                {
                    // Unreferenced files are listed without numbers and only in detailed mode.
                    SkrivIndenterat(1, $"Filer som inte finns refererade som bilagor:");
                    foreach (Fil bilaga in xmlKontroll.FilerSomInteÄrBilagor)
                    {
                        SkrivIndenterat(2, $"{bilaga.FilnamnMedSokvag}");
                    }
                }
            }
            string utStringXml = $"XML-KONTROLL -  Antal fel: {xmlKontroll.AntalXmlFel}";
            if (originalpaket.Typ == Pakettyp.Erms || originalpaket.Typ == Pakettyp.Personnel)
            {
                utStringXml += $"  -  Antal fel-refererade bilagor: {xmlKontroll.AntalSaknadeBilagor}";
            }
            Skriv(utStringXml);
            foreach (XmlFilslogg xmlffl in xmlKontroll.XmlFilsloggar)
            {
                felnummer = 0;
                SkrivIndenterat(1, xmlffl.Fil.FilnamnMedSokvag);
                SkrivIndenterat(2, $"Antal fel: {xmlffl.XmlErrorCount}");
                if (IsDetaljeradArbetslogg && xmlffl.XmlErrorCount == 0)
                {
                    SkrivIndenterat(2, $"Filen är korrekt XML enligt bifogade och refererade scheman.");
                }
                // Each XML error is written through its ToString at level 3 without a marker, so
                // these errors are not numbered and do not add to totaltAntalFel.
                foreach (var xmlError in xmlffl.XmlErrors)
                {
                    SkrivIndenterat(3, xmlError.ToString());
                }
                if (originalpaket.Typ == Pakettyp.Erms || originalpaket.Typ == Pakettyp.Personnel)
                {
                    // Missing attachments are reported only for files without XML errors.
                    if (xmlffl.XmlErrorCount == 0)
                    {
                        SkrivIndenterat(2, $"Antal bilagor som refereras i filen men saknas i leveransen: {xmlffl.AntalSaknadeBilagor}");
                        if (IsDetaljeradArbetslogg && xmlffl.AntalSaknadeBilagor == 0)
                        {
                            SkrivIndenterat(2, $"Filens refererade bilagor finns med i metadata och på disk.");
                        }
                        foreach (var saknadBilaga in xmlffl.SaknadeBilagor)
                        {
                            SkrivIndenterat(3, saknadBilaga);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the PDF check. A general error replaces the whole section with its message and
        /// returns. Otherwise the section shows a count of invalid files out of all files, the tool
        /// version, and then each file with a blank line before it.
        /// </summary>
        private void SkrivPdfLogg(PdfKontrollLogg pdfKontrollLogg)
        {
            if (!string.IsNullOrEmpty(pdfKontrollLogg.GenerelltFel))
            {
                Skriv($"PDF-KONTROLL - FEL");
                Skriv(pdfKontrollLogg.GenerelltFel);
                return;
            }
            // For example, 2 invalid files out of 7 gives 'Antal filer som har fel: 2 av 7'.
            Skriv($"PDF-KONTROLL -  Antal filer som har fel: {pdfKontrollLogg.Filloggar.Count(l => !l.IsValid)} av {pdfKontrollLogg.Filloggar.Count}");
            Skriv("Kontrollen genomförd med veraPDF v" + pdfKontrollLogg.PdfToolVersion);
            Skriv("För detaljer, se VeraPdf-loggarna i dokumentationsmappen.");
            foreach (PdfFilslogg pdfFilslogg in pdfKontrollLogg.Filloggar)
            {
                SkrivIndenterat(1, "");
                string result = pdfFilslogg.IsValid ? " ok" : "fel finns";
                SkrivIndenterat(1, $"{pdfFilslogg.Fil.FilnamnMedSokvag} - kontrollerad som {pdfFilslogg.ValidatedAs}: {result}");
                if (IsDetaljeradArbetslogg && pdfFilslogg.IsValid)
                {
                    SkrivIndenterat(2, "Filen är korrekt " + pdfFilslogg.ValidatedAs + " enligt veraPDF.");
                }
                // Only invalid files that have a message get a numbered error line.
                if (!pdfFilslogg.IsValid && !string.IsNullOrEmpty(pdfFilslogg.Message))
                {
                    SkrivIndenterat(2, pdfFilslogg.Message, Avvikelsetyp.Fel);
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a row message from row number and position, adding record type and description
        /// only when they are non-empty. A null column prints 'Okänd'; for example, row 12, column
        /// null, record type 'A' and an empty description give 'Radnr: 12 - Position: Okänd -
        /// Posttyp: A'.
        /// </summary>
        private static string SkapaMeddelande(int radnr, int? kolumn, string posttypsnamn, string beskrivning)
        {
            string kolumnSomText;
            if (kolumn == null)
            {
                kolumnSomText = "Okänd";
            }
            else
            {
                kolumnSomText = kolumn.ToString()!;
            }
            if (string.IsNullOrEmpty(posttypsnamn) && string.IsNullOrEmpty(beskrivning))
            {
                return $"Radnr: {radnr} - Position: {kolumnSomText}";
            }
            else if (string.IsNullOrEmpty(posttypsnamn))
            {
                return $"Radnr: {radnr} - Position: {kolumnSomText} - Beskrivning: {beskrivning}";
            }
            else if (string.IsNullOrEmpty(beskrivning))
            {
                return $"Radnr: {radnr} - Position: {kolumnSomText} - Posttyp: {posttypsnamn}";
            }
            else
            {
                return $"Radnr: {radnr} - Position: {kolumnSomText} - Posttyp: {posttypsnamn} - Beskrivning: {beskrivning}";
            }
        }

        /// <summary>
        /// Maps Avvikelsetyp onto the two flags: Fel and Varning get their markers, and any other
        /// value is written as plain text.
        /// </summary>
        private void SkrivIndenterat(int niva, string utStrang, Avvikelsetyp avvikelsetyp)
        {
            bool isFel = false;
            bool isVarning = false;
            if (avvikelsetyp == Avvikelsetyp.Fel)
            {
                isFel = true;
            }
            else if (avvikelsetyp == Avvikelsetyp.Varning)
            {
                isVarning = true;
            }
            SkrivIndenterat(niva, utStrang, isFel, isVarning);
        }

        /// <summary>
        /// Indents by 6 spaces per level and, for errors or warnings, appends a numbered marker
        /// after five spaces. Padding to the text's length plus the indent adds exactly that many
        /// spaces, so level 2 with the third error gives 12 spaces, the text and '     (***3***)'.
        /// Errors also raise totaltAntalFel, and isFel wins when both flags are set.
        /// </summary>
        private void SkrivIndenterat(int niva, string utStrang, bool isFel = false, bool isVarning = false)
        {
            const int ANTAL_PER_NIVA = 6;
            int antalIndent = niva * ANTAL_PER_NIVA;
            if (isFel)
            {
                felnummer++;
                utStrang = $"{utStrang}" + $"     (***{felnummer}***)";
                Skriv(utStrang.PadLeft(utStrang.Length + antalIndent));
                totaltAntalFel++;
            }
            else if (isVarning)
            {
                varningnummer++;
                utStrang = $"{utStrang}" + $"     (###{varningnummer}###)";
                Skriv(utStrang.PadLeft(utStrang.Length + antalIndent));
            }
            else
            {
                Skriv(utStrang.PadLeft(utStrang.Length + antalIndent));
            }
        }

        /// <summary>
        /// Opens or creates the log in append mode and wraps it in a writer using the configured
        /// encoding; Encoding.GetEncoding throws for an unknown name. Each public method disposes
        /// the returned writer in its using block, which also closes the stream. On a seekable
        /// stream already past position 0, StreamWriter skips the byte order mark, so one is
        /// written only when the file is empty.
        /// </summary>
        private StreamWriter OpenLogFile()
        {
            var fileStream = fileSystem.File.Open(LoggFilnamn, FileMode.Append);
            LoggWriter = new StreamWriter(fileStream, Encoding.GetEncoding(EncodingName));
            return LoggWriter;
        }

        /// <summary>
        /// Writes one line to the open writer, so it works only inside a public method's using
        /// block, after OpenLogFile.
        /// </summary>
        private void Skriv(string msg)
        {
            LoggWriter.WriteLine(msg);
        }
    }
}
