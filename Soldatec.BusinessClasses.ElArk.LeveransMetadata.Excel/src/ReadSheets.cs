/*
 * Builds one Paket from the DataTables of the sheets, using column positions from the Sheet1,
 * Sheet2 and Sheet3 layouts. ExcelAnropare configures those layouts through AllSheets.Setup before
 * it creates this class. Sheet 1 gives the package metadata and a header check, and sheet 2 gives
 * one file object per row. Sheet 3 gives record types and fields, which are tied to flat files
 * from sheet 2, so sheet 2 must be read first. Structural problems go to Fel, while missing or
 * unreadable numbers are kept as flags on the file and field objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Text;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel;

public class ReadSheets
{
    public List<string> Fel
    {
        get { return fel; }
    }

    private Paket paket = new Paket(PaketMetadatatyp.Excel);
    private readonly List<string> fel = new();

    public ReadSheets(Pakettyp pakettyp)
    {
        paket.Typ = pakettyp;
    }

    public void ReadSheet1(System.Data.DataTable table)
    {
        var headerError = false;

        paket.DiarienummerLeveransöverenskommelse = Sheet1.ReadValue(table, Sheet1.DiarienummerÖverenskommelse);
        paket.DiarienummerLeverans = Sheet1.ReadValue(table, Sheet1.DiarienummerLeverans);
        paket.Beskrivning = Sheet1.ReadValue(table, Sheet1.Beskrivning);
        paket.Arkivbildare = Sheet1.ReadValue(table, Sheet1.Arkivbildare);
        paket.ArkivbildareID =
            StringFormatter.AddPrefix(Sheet1.ReadValue(table, Sheet1.ArkivbildareOrgnr), "ORG:");
        paket.LevererandeMyndighet = Sheet1.ReadValue(table, Sheet1.LeverandeMyndighet);
        paket.LevererandeMyndighetID =
            StringFormatter.AddPrefix(Sheet1.ReadValue(table, Sheet1.LeverandeMyndighetOrgnr), "ORG:");
        paket.Servicebyra = Sheet1.ReadValue(table, Sheet1.Servicebyra);
        paket.Kontaktperson = Sheet1.ReadValue(table, Sheet1.Kontaktperson);
        paket.TelefonnummerKontaktperson = Sheet1.ReadValue(table, Sheet1.TelefonnummerKontaktperson);
        paket.EpostKontaktperson = Sheet1.ReadValue(table, Sheet1.EpostKontaktperson);
        paket.Arkivnamn = Sheet1.ReadValue(table, Sheet1.Arkivnamn);
        paket.Systemnamn = Sheet1.ReadValue(table, Sheet1.Systemnamn);
        paket.Startdatum = Sheet1.ReadDate(table, Sheet1.Startdatum);
        // Webb2012 packages have no end date read from the sheet; the end date mirrors the start
        // date.
        if (paket.Typ == Pakettyp.Webb2012)
        {
            paket.Slutdatum = paket.Startdatum;
        }
        else
        {
            paket.Slutdatum = Sheet1.ReadDate(table, Sheet1.Slutdatum);
        }

        paket.Kommentar = Sheet1.ReadValue(table, Sheet1.Kommentar);
        paket.AccessionsReferenskod = Sheet1.ReadValue(table, Sheet1.AccessionsID);
        // When Globals.IsMyndighetsKRAM is set, Projektkod is not read, and outside AdbProjekt47
        // neither are the batch IDs, so they keep what the new Paket holds.
        if (!Globals.IsMyndighetsKRAM)
        {
            paket.Projektkod = Sheet1.ReadValue(table, Sheet1.Projektkod);
        }

        // AdbProjekt47 reads a separate new batch ID. For the other types, the original, current
        // and new IDs all take the same sheet value.
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            paket.BatchIDOriginal = Sheet1.ReadValue(table, Sheet1.BatchIDOriginal);
            paket.BatchIDAktuell = paket.BatchIDOriginal;
            paket.BatchIDNy = Sheet1.ReadValue(table, Sheet1.BatchIDNy);
        }
        else
        {
            if (!Globals.IsMyndighetsKRAM)
            {
                paket.BatchIDOriginal = Sheet1.ReadValue(table, Sheet1.BatchIDOriginal);
                paket.BatchIDAktuell = paket.BatchIDOriginal;
                paket.BatchIDNy = paket.BatchIDOriginal;
            }

            paket.Kostnadsstalle = Sheet1.ReadValue(table, Sheet1.Kostnadsstalle);
            paket.KontaktpersonForEfakturering = Sheet1.ReadValue(table, Sheet1.KontaktpersonForEfakturering);
        }

        // Each header must start with its template text, compared ordinally and case-sensitively,
        // so a template ABC accepts ABCD but not AB or abc. Checking the length first keeps
        // Substring from throwing on a short header.
        for (var i = 0; i < Sheet1.Rubrikmall.Length; i++)
        {
            var rubrik = Sheet1.ReadHeader(table, i);
            if (rubrik.Length < Sheet1.Rubrikmall[i].Length ||
                rubrik.Substring(0, Sheet1.Rubrikmall[i].Length) != Sheet1.Rubrikmall[i])
            {
                headerError = true;
            }
        }

        // However many headers fail, one message is added, followed by every template header, so
        // the user sees the whole expected list.
        if (headerError)
        {
            fel.Add("Någon rubrik i flik 1 saknas eller är felstavad. Flik 1 ska ha följande rubriker:");
            foreach (var headerName in Sheet1.Rubrikmall)
            {
                fel.Add(headerName);
            }
        }
    }

    public void ReadSheet2(System.Data.DataTable table)
    {
        var row_index = 0;

        if (table == null)
        {
            return;
        }

        // Reading stops at the first row with both file name and file type empty, so rows after it
        // are ignored. Until then, row_index equals the table row index.
        foreach (System.Data.DataRow row in table.Rows)
        {
            var filnamn = row.Read(Sheet2.Filnamn);
            // The type is classified from the lowercased text, while Filformat below keeps the
            // text as written.
            var fileTypeString = row.Read(Sheet2.Filtyp).ToLower();
            var fileType = FileFormat.GetType(paket, fileTypeString);
            if (string.IsNullOrEmpty(filnamn) && string.IsNullOrEmpty(fileTypeString))
            {
                break;
            }

            Fil fil = null;
            if (fileType == FileFormatType.Fixed || fileType == FileFormatType.Separated)
            {
                fil = ReadSheet2Flatfil(row);
            }
            else if (fileType == FileFormatType.Xml || fileType == FileFormatType.XmlRegister)
            {
                fil = ReadSheet2XmlFil(row);
            }
            else if (fileType == FileFormatType.AudioVideo)
            {
                fil = ReadSheet2AudioVideoFil();
            }
            else
            {
                // An unrecognised type still yields a plain Fil that carries only the common
                // columns.
                fil = new Fil();
            }

            fil.Filnamn = filnamn;
            fil.Filformat = row.Read(Sheet2.Filtyp);

            if (paket.Typ == Pakettyp.AdbProjekt47)
            {
                fil.Sokvag = "";
            }
            else
            {
                fil.Sokvag = row.Read(Sheet2.Sokvag);
            }

            fil.Version = row.Read(Sheet2.Version);
            fil.Teckenuppsattning = row.Read(Sheet2.Teckenuppsattning);
            LasOchValideraFilstorlek(row.Read(Sheet2.Storlek), fil);

            if (paket.Typ != Pakettyp.Webb2012)
            {
                fil.InnehallOchTidpunkt = row.Read(Sheet2.InnehallOchTidpunkt);
                fil.Populationsbeskrivning = row.Read(Sheet2.Populationsbeskrivning);
                fil.UppgifternasUrsprung = row.Read(Sheet2.Ursprung);
            }

            fil.SekretessgradHosMyndigheten = row.Read(Sheet2.Sekretessgrad);
            fil.Personregister = row.Read(Sheet2.Personregister);
            fil.Kommentar = row.Read(Sheet2.Kommentar);
            fil.RadIExcel = row_index + 2; // 1-based and one header row
            // Paket must be set before the Webb2012 check below, which reads the type through it.
            fil.Paket = paket;
            if (fil.Paket.Typ == Pakettyp.Webb2012)
            {
                fil.Speltid = row.Read(Sheet2.Speltid);
            }

            paket.AddFil(fil);
            row_index++;
        }
    }

    public Flatfil ReadSheet2Flatfil(System.Data.DataRow row)
    {
        ArgumentNullException.ThrowIfNull(row);

        Flatfil flatfil;
        // AdbProjekt47 rows become a GammalFlatfil without record name or separator. Other types
        // get a NyFlatfil whose record name is collected once in PosttyperIFlik2, an empty name
        // included, and ReadSheet3Posttyp later links record types to NyaFlatfiler by that name.
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            flatfil = new GammalFlatfil();
        }
        else
        {
            flatfil = new NyFlatfil {
                Postnamn = row.Read(Sheet2.Postnamn)
            };
            if (!paket.PosttyperIFlik2.Contains(flatfil.Postnamn))
            {
                paket.PosttyperIFlik2.Add(flatfil.Postnamn);
            }

            flatfil.Separationstecken = row.Read(Sheet2.Separationstecken);
        }

        flatfil.Postslutsmarkor = row.Read(Sheet2.Postslutsmarkor);
        LasOchValideraAntalPoster(row.Read(Sheet2.Antalposter), flatfil);

        return flatfil;
    }

    public static XmlFil ReadSheet2XmlFil(System.Data.DataRow row)
    {
        ArgumentNullException.ThrowIfNull(row);

        return new XmlFil {
            SchemaDTD = row.Read(Sheet2.SchemaDTD),
            Xslt = row.Read(Sheet2.Xslt),
            Css = row.Read(Sheet2.Css)
        };
    }

    public static AudioVisuellFil ReadSheet2AudioVideoFil()
    {
        return new AudioVisuellFil {
            // Information from flik 1 and flik 2 are enough for this type of file
        };
    }

    /// <summary>
    /// This and the other LasOchValidera helpers sort the text three ways: empty sets the missing
    /// flag, a parsable number sets the value, and anything else sets the bad-format flag. Nothing
    /// is written to Fel.
    /// </summary>
    public static void LasOchValideraFilstorlek(string filstorlek, Fil fil)
    {
        ArgumentNullException.ThrowIfNull(fil);

        if (string.IsNullOrEmpty(filstorlek))
        {
            fil.FilstorlekSaknas = true;
        }
        else if (long.TryParse(filstorlek, out var varde))
        {
            // Sizes are parsed as long, so a value such as 3000000000, above the int limit of
            // 2147483647, is accepted. The other helpers parse int and would flag it.
            fil.Storlek = varde;
        }
        else
        {
            fil.FilstorlekHarFelFormat = true;
        }
    }

    public static void LasOchValideraAntalPoster(string antalPoster, Flatfil flatfil)
    {
        ArgumentNullException.ThrowIfNull(flatfil);

        if (string.IsNullOrEmpty(antalPoster))
        {
            flatfil.AntalPosterSaknas = true;
        }
        else if (int.TryParse(antalPoster, out var varde))
        {
            flatfil.AntalPoster = varde;
        }
        else
        {
            flatfil.AntalPosterHarFelFormat = true;
        }
    }

    public void ReadSheet3(System.Data.DataTable table)
    {
        ArgumentNullException.ThrowIfNull(table);

        // If the layout's Kommentar index is 12, a table needs at least 13 columns; otherwise the
        // whole sheet is rejected before any row is read.
        if (table.Columns.Count <= Sheet3.Kommentar)
        {
            fel.Add("Flik 3 har inte rätt format.");
            return;
        }

        // These four locals carry state from row to row: the open repeating group, the record type
        // that receives fields, the current file name for AdbProjekt47, and the run of blank rows.
        RepeterandeGrupp repeterandeGrupp = null;
        Posttyp posttyp = null;
        string currentFilnamn = null;
        var blankLineCount = 0;
        foreach (System.Data.DataRow row in table.Rows)
        {
            var posttypsnamn = row.Read(Sheet3.Posttyp);
            var faltnamn = row.Read(Sheet3.Faltnamn);
            var datatyp = row.Read(Sheet3.Datatyp);
            // A row is blank when record type, field name and data type are all empty. Five blank
            // rows in a row end the sheet, so one to four trailing blank rows pass without error.
            if (string.IsNullOrEmpty(posttypsnamn) && string.IsNullOrEmpty(faltnamn) &&
                string.IsNullOrEmpty(datatyp))
            {
                blankLineCount++;
                if (blankLineCount == 5)
                {
                    break;
                }
            }
            else
            {
                // Fewer than five blank rows followed by data give one error naming that data row:
                // blank table rows 3 and 4 before table row 5 report row 7.
                if (blankLineCount > 0)
                {
                    // +2 converts the zero-based index to a spreadsheet row, as for the other row
                    // numbers.
                    this.Fel.Add("Flik 3: Tom rad / tomma rader i närheten av rad " + (row.GetIndex() + 2));
                    blankLineCount = 0;
                }

                // In AdbProjekt47, a file name applies to this row and the following ones until
                // the next file name. It must match a flat file from sheet 2, and the same row
                // must name a record type. It is added to FilerIFlik3 even when unmatched.
                if (paket.Typ == Pakettyp.AdbProjekt47 && !string.IsNullOrEmpty(row.Read(Sheet3.Filnamn)))
                {
                    currentFilnamn = row.Read(Sheet3.Filnamn);
                    if (!paket.AllaFlatfiler.Any(f => f.Filnamn == currentFilnamn))
                    {
                        this.Fel.Add("Filnamnet som står i flik 3 '" + currentFilnamn +
                                     "' finns inte i flik 2, eller så har den inte filtyp FIXED.");
                    }

                    paket.FilerIFlik3.Add(currentFilnamn);
                    if (string.IsNullOrEmpty(posttypsnamn))
                    {
                        this.Fel.Add("Posttypsnamn för '" + currentFilnamn +
                                     "' saknas, eller så förekommer numeriska och alfanumeriska värden blandat.");
                    }
                }

                // A named row starts a new record type, and rows without a name add fields to the
                // previous one. When ReadSheet3Posttyp returns null, fields on following rows are
                // dropped until the next named record type.
                if (!string.IsNullOrEmpty(posttypsnamn))
                {
                    posttyp = ReadSheet3Posttyp(row, currentFilnamn);
                }

                if (posttyp != null)
                {
                    var falt = ReadSheet3Falt(row, posttyp);
                    if (paket.Typ == Pakettyp.AdbProjekt47 && falt != null)
                    {
                        // In AdbProjekt47, ReadSheet3Falt always builds a GammaltFalt, so the cast
                        // yields the field. The group is passed by reference so it survives to the
                        // next row.
                        ReadSheets.SetupRepeterandeGrupp(falt as GammaltFalt, ref repeterandeGrupp);
                    }

                    posttyp?.DeriveMembers();
                }
            }
        }
    }

    /// <summary>
    /// While a group is open, a level 1 field closes it and stays in its record type. Any other
    /// field moves from the record type's list into the group, so group Langd and the field's Niva
    /// and Slut must have values. The count is recomputed per added field as length divided by end
    /// in integers: 60 and 20 give 3. A field that is itself a group becomes the open one after
    /// moving into any open group.
    /// </summary>
    private static void SetupRepeterandeGrupp(GammaltFalt falt, ref RepeterandeGrupp repeterandeGrupp)
    {
        if (repeterandeGrupp is not null)
        {
            if (falt.Niva.Value == 1) // The group has ended, and this is not included
            {
                repeterandeGrupp = null;
            }
            else // A field in the repeating group
            {
                falt.GammalPosttyp.GamlaFalt.Remove(falt);
                repeterandeGrupp.IngaendeFalt.Add(falt);
                falt.RepeterandeGrupp = repeterandeGrupp;
                repeterandeGrupp.AntalRepetitioner = repeterandeGrupp.Langd.Value / falt.Slut.Value;
            }
        }

        if (falt is RepeterandeGrupp)
        {
            repeterandeGrupp = falt as RepeterandeGrupp;
        }
    }


    private Falt ReadSheet3Falt(System.Data.DataRow row, Posttyp posttyp)
    {
        if (posttyp == null)
        {
            return null;
        }

        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            GammaltFalt falt;
            var datatyp = row.Read(Sheet3.Datatyp).ToLower();
            // Data types are lowercased first, so REP_GRUPP_FIXED also makes a RepeterandeGrupp.
            // Every field is first added to its record type's own list, and SetupRepeterandeGrupp
            // may move it afterwards.
            if (datatyp == "rep_grupp_fixed" || datatyp == "rep_grupp_var")
            {
                falt = new RepeterandeGrupp(posttyp, datatyp);
            }
            else
            {
                falt = new GammaltFalt();
            }

            FyllFalt(falt, row, posttyp);
            (posttyp as GammalPosttyp).GamlaFalt.Add(falt);
            return falt;
        }

        NyttFalt nyttFalt = new NyttFalt();
        FyllFalt(nyttFalt, row, posttyp);
        (posttyp as NyPosttyp).NyaFalt.Add(nyttFalt);
        return nyttFalt;
    }

    private Posttyp ReadSheet3Posttyp(System.Data.DataRow row, string filnamn)
    {
        var posttypsnamn = row.Read(Sheet3.Posttyp);
        if (string.IsNullOrEmpty(posttypsnamn))
        {
            return null;
        }

        Posttyp posttyp;
        // An AdbProjekt47 record type is kept only when its file name matches exactly one
        // GammalFlatfil; otherwise null is returned, and the type is neither named nor added to
        // Posttyps. For other types, the record type is linked to every NyFlatfil with the same
        // record name, which may be none.
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            var gamlaPosttyp = new GammalPosttyp {
                NyttFilnamn = row.Read(Sheet3.NyttFilnamn)
            };
            var underpostTill = row.Read(Sheet3.UnderpostTill);
            if (!AddPosttypToGammalFlatfil(gamlaPosttyp, filnamn, underpostTill))
            {
                return null;
            }

            posttyp = gamlaPosttyp;
        }
        else
        {
            posttyp = new NyPosttyp(paket);
            foreach (var flatfil in paket.NyaFlatfiler.Where(f => f.Postnamn == posttypsnamn))
            {
                flatfil.Posttyp = posttyp as NyPosttyp;
            }
        }

        posttyp.Namn = posttypsnamn;
        posttyp.RadIExcel = row.GetIndex() + 2; // 1-based and one header row
        // Every named row adds a new record type, so a name repeated on a later row gives a
        // separate entry.
        paket.Posttyps.Add(posttyp);
        return posttyp;
    }

    private void FyllFalt(Falt falt, System.Data.DataRow row, Posttyp posttyp)
    {
        falt.Namn = row.Read(Sheet3.Faltnamn);
        falt.Datatyp = row.Read(Sheet3.Datatyp);
        if (falt is GammaltFalt)
        {
            LasOchValideraFaltNiva(row.Read(Sheet3.Faltniva), falt as GammaltFalt);
        }

        LasOchValideraFaltStart(row.Read(Sheet3.Start), falt);
        LasOchValideraFaltSlut(row.Read(Sheet3.Slut), falt);
        LasOchValideraFaltLangd(row.Read(Sheet3.Langd), falt);
        falt.Beskrivning = row.Read(Sheet3.Faltbeskrivning);

        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            var gammaltFalt = falt as GammaltFalt;
            var gammalPosttyp = posttyp as GammalPosttyp;
            // A ja here marks the field as holding the record type value and copies its start and
            // end to the record type. Any non-empty value, ja included, is kept in
            // ArPosttypsfaltVarde.
            var isPosttypValue = row.Read(Sheet3.IsPosttyp).ToLower();
            if (!string.IsNullOrEmpty(isPosttypValue))
            {
                gammaltFalt.ArPosttypsfaltVarde = isPosttypValue;
                if (isPosttypValue == "ja")
                {
                    gammaltFalt.IsPosttypFalt = true;
                    if (falt.Start.HasValue)
                    {
                        gammalPosttyp.PTypStart = falt.Start.Value;
                    }

                    if (falt.Slut.HasValue)
                    {
                        gammalPosttyp.PTypSlut = falt.Slut.Value;
                    }
                }
            }
        }

        // Only ja, in any case, sets the primary key; any other non-empty value sets the
        // wrong-value flag.
        var primarnyckel = row.Read(Sheet3.Primarnyckel).ToLower();
        if (!string.IsNullOrEmpty(primarnyckel))
        {
            if (primarnyckel.Equals("ja", StringComparison.OrdinalIgnoreCase))
            {
                falt.Primarnyckel = true;
            }
            else
            {
                falt.PrimarNyckelKolumnHarFelVarde = true;
            }
        }

        var frammandeNyckelNamn = row.Read(Sheet3.FrammandeNyckel);
        if (!string.IsNullOrEmpty(frammandeNyckelNamn))
        {
            // Foreign keys are split on semicolons and trimmed, so a; b gives a and b, and a
            // trailing semicolon adds an empty entry.
            foreach (var namn in frammandeNyckelNamn.Split(';'))
            {
                falt.FrammandeNycklar.Add(namn.Trim());
            }
        }

        falt.MinvardeMetadata = row.Read(Sheet3.Minvarde);
        falt.MaxvardeMetadata = row.Read(Sheet3.Maxvarde);
        falt.Kommentar = row.Read(Sheet3.Kommentar);

        falt.RadIExcel = row.GetIndex() + 2; // 1-based and one header row
        falt.Paket = paket;
    }

    public static void LasOchValideraFaltNiva(string faltniva, GammaltFalt falt)
    {
        ArgumentNullException.ThrowIfNull(falt);

        if (string.IsNullOrEmpty(faltniva))
        {
            falt.FaltNivaSaknas = true;
        }
        else if (int.TryParse(faltniva, out var varde))
        {
            falt.Niva = varde;
        }
        else
        {
            falt.FaltNivaHarFelFormat = true;
        }
    }

    public static void LasOchValideraFaltStart(string start, Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt);

        if (string.IsNullOrEmpty(start))
        {
            falt.FaltStartSaknas = true;
        }
        else if (int.TryParse(start, out var varde))
        {
            falt.Start = varde;
        }
        else
        {
            falt.FaltStartHarFelFormat = true;
        }
    }

    public static void LasOchValideraFaltSlut(string slut, Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt);

        if (string.IsNullOrEmpty(slut))
        {
            falt.FaltSlutSaknas = true;
        }
        else if (int.TryParse(slut, out var varde))
        {
            falt.Slut = varde;
        }
        else
        {
            falt.FaltSlutHarFelFormat = true;
        }
    }

    public static void LasOchValideraFaltLangd(string langd, Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt);

        if (string.IsNullOrEmpty(langd))
        {
            falt.FaltLangdSaknas = true;
        }
        else if (int.TryParse(langd, out var varde))
        {
            falt.Langd = varde;
        }
        else
        {
            falt.FaltLangdHarFelFormat = true;
        }
    }

    /// <summary>
    /// Requires exactly one GammalFlatfil with the name; none or several return false and leave the
    /// record type unlinked. The flat file's members are derived before the link. A parent named in
    /// the underpost column is looked up through GetPosttyp when this row is read.
    /// </summary>
    private bool AddPosttypToGammalFlatfil(Posttyp posttyp, string flatfilsnamn, string parentPosttyp)
    {
        var gamlaFlatfiler = paket.GamlaFlatfiler.Where(f => f.Filnamn == flatfilsnamn);
        if (gamlaFlatfiler.Count() == 1)
        {
            var gamalFlatfil = gamlaFlatfiler.First();
            gamalFlatfil.DeriveMembers();
            var gamalPosttyp = posttyp as GammalPosttyp;
            gamalPosttyp.Flatfil = gamalFlatfil;
            if (!string.IsNullOrEmpty(parentPosttyp))
            {
                gamalPosttyp.DelAvPosttyp = parentPosttyp;
                gamalPosttyp.Parent = gamalPosttyp.Flatfil.GetPosttyp(gamalPosttyp.DelAvPosttyp);
            }

            gamalFlatfil.GamlaPosttyper.Add(gamalPosttyp);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Each read calls DeriveMembers on the package before returning it.
    /// </summary>
    public Paket Paket
    {
        get
        {
            paket.DeriveMembers();

            return paket;
        }
    }
}
