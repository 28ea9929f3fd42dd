/*
 * Checks the flat files of a delivery package against their metadata, reading each file row by row
 * as raw bytes and logging errors, warnings and passed checks to a shared package log. Kontrollera
 * creates the log, runs the folder checks for AdbProjekt47 packages and then walks every flat file
 * in turn. For each file, KontrolleraFlatfil resets the per-file fields, reads the rows and sends
 * each row through record-type lookup, length check, character analysis and field checks. Summary
 * steps then read those fields to build the lists of passed checks. The fields hold only the
 * current file's state, so the steps must run in this order for one file at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FileHelpers;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class Flatfilskontroll : Baskontroll, IFlatfilskontroll
{
    /// <summary>
    /// Log for the whole package; Kontrollera replaces it with a new Flatfilspaketlogg on each
    /// call.
    /// </summary>
    public Paketlogg Paketlogg { get; set; }

    /// <summary>
    /// Per-file state shared by the row-level methods; KontrolleraPaket sets the file and its log,
    /// and KontrolleraFlatfil resets the other fields before each file is read.
    /// </summary>
    private Flatfil aktuellFil;
    private Flatfilslogg aktuellFillogg;
    private Posttyp aktuellPosttyp;
    private int aktuelltRadnr;
    /// <summary>
    /// These flags start true for each file and are only ever set to false, so the summary of
    /// passed checks reports a check only if no row broke it.
    /// </summary>
    private bool filenHarKorrektFillangd;
    private bool filensRaderHarKorrektLangd;
    private bool antalSeparatedKolumnerStammer;
    private bool ingaTommaRaderIFilen;
    private bool allaRaderIFilenharkorrektPosttyp;
    private bool ingaTommaPrimarnycklarIFilen;
    
    /// <summary>
    /// Bytes read so far, terminators included. It is never reset here, so it keeps growing across
    /// files and drives overall progress; the relative counter restarts at zero after each progress
    /// report.
    /// </summary>
    private long teckenraknare;
    private long relativTeckenraknare;
        
    private ITeckenanalys teckenanalys;
    private IFaltkontroll faltkontroll;
    private readonly IGrundkontroll grundkontroll;

    /// <summary>
    /// Passed to the folder check as files to ignore; it starts empty and nothing in this class
    /// adds to it.
    /// </summary>
    public List<string> FilerSomIgnorerasVidFilkontroll { get; private set; } = new();
        
    private EbcdicToAsciiMapper ebcdicToAscii = new EbcdicToAsciiMapper();
    /// <summary>
    /// Record types actually seen in the current file, each added once; KontrolleraPaket replaces
    /// it with a new list for every file.
    /// </summary>
    private List<Posttyp> posttypskontrollista = new List<Posttyp>();
    private bool endastRadslutSomAngesIMetadata = true;

    public Flatfilskontroll(ITeckenanalys teckenanalys, IFaltkontroll faltkontroll, IGrundkontroll grundkontroll)
    {
        this.teckenanalys = teckenanalys;
        this.faltkontroll = faltkontroll;
        this.grundkontroll = grundkontroll;
    }

    public bool EndastRadslutSomAngesIMetadata => endastRadslutSomAngesIMetadata;

    /// <summary>
    /// The terminator flag is reset for each file, so beyond the logged error count this reflects
    /// only the last file that was read.
    /// </summary>
    public override bool FinnsFel => (Paketlogg.AntalFel > 0) || !EndastRadslutSomAngesIMetadata;

    public bool FinnsVarningar => (Paketlogg.AntalVarningar > 0);

    /// <summary>
    /// Typed view of Paketlogg; the getter returns null if the log is some other Paketlogg type.
    /// </summary>
    public Flatfilspaketlogg Flatfilspaketlogg
    {
        get { return Paketlogg as Flatfilspaketlogg; }
        set { Paketlogg = value; }
    }


    /// <summary>
    /// Entry point and the only method that sets Paket and the log, so it must run before any other
    /// check. The folder and file check runs only for AdbProjekt47 packages and shares the same
    /// log. Checksums are skipped when this is a pre-conversion check.
    /// </summary>
    public void Kontrollera(Paket paket, string inputpath, bool isForkonverteringskontroll = false)
    {
        ArgumentNullException.ThrowIfNull(paket);

        Paket = paket;
        Flatfilspaketlogg = new Flatfilspaketlogg(paket.Metadatatyp, Globals.MaxAntalLoggRader, true, true, false);
            
        grundkontroll.Paketlogg = Flatfilspaketlogg;
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            var parameter = new GrundkontrollInput
            {
                RootPath = inputpath,
                HasMetadataErrors = false,
                FilesToIgnore = FilerSomIgnorerasVidFilkontroll,
                ShouldGenerateChecksums = !isForkonverteringskontroll
            };

            grundkontroll.KontrolleraMappOchFiler(paket, parameter);
        }

        // Progress is counted in bytes read, so the breakpoint is based on the combined size of
        // all flat files.
        SättBrytpunktFörProgressBar(Paket.SammanlagdFlatfilsstorlek);

        KontrolleraPaket();
    }

    /// <summary>
    /// Explicit interface members that only forward to the base class values.
    /// </summary>
    ProgressUpdated IFlatfilskontroll.UpdateProgress
    {
        get => base.UpdateProgress;
        set => base.UpdateProgress = value;
    }

    int IFlatfilskontroll.AntalInformationsenheter
    {
        get => base.AntalInformationsenheter;
        set => base.AntalInformationsenheter = value;
    }

    /// <summary>
    /// Files with size zero or a blank path are skipped without a log. A file whose read fails
    /// stops after its error and gets no summaries, and its record types are not marked as present.
    /// </summary>
    private void KontrolleraPaket()
    {
        foreach (var _fil in Paket.AllaFlatfiler)
        {
            if (_fil.Storlek == 0 || string.IsNullOrWhiteSpace(_fil.FilnamnMedTotalSokvag))
                continue;

            aktuellFil = _fil;
            aktuellFillogg = new Flatfilslogg(Flatfilspaketlogg, _fil);
            posttypskontrollista = [];

            if (!KontrolleraFlatfil(_fil, _fil.FilnamnMedTotalSokvag))
                continue;

            // Runs after the whole file is read, because only then does posttypskontrollista hold
            // every record type seen.
            if (Paket.Typ == Pakettyp.AdbProjekt47)
                KontrolleraFilensPosttyper();

            FyllHalsokontrollKorrektlista();
            KontrolleraRadslutIFil();
            FyllTeckenanalysKorrektlista();

            foreach (var _posttyp in posttypskontrollista)
                _posttyp.FinnsIFlatfilen = true;
        }
    }

    /// <summary>
    /// Adds a passed-check message only for each category with no logged entries. The terminator
    /// flag comes from KontrolleraRadslutIFil, so that must run first.
    /// </summary>
    private void FyllTeckenanalysKorrektlista()
    {
        if (aktuellFillogg.Teckenfel.Count == 0)
            aktuellFillogg.TeckenanalysKorrektlista.Add("Inga otillåtna tecken hittades.");

        if (aktuellFillogg.Teckenvarningar.Count == 0)
            aktuellFillogg.TeckenanalysKorrektlista.Add("Inga suspekta tecken hittades.");

        if (endastRadslutSomAngesIMetadata)
            aktuellFillogg.TeckenanalysKorrektlista.Add("Inga radslutstecken utöver de som anges i metadata hittades.");
    }

    private void FyllHalsokontrollKorrektlista()
    {
        if (filenHarKorrektFillangd)
            aktuellFillogg.HalsokontrollKorrektlista.Add($"Korrekt filstorlek: {aktuellFil.Storlek}.");

        // aktuelltRadnr holds the total row count once the read has finished.
        if (aktuelltRadnr == aktuellFil.AntalPoster)
            aktuellFillogg.HalsokontrollKorrektlista.Add($"Antal poster stämmer: {aktuelltRadnr}.");

        if (aktuellFil.FilFormatInfo.Type == FileFormatType.Fixed && filensRaderHarKorrektLangd)
            aktuellFillogg.HalsokontrollKorrektlista.Add("Alla rader i filen har korrekt längd.");

        if (aktuellFil.FilFormatInfo.Type == FileFormatType.Separated && antalSeparatedKolumnerStammer)
            aktuellFillogg.HalsokontrollKorrektlista.Add("Alla rader i filen har rätt antal kolumner.");

        // These track whether metadata defines any key, integer or string field at all, so a check
        // is not reported as passed when nothing of that kind was tested.
        var kontrolleratPrimärnyckel = false;
        var kontrolleratHeltal = false;
        var kontrolleratSträng = false;

        foreach (var posttyp in aktuellFil.Posttyper)
        {
            foreach (var falt in posttyp.Falts)
            {
                if (falt.Primarnyckel)
                    kontrolleratPrimärnyckel = true;

                if (falt.Datatyp.Equals("integer", StringComparison.OrdinalIgnoreCase))
                    kontrolleratHeltal = true;
                else if (falt.Datatyp.Equals("string", StringComparison.OrdinalIgnoreCase))
                    kontrolleratSträng = true;
            }
        }

        if (kontrolleratPrimärnyckel && ingaTommaPrimarnycklarIFilen)
            aktuellFillogg.HalsokontrollKorrektlista.Add("Det finns inga tomma primärnycklar i filen.");

        // The row-length flag is also required because a row with the wrong length, or an unknown
        // record type, never reaches the blank-row test.
        if (ingaTommaRaderIFilen && filensRaderHarKorrektLangd)
            aktuellFillogg.HalsokontrollKorrektlista.Add("Hittade inga rader med bara blanktecken.");

        if (kontrolleratSträng && faltkontroll.IngaSträngarBörjarMedBlanktecken && filensRaderHarKorrektLangd)
            aktuellFillogg.HalsokontrollKorrektlista.Add("Inga strängar börjar med blanktecken.");
            
        // Both field check flags live on faltkontroll and are reset per file in
        // KontrolleraFlatfil.
        if (kontrolleratHeltal && faltkontroll.AllaTestadeIntegerFältÄrOk)
            aktuellFillogg.HalsokontrollKorrektlista.Add("Alla fält av datatypen integer innehåller korrekta värden.");
            
        if (Paket.Typ == Pakettyp.AdbProjekt47 && allaRaderIFilenharkorrektPosttyp)
        {
            aktuellFillogg.HalsokontrollKorrektlista.Add("Alla rader i filen har korrekta posttyper.");
            aktuellFillogg.HalsokontrollKorrektlista.Add("Alla posttyper som anges i metadata återfinns i filen.");
        }
    }

    /// <summary>
    /// Reports only after at least one breakpoint's worth of bytes has been read since the last
    /// report. The value sent is the total bytes read divided by the breakpoint, capped at
    /// AntalInformationsenheter so the bar can't pass its end.
    /// </summary>
    private void RapporteraUtveckling()
    {
        if (UpdateProgress != null && AntalInformationsenheter > 0 && relativTeckenraknare >= informationsbrytpunkt)
        {
            relativTeckenraknare = 0;
            int progress = Convert.ToInt32(teckenraknare / informationsbrytpunkt);
            if (progress > AntalInformationsenheter)
                progress = AntalInformationsenheter;

            UpdateProgress(progress);
        }
    }

    /// <summary>
    /// Returns true when the whole file was read, even if rows had errors or the row count
    /// differed, and false when the file is missing or reading stopped. False makes the caller skip
    /// the summaries for this file.
    /// </summary>
    private bool KontrolleraFlatfil(Flatfil fil, string filnamn)
    {
        aktuelltRadnr = 0;
        filenHarKorrektFillangd = true;
        filensRaderHarKorrektLangd = true;
        antalSeparatedKolumnerStammer = true;
        ingaTommaRaderIFilen = true;
        allaRaderIFilenharkorrektPosttyp = true;
        ingaTommaPrimarnycklarIFilen = true;
        endastRadslutSomAngesIMetadata = true;
        aktuellPosttyp = null;
        // The field checker keeps its own pass flags, so they are reset here along with the fields
        // of this class.
        faltkontroll.AllaTestadeIntegerFältÄrOk = true;
        faltkontroll.IngaSträngarBörjarMedBlanktecken = true;

        Radslutstyp radslut;
                
        // Only "LF" selects LF; any other value, including an empty one, makes the reader expect
        // CR+LF.
        if (fil.Postslutsmarkor == "LF")
            radslut = Radslutstyp.LF;
        else
            radslut = Radslutstyp.CRLF;

        try
        {
            using (var flatfilsStreamReader = new FlatfilsStreamReader(filnamn, radslut))
            {
                // Compares the size the reader reports with the size given in metadata.
                filenHarKorrektFillangd = flatfilsStreamReader.HamtaFilstorlek() == fil.Storlek;
                byte[] rad = null;
                try
                {
                    while (! flatfilsStreamReader.EndOfFile)
                    {
                        rad = flatfilsStreamReader.ReadLine();

                        aktuelltRadnr++;
                        int radslutslangd;
                        // Terminator length used only for the byte counters; e.g. an 80-byte row
                        // ending in CR+LF adds 82.
                        if (aktuellFil.Postslutsmarkor == "CR+LF")
                            radslutslangd = 2;
                        else
                            radslutslangd = 1;

                        teckenraknare += rad.Length + radslutslangd;
                        relativTeckenraknare += (rad.Length + radslutslangd);
                        RapporteraUtveckling();
                        // The reader reports terminators it found inside the row just read; they
                        // are logged with row number and row length so the terminator summary can
                        // tell which kinds occur in the file.
                        if (flatfilsStreamReader.AntalCRLFVidSenasteReadLine > 0)
                        {
                            aktuellFillogg.InkrementeraAntalCRLF(flatfilsStreamReader.AntalCRLFVidSenasteReadLine, aktuelltRadnr, rad.Length, true);
                        }

                        if (flatfilsStreamReader.AntalLFVidSenasteReadLine > 0)
                        {
                            aktuellFillogg.InkrementeraAntalLF(flatfilsStreamReader.AntalLFVidSenasteReadLine, aktuelltRadnr, rad.Length, true);
                        }

                        if (rad.Length > 0)
                        {
                            KontrolleraRad(rad);
                        }
                        else
                        {
                            // A zero-length row is logged as an empty row with no column, and no
                            // further checks run on it.
                            aktuellFillogg.AddHalsokontrollRadfel(Feltyper.TomRad, aktuelltRadnr, null, "", "");
                        }
                    }

                    // Every record type of the file is compared with the min and max values in
                    // metadata. Those values are recorded by the field checks while rows are read.
                    foreach (var posttyp in fil.Posttyper)
                    {
                        foreach (var falt in posttyp.Falts)
                        {
                            if (falt.Datatyp.Equals("integer", StringComparison.OrdinalIgnoreCase) ||
                                falt.Datatyp.Equals("float", StringComparison.OrdinalIgnoreCase))
                            {
                                // Values are compared as strings, so "010" and "10" count as
                                // different and give a warning. A missing value on either side
                                // skips the comparison.
                                if (!string.IsNullOrWhiteSpace(falt.MinvardeFil) && !string.IsNullOrWhiteSpace(falt.MinvardeMetadata) 
                                                                                  && falt.MinvardeFil != falt.MinvardeMetadata)
                                {
                                    aktuellFillogg.addHalsoKontrollFilvarning(
                                        $"Minvärde i Fältet {falt.Namn} skulle vara {falt.MinvardeMetadata} enligt metadata men är {falt.MinvardeFil} istället");
                                }

                                if (!string.IsNullOrWhiteSpace(falt.MaxvardeFil) && !string.IsNullOrWhiteSpace(falt.MaxvardeMetadata)
                                                                                  && falt.MaxvardeFil != falt.MaxvardeMetadata)
                                {
                                    aktuellFillogg.addHalsoKontrollFilvarning(
                                        $"Maxvärde i Fältet {falt.Namn} skulle vara {falt.MaxvardeMetadata} enligt metadata men är {falt.MaxvardeFil} istället");
                                }

                            }
                        }
                    }

                    // A count mismatch is a file error but does not stop the method from returning
                    // true.
                    if (aktuelltRadnr != fil.AntalPoster)
                    {
                        aktuellFillogg.addHalsoKontrollFilfel($"Antal poster stämmer inte. Det är {aktuelltRadnr} poster och det ska vara {fil.AntalPoster} enligt metadata.");
                    }

                    aktuellFillogg.FaktisktRadAntal = aktuelltRadnr;
                    return true;
                }
                catch(IOException ioException)
                {
                    // The reader signals a missing terminator only through this message text.
                    // Other IOExceptions stop this file and are logged with their own message.
                    if (ioException.Message == "Kunde inte hitta radslut i fil")
                    {
                        // The failing row is the one after the last complete row, hence the plus
                        // one. The message goes to both the health check and the character
                        // analysis.
                        var meddelande = $"Kunde inte hitta radslut i fil, rad {aktuelltRadnr + 1}. Postslutsmarkör i metadata: {aktuellFil.Postslutsmarkor}";
                        aktuellFillogg.addHalsoKontrollFilfel(meddelande);
                        aktuellFillogg.addTeckenAnalysFilfel(meddelande);

                        if (flatfilsStreamReader.AntalCRLFVidSenasteReadLine > 0)
                        {
                            // Terminators read before the failure are still counted, with -1 for
                            // row and length and false, since no complete row exists for them.
                            aktuellFillogg.InkrementeraAntalCRLF(flatfilsStreamReader.AntalCRLFVidSenasteReadLine, -1, -1, false);
                        }

                        if (flatfilsStreamReader.AntalLFVidSenasteReadLine > 0)
                        {
                            aktuellFillogg.InkrementeraAntalLF(flatfilsStreamReader.AntalLFVidSenasteReadLine, -1, -1, false);
                        }
                    }
                    else
                    {
                        aktuellFillogg.addHalsoKontrollFilfel($"Kunde inte läsa fil {filnamn}, rad {aktuelltRadnr + 1}: {ioException.Message}");
                    }
                    
                    return false;
                }
            }
        }
        catch (FileNotFoundException)
        {
            // Both logs get the error so each section of the report shows why the file was not
            // checked.
            aktuellFillogg.addHalsoKontrollFilfel("Kan inte hitta fil " + filnamn + " i den angivna mappen");
            aktuellFillogg.addTeckenAnalysFilfel("Kan inte hitta fil " + filnamn + " i den angivna mappen");
                
            return false;
        }
    }

    /// <summary>
    /// Every length error also clears the file-wide flag that gates the length, blank-row and
    /// string passed-check messages.
    /// </summary>
    private void LoggaPostlangdsfel(string felmeddelande)
    {
        aktuellFillogg.AddHalsokontrollRadfel(Feltyper.FelaktigPostlangd(aktuellPosttyp.Namn), aktuelltRadnr, 1, aktuellPosttyp.Namn, felmeddelande);
        filensRaderHarKorrektLangd = false;
    }

    /// <summary>
    /// Only fixed-width files are checked; separated files always pass here. Row shorter than
    /// Postlangd: error. Longer in a NyFlatfil: error. Longer with a variable repeating group: the
    /// part from the group's start on must be a whole number of group lengths. E.g. row 110, group
    /// start 51, group length 20 gives 60 % 20 = 0, so it passes.
    /// </summary>
    private bool KontrolleraOmRadenHarKorrektLangd(byte[] rad)
    {
        bool radenHarKorrektLängd = false;
        if ((aktuellFil.FilFormatInfo.Type == Soldatec.BusinessClasses.ElArk.LeveransMetadata.FileFormatType.Fixed)
            && (aktuellPosttyp.Postlangd != rad.Length))
        {
            if ((aktuellPosttyp.Postlangd > rad.Length) || (aktuellFil is NyFlatfil))
            {
                LoggaPostlangdsfel($"Postlängden är {rad.Length} " +
                                   $"men ska vara {aktuellPosttyp.Postlangd} enligt metadata.");

                return radenHarKorrektLängd;
            }

            else if ((aktuellPosttyp is GammalPosttyp) && (aktuellPosttyp as GammalPosttyp).HarRepGruppMedVarAntalRepetitioner)
            {
                if (rad.Length > aktuellPosttyp.Postlangd)
                {
                    var repeterandegrupp = (aktuellPosttyp as GammalPosttyp).RepGruppMedVarAntalRepetitioner;
                    {
                        var faltlaengd = repeterandegrupp.AdderaIngaendeFaltlangder((int)repeterandegrupp.Niva);

                        if ((rad.Length - repeterandegrupp.Start.Value + 1) % faltlaengd != 0)
                        {
                            LoggaPostlangdsfel("Posttyp innehåller repeterande grupp med variabelt antal repetitioner. " +
                                               "Gruppens längd är inte jämnt delbar med de ingående fältens längd");
                            return radenHarKorrektLängd;
                        }
                        else
                            radenHarKorrektLängd = true;
                    }  
                }
                else
                {
                    LoggaPostlangdsfel($"Postlängden är {rad.Length} " +
                                       $"men ska vara {aktuellPosttyp.Postlangd} enligt metadata.");
                    return radenHarKorrektLängd;
                }
            }
            else
            {
                LoggaPostlangdsfel($"Postlängden är {rad.Length} " +
                                   $"men ska vara {aktuellPosttyp.Postlangd} enligt metadata.");
                return radenHarKorrektLängd;
            }
        }
        else
            radenHarKorrektLängd = true;

        return radenHarKorrektLängd;
    }

    /// <summary>
    /// NyFlatfil has a single record type; other files take theirs from the row. A null type means
    /// the row was already logged as having no known type and is skipped.
    /// </summary>
    private void KontrolleraRad(byte[] rad)
    {
        if (aktuellFil is NyFlatfil)
        {
            aktuellPosttyp = (aktuellFil as NyFlatfil).Posttyp;
            if (aktuellPosttyp != null && !posttypskontrollista.Contains(aktuellPosttyp))
                posttypskontrollista.Add(aktuellPosttyp);
        }
        else
            aktuellPosttyp = HamtaPosttypOchLaddaAktuellPost(rad);

        if (aktuellPosttyp == null) return;

        bool radenHarKorrektLängd = KontrolleraOmRadenHarKorrektLangd(rad);

        // For NyFlatfil the character analysis runs even when the length is wrong; for other files
        // it needs a correct length because it depends on the record type's field positions.
        if (radenHarKorrektLängd || (aktuellFil is NyFlatfil))
        {
            var teckenanalysData = new TeckenanalysData
            {
                Paket = this.Paket,
                Fil = aktuellFil,
                Logg = aktuellFillogg,
                Posttyp = aktuellPosttyp,
                Radnummer = aktuelltRadnr,
                Rad = rad
            };

            teckenanalys.TeckenanalyseraRad(teckenanalysData);
        }

        if (!radenHarKorrektLängd) return;

        // A row of only spaces, in the file's character set, is logged as empty, and its fields
        // are not checked.
        if (ArrayInnehallerEndastBlanktecken(rad))
        {
            aktuellFillogg.AddHalsokontrollRadfel(Feltyper.TomRad, aktuelltRadnr, 1, aktuellPosttyp.Namn, "");
            ingaTommaRaderIFilen = false;
            return;
        }

        if (aktuellFil.FilFormatInfo.Type == FileFormatType.Separated)
        {
            HalsokontrolleraSepareradRad(rad);
        }
        else
        {
            HalsokontrolleraFixedRad(rad);
        }
    }

    /// <summary>
    /// Splits the row with the file's separator and character set. A split error or a column count
    /// differing from the field count stops the checks for that row.
    /// </summary>
    private void HalsokontrolleraSepareradRad(byte[] rad)
    {
        string[] values;
            
        try
        {
            values = FieldSeparator.SeparateValues(rad, aktuellFil.SeparationsteckenAsChar, aktuellFil.Teckenuppsattning);
        }
        catch (BadUsageException be)
        {
            aktuellFillogg.AddHalsokontrollRadfel(Feltyper.FelVidFältseparering(aktuellPosttyp.Namn), aktuelltRadnr, 1, aktuellPosttyp.Namn, be.Message);
            return;
        }

        var antalKolumnerStammer = values.Length == aktuellPosttyp.Falts.Count();
        if (!antalKolumnerStammer)
        {
            antalSeparatedKolumnerStammer = false;
            aktuellFillogg.AddHalsokontrollRadfel(Feltyper.FelAntalKolumner(aktuellPosttyp.Namn), aktuelltRadnr, 1, aktuellPosttyp.Namn, $"Antal kolumner är {values.Length} " +
                                                                                                     $"men ska vara {aktuellPosttyp.Falts.Count()} enligt metadata.");
            return;
        }


        var faltList = aktuellPosttyp.Falts.ToList();
        var tommaPrimarnycklar = new List<Falt>();

        // Key fields are looked up by their position in the field list, which matches the column
        // order after the count check.
        foreach (var falt in aktuellPosttyp.PrimarnyckelFalt)
        {
            int index = faltList.IndexOf(falt);
            if (string.IsNullOrWhiteSpace(values[index]))
                tommaPrimarnycklar.Add(falt);
        }
        if (tommaPrimarnycklar.Count > 0)
            LogTommaPrimarnycklar(tommaPrimarnycklar);


        // Position of each value in the row: the value length plus one separator. E.g. values
        // "AB", "" and "CDE" start at 0, 3 and 4.
        var startpos = 0;


        foreach (var falt in faltList)
        {
            int index = faltList.IndexOf(falt);
            var värde = values[index];
            HalsokontrolleraSeparatedFalt(falt, värde, startpos);
            startpos += värde.Length + 1;
        }
    }

    /// <summary>
    /// Field Start is 1-based, so Start 1 gives index 0. Only fields outside repeating groups count
    /// towards the empty-key error, since the return value from the group check is not used.
    /// </summary>
    private void HalsokontrolleraFixedRad(byte[] rad)
    {
        var tommaPrimarnycklar = new List<Falt>();
        Falt primarnyckelFalt = null;

        foreach (var falt in aktuellPosttyp.Falts)
        {
            if (falt.Primarnyckel && primarnyckelFalt == null)
                primarnyckelFalt = falt;

            if (falt is RepeterandeGrupp)
                HalsokontrolleraRepeterandeGrupp(rad, falt);
            else
            {
                var finnsVarde = HalsokontrolleraFixedFalt(rad, falt, (int)falt.Start - 1);
                if (falt.Primarnyckel && !finnsVarde)
                    tommaPrimarnycklar.Add(falt);
            }
        }

        if (tommaPrimarnycklar.Count > 0)
            LogTommaPrimarnycklar(tommaPrimarnycklar);
    }

    /// <summary>
    /// One error per row lists every empty key field, placed at the start of the first of them.
    /// </summary>
    void LogTommaPrimarnycklar(IEnumerable<Falt> tommaPrimarnycklar)
    {
        aktuellFillogg.AddHalsokontrollRadfel(Feltyper.TomPrimarnyckel, aktuelltRadnr, tommaPrimarnycklar.First().Start, aktuellPosttyp.Namn, "Fältnamn: " + string.Join(", ", tommaPrimarnycklar.Select(p => p.Namn)) + ".");
        ingaTommaPrimarnycklarIFilen = false;
    }

    /// <summary>
    /// Returns whether the field holds anything other than spaces. Blankness is judged on the raw
    /// bytes before EBCDIC conversion, since ArrayInnehallerEndastBlanktecken picks the space byte
    /// by character set.
    /// </summary>
    private bool HalsokontrolleraFixedFalt(byte[] rad, Falt falt, int startpos)
    {
        // Packed fields are not checked here; they have a value unless all their bytes are blank.
        if (falt is GammaltFalt && (falt as GammaltFalt).IsPackatFalt)
            return !ArrayInnehallerEndastBlanktecken(rad.Skip(startpos).Take(falt.Langd.Value).ToArray());

        // The row-length check has already run, so the field's range lies inside the row.
        var värde = new byte[(int)falt.Langd];
        Array.Copy(rad, startpos, värde, 0, falt.Langd.Value);

        var finnsVarde = !ArrayInnehallerEndastBlanktecken(värde);

        // EBCDIC values are converted first so the field checker always gets text decoded as
        // ISO-8859-1.
        if (aktuellFil.Teckenuppsattning == "EBCDIC")
        {
            värde = ebcdicToAscii.ConvertEbcdicToAscii(värde);
        }
        var faltkontrollData = new FaltkontrollData
        {
            Falt = falt,
            Logg = aktuellFillogg,
            Posttyp = aktuellPosttyp,
            Radnummer = aktuelltRadnr,
            Startpos = startpos,
            Värde = värde.GetIso88591String()
        };

        faltkontroll.HalsokontrolleraDatatyper(faltkontrollData);

        return finnsVarde;
    }

    /// <summary>
    /// A fixed count comes from metadata. A variable count is the length from the group's start to
    /// row end divided by the group length, e.g. (110 - 51 + 1) / 20 = 3. The largest count seen is
    /// kept on the group.
    /// </summary>
    private void HalsokontrolleraRepeterandeGrupp(byte[] rad, Falt falt)
    {
        var grupp = falt as RepeterandeGrupp;
        int repetitioner = (int)grupp.AntalRepetitioner;
        if (grupp.HarVariabeltAntalRepetitioner)
        {
            int faltlangd = grupp.AdderaIngaendeFaltlangder((int)grupp.Niva);
            repetitioner = (rad.Length - grupp.Start.Value + 1) / faltlangd;
            if (repetitioner > grupp.FlestAntalVariablaRepetitioner)
                grupp.FlestAntalVariablaRepetitioner = repetitioner;
        }
            
        for (int i = 0; i < repetitioner; i++)
        {
            foreach(GammaltFalt repFalt in grupp.IngaendeFalt)
            {
                // Start offset for each field in each repetition. E.g. group start 51, repetition
                // 1, group length 20, field Start 3 gives 49 + 20 + 3 = 72.
                int startpåSystemfält = repFalt.RepeterandeGrupp.Start.Value - 2;
                int startpåRepetition = startpåSystemfält + i * grupp.IngaendeFaltLangd;
                int startpåFältIRadbredd = repFalt.Start.Value;

                int startpos = startpåRepetition + startpåFältIRadbredd;
                HalsokontrolleraFixedFalt(rad, repFalt, startpos);
            }
        }
    }

    /// <summary>
    /// Empty values are handled by KontrolleraTomtVärde; length, data type and actual-length checks
    /// run only when it returns false.
    /// </summary>
    private void HalsokontrolleraSeparatedFalt(Falt falt, string värde, int startpos)
    {
        var faltkontrollData = new FaltkontrollData
        {
            Falt = falt,
            Logg = aktuellFillogg,
            Posttyp = aktuellPosttyp,
            Radnummer = aktuelltRadnr,
            Startpos = startpos,
            Värde = värde
        };

        if (!faltkontroll.KontrolleraTomtVärde(faltkontrollData))
        {
            faltkontroll.KontrolleraFältlängd(faltkontrollData);
            faltkontroll.HalsokontrolleraDatatyper(faltkontrollData);
            faltkontroll.TilldelaVerkligLangd(faltkontrollData);
        }
    }

    /// <summary>
    /// Record types are matched by name. Each type in metadata that was never seen in the file
    /// gives a warning, not an error.
    /// </summary>
    private void KontrolleraFilensPosttyper()
    {
        foreach (var posttyp in aktuellFil.Posttyper)
        {
            var posttypenFinnsIFilOmradet = false;
            foreach (var faktiskPosttyp in posttypskontrollista)
            {
                if (faktiskPosttyp.Namn == posttyp.Namn)
                {
                    posttypenFinnsIFilOmradet = true;
                    break;
                }

            }
            if (!posttypenFinnsIFilOmradet)
            {
                aktuellFillogg.addHalsoKontrollFilvarning(
                    $"Posttyp '{posttyp.Namn}' anges i metadata men saknas i filen '{aktuellFil.Filnamn}'");
            }
        }
    }

    /// <summary>
    /// CR+LF in metadata needs at least one CR+LF. LF needs at least one LF and no CR+LF. Any other
    /// value gives no error. Mixed terminators give only a warning. Any error here clears the flag
    /// that FinnsFel also reads.
    /// </summary>
    private void KontrolleraRadslutIFil()
    {
        bool radslutsfel = false;
        if (aktuellFil.Postslutsmarkor == "CR+LF")
        {
            if (!aktuellFillogg.FinnsCRLFiFilen)
            {
                aktuellFillogg.addTeckenAnalysFilfel("Filen '" + aktuellFil.Filnamn + "' saknar CR+LF som anges som radslutstecken i metadata");
                radslutsfel = true;
            }
        }
        else if (aktuellFil.Postslutsmarkor == "LF")
        {
            if (!aktuellFillogg.FinnsLFiFilen)
            {
                aktuellFillogg.addTeckenAnalysFilfel("Filen '" + aktuellFil.Filnamn + "' saknar LF som anges som radslutstecken i metadata");
                radslutsfel = true;
            }
            if (aktuellFillogg.FinnsCRLFiFilen)
            {
                aktuellFillogg.addTeckenAnalysFilfel("Filen '" + aktuellFil.Filnamn + "' innehåller CR+LF. Det stämmer inte med metadata");
                radslutsfel = true;
            }
        }

        if (aktuellFillogg.FinnsBlandadeCRLFiFilen)
        {
            aktuellFillogg.addTeckenanalysFilvarning("Filen '" + aktuellFil.Filnamn + "' innehåller både CR+LF och LF.");
        }

        if (radslutsfel)
            endastRadslutSomAngesIMetadata = false;
    }


    /// <summary>
    /// Only called for files that are not NyFlatfil, so the cast gives the old file type. With no
    /// record-type field the first record type is used whatever the row holds.
    /// </summary>
    private GammalPosttyp HamtaPosttypOchLaddaAktuellPost(byte[] rad)
    {
        GammalPosttyp posttyp = null;
        var gammalFil = aktuellFil as GammalFlatfil;
        var posttypNamn = ExtraheraPosttyp(gammalFil, rad);
        if (posttypNamn != null)
        {

            if (gammalFil.Posttypsfalt == null)
                posttyp = gammalFil.GamlaPosttyper[0];
            else
                posttyp = gammalFil.GetPosttyp(posttypNamn);
        }

        if (posttyp == null)
        {
            // Control characters are replaced with spaces so the unknown record-type text stays
            // readable in the log.
            if (posttypNamn != null)
                posttypNamn = Regex.Replace(posttypNamn, "[\\x00-\\x1F]", " ");

            aktuellFillogg.AddTeckenanalysRadfel(Feltyper.PosttypSaknas(posttypNamn), aktuelltRadnr, (int)gammalFil.PosttypStart, "", "");
            allaRaderIFilenharkorrektPosttyp = false;
            // Clearing the length flag too keeps the length and blank-row passed-check messages
            // out for a file with rows that were never checked.
            filensRaderHarKorrektLangd = false;
        }
        else
        {
            var posttypFinnsIListan = false;
            foreach (var _posttyp in posttypskontrollista)
            {
                if (_posttyp.Namn == posttyp.Namn)
                {
                    posttypFinnsIListan = true;
                    break;
                }
            }
            if (!posttypFinnsIListan)
                posttypskontrollista.Add(posttyp);
        }

        return posttyp;
    }

    /// <summary>
    /// Returns null when the row is too short to hold the type field. E.g. start 3 and length 2
    /// need at least 4 bytes.
    /// </summary>
    private string ExtraheraPosttyp(GammalFlatfil fil, byte[] rad)
    {
        int posttypLangd = 0;

        if (!fil.HarPosttyp)
            return fil.GamlaPosttyper[0].Namn;

        else
            posttypLangd = (int)fil.PosttypLangd;

        if (((int)fil.PosttypStart) - 1 + posttypLangd > rad.Length)
            return null;

        var posttyparray = new byte[posttypLangd];
        Array.Copy(rad, ((int)fil.PosttypStart) - 1, posttyparray, 0, posttypLangd);
        if (fil.Teckenuppsattning.Equals("EBCDIC", StringComparison.OrdinalIgnoreCase))
        {
            posttyparray = ebcdicToAscii.ConvertEbcdicToAscii(posttyparray);
        }

        return posttyparray.GetIso88591String();
    }

    /// <summary>
    /// Empty input counts as all blank. The space byte is 64 for EBCDIC and 32 for any other
    /// character set.
    /// </summary>
    private bool ArrayInnehallerEndastBlanktecken(byte[] rad)
    {
        bool endastBlanktecken = true;
        if (aktuellFil.Teckenuppsattning == "EBCDIC")
        {
            for (int i = 0; i < rad.Length; i++)
            {
                if (rad[i] != 64)
                {
                    endastBlanktecken = false;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < rad.Length; i++)
            {
                if (rad[i] != 32)
                {
                    endastBlanktecken = false;
                    break;
                }
            }
        }

        return endastBlanktecken;
    }
}
