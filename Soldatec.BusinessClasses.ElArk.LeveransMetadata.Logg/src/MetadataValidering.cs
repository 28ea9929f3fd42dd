/*
 * Checks a delivery package's metadata and records each finding by setting flags or adding names
 * to lists in a MetadataPaketlogg tree. ValideraPaket first stores the package and its mode flags
 * in fields. It then runs package-level checks (mandatory values, dates, line endings, batch IDs,
 * cross-sheet name consistency, duplicate names and shared character sets). After that it
 * validates each non-metadata file and, for flat-file deliveries that are not AdbProjekt47, each
 * record type. The file, record-type and field levels share the cursors aktuellFillogg,
 * aktuellPosttypslogg and aktuellFaltlogg, which each level's entry method replaces before its
 * helpers write into them. Fixed-width positions are checked against running previous-field
 * counters that carry state from one field to the next.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Soldatec.Configuration;
using Soldatec.Text;
using Soldatec.Radar.Arkis.Client;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

/// <summary>
/// Represents a set of method for validation a Metadata model file.
/// <para>
/// The following Metadata file formats are supported for validation.
/// <list type="bullet">
/// <item>
/// <description>15 column Excel container</description>
/// </item>
/// <item>
/// <description>20 column Excel container</description>
/// </item>
/// <item>
/// <description>26 column Excel container without an XML column group</description>
/// </item>
/// <item>
/// <description>The official XML dissemination format METS, as specified by Soldatec</description>
/// </item>
/// </list>
/// </para>
/// </summary>
public partial class MetadataValidering : IMetadataValidering
{
    /// <summary>
    /// Queried by ValideraBatchID to ask whether a batch ID has already been imported.
    /// </summary>
    private IRadarArkisClient radarArkisClient;

    /// <summary>
    /// Package under validation, assigned by ValideraPaket and read by nearly every check, so no
    /// helper may run before ValideraPaket has set it.
    /// </summary>
    private Paket paket;
    /// <summary>
    /// When true, the Excel batch-ID checks are skipped, along with the mandatory checks for diary
    /// numbers, project code and original batch ID.
    /// </summary>
    private bool isRalf;

    /// <summary>
    /// Accepted versions per file format, handed to the static ValideraFilTypsVersion for each
    /// file.
    /// </summary>
    private readonly FilTypsVersionSettings filTypsVersionSettings;

    /// <summary>
    /// Log of the file being validated. ValideraFil replaces it, every file-level helper writes to
    /// it, and AdbProjekt47 record-type logs are attached to it.
    /// </summary>
    private MetadataFillogg aktuellFillogg;
    /// <summary>
    /// Log of the record type being validated. ValideraPosttyp replaces it, and each field log is
    /// appended to its FaltloggLista.
    /// </summary>
    private MetadataPosttypslogg aktuellPosttypslogg;
    /// <summary>
    /// Log of the field being validated. ValideraFalt replaces it, so after a repeating group's
    /// members are checked it points at the last member rather than the group.
    /// </summary>
    private MetadataFaltlogg aktuellFaltlogg;

    /// <summary>
    /// Accessor to the current <see cref='MetadataPaketlogg'/>.
    /// </summary>
    public MetadataPaketlogg Paketlogg { get; private set; }

    /// <summary>
    /// Accessor to if we are validating a preservation or dissemination package.
    /// </summary>
    private bool isDisseminationValidation { get; set; }

    /// <summary>
    /// Running positions of the previous field, used to check that each fixed-width field starts
    /// right after the one before it. ValideraPosttyp resets them to 1 for each record type.
    /// </summary>
    private int? foregoendeFaltStart = 1;
    private int? foregoendeFaltSlut = 1;
    /// <summary>
    /// Separate cursor for fields inside a repeating group, so members are compared with each other
    /// and not with the record's ordinary fields. ValideraRepeterandeGrupp, not ValideraPosttyp,
    /// resets these to 1 for each group.
    /// </summary>
    private int repeterandeGruppForegoendeStart = 1;
    private int repeterandeGruppForegoendeSlut = 1;

    /// <summary>
    /// Constructs a new instance of the <see cref='MetadataValidering'/> class
    /// </summary>
    /// <param name="radarArkisClient">Client for Radar Arkis REST API</param>
    /// <param name="filTypsVersionSettings">Settings for accepted file type versions</param>
    public MetadataValidering(IRadarArkisClient radarArkisClient, FilTypsVersionSettings filTypsVersionSettings)
    {
        this.radarArkisClient = radarArkisClient;
        this.filTypsVersionSettings = filTypsVersionSettings;
    }

    /// <summary>
    /// Validation of the data model with all its related files.
    /// </summary>
    /// <param name="isRalf">Validating as ralf</param>
    /// <param name="isDisseminationValidation">Validating as dissemination</param>
    public void ValideraPaket(Paket paket, bool isRalf = false, bool isDisseminationValidation = false)
    {
        // State is assigned before any check because the helpers read paket and the mode flags
        // from fields and write into the new Paketlogg. Calling ValideraPaket again discards the
        // earlier log.
        this.paket = paket;
        Paketlogg = new MetadataPaketlogg(paket);
        this.isRalf = isRalf;
        this.isDisseminationValidation = isDisseminationValidation;
        // These package-level checks only set flags on Paketlogg, so their order among themselves
        // does not change the result.
        ValideraObligatoriskInformation();
        ValideraDatum();
        ValideraBlandningAvPostslutsmarkorer();

        if (paket.Metadatatyp == PaketMetadatatyp.Excel)
        {
            // RALF validation skips the batch-ID checks entirely, including the remote lookup.
            // AdbProjekt47 also checks the converted batch ID against its own column.
            if (!this.isRalf)
            {
                ValideraBatchID(paket.BatchIDAktuell, Paketlogg.BatchIDOriginalkolumn);
                if (paket.Typ == Pakettyp.AdbProjekt47)
                {
                    ValideraBatchID(paket.BatchIDNy, Paketlogg.BatchIDKonverteratkolumn);
                }
            }

            // AdbProjekt47 compares file names between FilerIFlik3 and the flat-file list and
            // looks for repeats in FilerIFlik3. Other Excel packages compare record-type names in
            // both directions instead.
            if (paket.Typ == Pakettyp.AdbProjekt47)
            {
                ValideraAttFilerIFlik3FinnsIFlik2();
                ValideraAttFilerIFlik2FinnsIFlik3();
                ValideraFilnamnsUnikalitetIFlik3();
            }
            else
            {
                ValideraAttPosttyperIFlik3FinnsIFlik2();
                ValideraAttPosttyperIFlik2FinnsIFlik3();
            }
        }

        // These two run for every metadata type, before the per-file checks.
        ValideraFilnamnsUnikalitet();
        ValideraAttVarjeFiltypHarSammaTeckenuppsättning();

        // Each file gets its own log; this loop leaves the metadata files out.
        foreach (Fil f in paket.AllaFilerUtomMetadatafiler)
        {
            ValideraFil(f);
        }


        // Record types are validated at this level only for non-AdbProjekt47 flat-file deliveries,
        // and their logs go to Paketlogg.PosttypsloggLista.
        if (paket.IsFlatfilsleverans && paket.Typ != Pakettyp.AdbProjekt47)
        {
            ValideraPostnamnsUnikalitet();

            foreach (Posttyp posttyp in paket.Posttyps)
            {
                ValideraPosttyp(posttyp);
            }
        }
    }

    /// <summary>
    /// Runs in order of cost. The mode switch and a blank value return early with no flag, since a
    /// blank value is left to the mandatory-value check. The syntax check comes next, so a
    /// malformed ID is never sent to the remote lookup. Only a well-formed ID is looked up through
    /// the client, and Result blocks until that call completes.
    /// </summary>
    private void ValideraBatchID(string batchID, MetadataEnkeltFel metadataFel)
    {
        if (Globals.EndastImportTillLeveransdatabas)
        {
            return;
        }

        if (String.IsNullOrWhiteSpace(batchID))
        {
            return;
        }

        if (!Validation.IsBatchIDValid(batchID))
        {
            metadataFel.IsFel = true;
            metadataFel.Felmeddelande = "'" + batchID + "' är inte ett giltigt batch-ID.";
            return;
        }

        // A true reply means the batch already exists, which is an error, and the message names
        // the ID.
        if (radarArkisClient.CheckIfBatchIsImported(batchID).Result == true)
        {
            metadataFel.IsFel = true;
            metadataFel.Felmeddelande = "Batch-ID " + batchID + " finns redan i databasen.";
        }
    }

    /// <summary>
    /// Which columns are mandatory depends on the package. Non-METS, non-RALF packages also need
    /// diary numbers, project code and original batch ID. ArkivbildareID is required except for
    /// GammelMets. Description, creator, delivering authority, archive name and system name are
    /// required for all packages.
    /// </summary>
    private void ValideraObligatoriskInformation()
    {
        if (!paket.IsMets && !isRalf)
        {
            ValideraObligatorisktVarde(paket.DiarienummerLeveransöverenskommelse, Paketlogg.DiarienummerLeveransöverenskommelse);
            ValideraObligatorisktVarde(paket.DiarienummerLeverans, Paketlogg.DiarienummerLeverans);
            ValideraObligatorisktVarde(paket.Projektkod, Paketlogg.Projektkodkolumn);
            ValideraObligatorisktVarde(paket.BatchIDOriginal, Paketlogg.BatchIDOriginalkolumn);
        }

        ValideraObligatorisktVarde(paket.Beskrivning, Paketlogg.BeskrivningAvLeverans);
        if (paket.Metadatatyp != PaketMetadatatyp.GammelMets)
        {
            ValideraObligatorisktVarde(paket.ArkivbildareID, Paketlogg.ArkivbildarID);
        }
        ValideraObligatorisktVarde(paket.Arkivbildare, Paketlogg.Arkivbildarkolumn);
        ValideraObligatorisktVarde(paket.LevererandeMyndighet, Paketlogg.LevererandeMyndighetkolumn);
        ValideraObligatorisktVarde(paket.Arkivnamn, Paketlogg.Arkivnamnkolumn);
        ValideraObligatorisktVarde(paket.Systemnamn, Paketlogg.Systemnamnkolumn);
        
        // AdbProjekt47 needs a converted batch ID unless IsEndastArkivering is set, in which case
        // that column must be empty. IsEard packages need KontaktuppgifterKontaktperson and
        // Leveransspecifikation. All others need a contact person with phone and email.
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            if (!paket.IsEndastArkivering)
            {
                ValideraObligatorisktVarde(paket.BatchIDNy, Paketlogg.BatchIDKonverteratkolumn);
            }
            else
            {
                ValideraAttTomtVarde(paket.BatchIDNy, Paketlogg.BatchIDKonverteratkolumn);
            }
        }
        else if (paket.IsEard)
        {
            ValideraObligatorisktVarde(paket.KontaktuppgifterKontaktperson, Paketlogg.KontaktuppgifterKontaktperson);
            ValideraObligatorisktVarde(paket.Leveransspecifikation, Paketlogg.Leveransspecifikation);
        }
        else
        {
            ValideraObligatorisktVarde(paket.Kontaktperson, Paketlogg.Kontaktpersonkolumn);
            ValideraObligatorisktVarde(paket.TelefonnummerKontaktperson, Paketlogg.TelefonnummerKontaktpersonkolumn);
            ValideraObligatorisktVarde(paket.EpostKontaktperson, Paketlogg.EpostKontaktpersonkolumn);
        }
    }

    /// <summary>
    /// A missing value flags both its own column and the shared ObligatoriskaFaltIFlik1 flag, so
    /// one empty column is enough to raise the summary error. A whitespace-only value counts as
    /// missing.
    /// </summary>
    private void ValideraObligatorisktVarde(string falt, MetadataEnkeltFel fel)
    {
        if (String.IsNullOrWhiteSpace(falt))
        {
            fel.IsFel = true;
            Paketlogg.ObligatoriskaFaltIFlik1.IsFel = true;
        }
    }

    /// <summary>
    /// Inverse of ValideraObligatorisktVarde: here a non-blank value is the error, and it also
    /// raises ObligatoriskaFaltIFlik1.
    /// </summary>
    private void ValideraAttTomtVarde(string falt, MetadataEnkeltFel fel)
    {
        if (!String.IsNullOrWhiteSpace(falt))
        {
            fel.IsFel = true;
            Paketlogg.ObligatoriskaFaltIFlik1.IsFel = true;
        }
    }

    /// <summary>
    /// Dates are optional here. A blank start or end date is not flagged; only a present value that
    /// Validation.IsTillatandeDatum rejects is.
    /// </summary>
    private void ValideraDatum()
    {
        if (!string.IsNullOrWhiteSpace(paket.Startdatum) && !Validation.IsTillatandeDatum(paket.Startdatum))
        {
            Paketlogg.StartDatumkolumn.IsFel = true;
        }

        // Do not validate the end date for dissemination packages.
        if (paket.Typ != Pakettyp.Webb2012)
        {
            if (!string.IsNullOrWhiteSpace(paket.Slutdatum) && !Validation.IsTillatandeDatum(paket.Slutdatum))
            {
                Paketlogg.SlutDatumkolumn.IsFel = true;
            }
        }
    }

    /// <summary>
    /// Counts flat files per line-ending value, comparing without case; values other than CR+LF and
    /// LF are not counted. The package is flagged only when both kinds occur, for example two CR+LF
    /// files and one LF file, while all-CR+LF or all-LF passes.
    /// </summary>
    private void ValideraBlandningAvPostslutsmarkorer()
    {
        int antalCrLf = 0;
        int antalLf = 0;

        foreach (Flatfil flatfil in paket.AllaFlatfiler)
        {
            if (flatfil.Postslutsmarkor != null)
            {
                if (flatfil.Postslutsmarkor.Equals("CR+LF", StringComparison.OrdinalIgnoreCase))
                {
                    antalCrLf++;
                }
                else if (flatfil.Postslutsmarkor.Equals("LF", StringComparison.OrdinalIgnoreCase))
                {
                    antalLf++;
                }
            }
        }

        if (antalCrLf > 0 && antalLf > 0)
        {
            Paketlogg.PostslutsMarkorer.IsFel = true;
        }
    }

    /// <summary>
    /// Lists each non-blank name in FilerIFlik3 that matches no flat file's Filnamn exactly. The
    /// comparison is case-sensitive, so 'a.txt' does not match 'A.txt', and a missing name listed
    /// twice is added twice.
    /// </summary>
    private void ValideraAttFilerIFlik3FinnsIFlik2()
    {
        foreach (string filnamn in paket.FilerIFlik3)
        {
            if (!String.IsNullOrWhiteSpace(filnamn))
            {
                if (!paket.AllaFlatfiler.Any(f => f.Filnamn == filnamn))
                {
                    Paketlogg.FilerIFlik3MenInteIFlik2.FelLista.Add(filnamn);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of the previous check: every non-blank flat-file name must appear in FilerIFlik3,
    /// again case-sensitively.
    /// </summary>
    private void ValideraAttFilerIFlik2FinnsIFlik3()
    {
        foreach (Flatfil f in paket.AllaFlatfiler)
        {
            if (!String.IsNullOrWhiteSpace(f.Filnamn))
            {
                if (!paket.FilerIFlik3.Contains(f.Filnamn))
                {
                    Paketlogg.FilerIFlik2MenInteIFlik3.FelLista.Add(f.Filnamn);
                }
            }
        }
    }

    /// <summary>
    /// Compares full paths across paket.AllaFiler without case and logs each duplicated path once,
    /// in upper case. For example, 'data/A.txt' and 'DATA/a.TXT' produce the single entry
    /// 'DATA/A.TXT'.
    /// </summary>
    private void ValideraFilnamnsUnikalitet()
    {
        IEnumerable<string> filnamnsDubbletter = paket.AllaFiler
            .GroupBy(f => f.FilnamnMedSokvag.ToUpperInvariant())
            .Where(g => g.Count() > 1)
            .Select(g => g.Key);

        Paketlogg.FilDubbletterIPaketet.FelLista.AddRange(filnamnsDubbletter);
    }

    /// <summary>
    /// Counts names without case but removes repeats with the default case-sensitive comparer.
    /// Record types 'Kund', 'KUND' and 'Kund' therefore yield 'Kund' and 'KUND', each listed once.
    /// The nested count makes this quadratic in the number of record types.
    /// </summary>
    private void ValideraPostnamnsUnikalitet()
    {
        var posttypsDubbletter = paket.Posttyps.Where(p1 => paket.Posttyps.Count(p2 => string.Equals(p1.Namn, p2.Namn, StringComparison.OrdinalIgnoreCase)) > 1).Select(p => p.Namn).Distinct();
        Paketlogg.PosttypsDubbletter.FelLista.AddRange(posttypsDubbletter);
    }

    /// <summary>
    /// Within each format family, all files must share one character-set value. Files are grouped
    /// by their exact Teckenuppsattning string, and more than one group means a mix: two fixed
    /// files in 'UTF-8' and 'ISO-8859-1' add 'fixed'. The XML family is reported as its joined
    /// format list, and 'UTF-8' and 'utf-8' count as different groups.
    /// </summary>
    private void ValideraAttVarjeFiltypHarSammaTeckenuppsättning()
    {
        var xmlGroup = new[] { "xml", "xml-register", "xsd", "xsl" };

        var xmlFiler = paket.AllaFilerUtomMetadatafiler.Where(f => xmlGroup.Contains(f.Filformat, StringComparer.OrdinalIgnoreCase)).GroupBy(f => f.Teckenuppsattning).ToList();
        var fixedFiler = paket.AllaFilerUtomMetadatafiler.Where(f => string.Equals(f.Filformat, "fixed", StringComparison.OrdinalIgnoreCase)).GroupBy(f => f.Teckenuppsattning).ToList();
        var separatedFiler = paket.AllaFilerUtomMetadatafiler.Where(f => string.Equals(f.Filformat, "separated", StringComparison.OrdinalIgnoreCase)).GroupBy(f => f.Teckenuppsattning).ToList();

        if (xmlFiler.Count > 1)
        {
            Paketlogg.FiltyperGemensamTeckenuppsättning.FelLista.Add(string.Join(", ", xmlGroup));
        }
        if (fixedFiler.Count > 1)
        {
            Paketlogg.FiltyperGemensamTeckenuppsättning.FelLista.Add("fixed");
        }
        if (separatedFiler.Count > 1)
        {
            Paketlogg.FiltyperGemensamTeckenuppsättning.FelLista.Add("separated");
        }
    }

    /// <summary>
    /// For each non-blank name, the first equal entry is the name itself and a second equal entry
    /// marks a duplicate. The Contains check stops the name from being logged again when the outer
    /// loop reaches its later copies, so ['a', 'b', 'a'] logs 'a' once.
    /// </summary>
    private void ValideraFilnamnsUnikalitetIFlik3()
    {
        foreach (string filnamn in paket.FilerIFlik3)
        {
            if (!String.IsNullOrWhiteSpace(filnamn))
            {
                bool first = true;
                foreach (string annatFilnamn in paket.FilerIFlik3)
                {
                    if (filnamn == annatFilnamn)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            if (!Paketlogg.FilDubbletterIFlik3.FelLista.Contains(filnamn))
                            {
                                Paketlogg.FilDubbletterIFlik3.FelLista.Add(filnamn);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each non-blank name in PosttyperIFlik2 must be the exact, case-sensitive name of some record
    /// type.
    /// </summary>
    private void ValideraAttPosttyperIFlik2FinnsIFlik3()
    {
        foreach (string postnamn in paket.PosttyperIFlik2)
        {
            if (!string.IsNullOrWhiteSpace(postnamn))
            {
                if (!paket.Posttyps.Any(p => p.Namn == postnamn))
                {
                    Paketlogg.PosttyperIFlik2MenInteIFlik3.FelLista.Add(postnamn);
                }
            }
        }
    }

    /// <summary>
    /// Reverse direction: each named record type must appear in PosttyperIFlik2.
    /// </summary>
    private void ValideraAttPosttyperIFlik3FinnsIFlik2()
    {
        foreach (Posttyp posttyp in paket.Posttyps)
        {
            if (!string.IsNullOrWhiteSpace(posttyp.Namn))
            {
                if (!paket.PosttyperIFlik2.Contains(posttyp.Namn))
                {
                    Paketlogg.PosttyperIFlik3MenInteIFlik2.FelLista.Add(posttyp.Namn);
                }
            }
        }
    }

    /// <summary>
    /// Creates the file's log and makes it current before any helper runs, because every helper
    /// writes to aktuellFillogg. The Personregister and character-set checks are skipped for
    /// dissemination validation and for MetsEardUtanAddml packages. The character-set check is also
    /// skipped for metadata files.
    /// </summary>
    private void ValideraFil(Fil fil)
    {
        ArgumentNullException.ThrowIfNull(fil, nameof(fil));

        aktuellFillogg = new MetadataFillogg(fil);
        Paketlogg.FilloggsLista.Add(aktuellFillogg);
        ValideraFilnamnOchSokvag(fil);
        ValideraFilformat(fil);
        ValideraFilTypsVersion(fil, aktuellFillogg, filTypsVersionSettings);
        ValideraFilstorlek(fil);

        if (paket.Metadatatyp != PaketMetadatatyp.MetsEardUtanAddml)
        {
            if (!isDisseminationValidation)
            {
                ValideraPersonregister(fil);
            }
        }

        if (paket.Metadatatyp != PaketMetadatatyp.MetsEardUtanAddml && !fil.IsMetadatafil)
        {
            if (!isDisseminationValidation)
            {
                ValideraTeckenuppsattning(fil);
            }
        }
        // Play time is validated only when the file log offers a SpeltidTillatetVarde entry.
        if (aktuellFillogg.SpeltidTillatetVarde != null)
        {
            ValideraSpeltid(fil.Speltid);
        }

        // Type-specific checks come last, and at most one of them applies. XML file checks run
        // only for Excel metadata.
        if (fil is Flatfil)
        {
            ValideraFlatfil(fil as Flatfil);
        }
        else if (fil is XmlFil && paket.Metadatatyp == PaketMetadatatyp.Excel)
        {
            ValideraXmlFil(fil as XmlFil);
        }
        else if (fil is AudioVisuellFil)
        {
            ValideraAudioVisuellFil(fil as AudioVisuellFil);
        }
    }

    /// <summary>
    /// A blank name flags existence and marks the naming rule untested. The naming rule applies to
    /// Adb2012 flat files and Xml2012 register XML: no dot first or last, and only ASCII letters,
    /// digits, underscore, dot and hyphen.
    /// </summary>
    private void ValideraFilnamnOchSokvag(Fil fil)
    {
        ArgumentNullException.ThrowIfNull(fil, nameof(fil));

        string filnamn = fil.Filnamn;
        // Length minus one, or -1 for a null name, though a null name takes the blank branch
        // before any indexing happens.
        int lastIndex = (filnamn?.Length ?? 0) - 1;

        if (String.IsNullOrWhiteSpace(filnamn))
        {
            aktuellFillogg.FilnamnExistens.IsFel = true;
            aktuellFillogg.FilnamnNamnKonvention.IsTested = false;
        }
        else
        {
            if (paket.Metadatatyp == PaketMetadatatyp.Excel)
            {
                // For Excel flat-file deliveries the limit is tested on lastIndex, so a
                // 51-character name (lastIndex 50) passes and a 52-character name fails.
                if (paket.IsFlatfilsleverans && lastIndex > 50)
                {
                    aktuellFillogg.FilnamnLangd.IsFel = true;
                }
            }

            if ((paket.Typ == Pakettyp.Adb2012 && fil is Flatfil) || (paket.Typ == Pakettyp.Xml2012 && fil.FilFormatInfo.Type == FileFormatType.XmlRegister))
            {

                // Punkt i första eller sista teckenplatsen
                if (filnamn[0] == '.' || filnamn[lastIndex] == '.')
                {
                    aktuellFillogg.FilnamnNamnKonvention.IsFel = true;
                }
                else if (!KontrolleraTecken(filnamn, '.', '-'))
                {
                    aktuellFillogg.FilnamnNamnKonvention.IsFel = true;
                }
            }
        }

        // Check path existence
        if (fil.Paket.Typ == Pakettyp.Webb2012)
        {
            ValideraExistens(fil.Sokvag, aktuellFillogg.SokvagExistens);
        }
    }

    /// <summary>
    /// Checks run in order and stop at the first failure. A blank format flags existence and skips
    /// the allowed-value test. An unresolved or UnknownWebbFile format is not allowed. Otherwise an
    /// AdbProjekt47 file must be 'fixed' in any letter case.
    /// </summary>
    private void ValideraFilformat(Fil fil)
    {
        ArgumentNullException.ThrowIfNull(fil, nameof(fil));

        if (string.IsNullOrWhiteSpace(fil.Filformat))
        {
            aktuellFillogg.FilformatExistens.IsFel = true;
            aktuellFillogg.FilformatTillatetVarde.IsTested = false;
        }
        else if (fil.FilFormatInfo == null || fil.FilFormatInfo == FileFormat.UnknownWebbFile)
        {
            aktuellFillogg.FilformatTillatetVarde.IsFel = true;
        }
        else if (paket.Typ == Pakettyp.AdbProjekt47 && !fil.Filformat.Equals("fixed", StringComparison.OrdinalIgnoreCase))
        {
            aktuellFillogg.FilformatFixed.IsFel = true;
        }
    }

    /// <summary>
    /// Public and static, so it works with any log and settings. It takes the first settings entry
    /// whose format matches without case, and formats with no entry are not checked. If an entry
    /// exists, the file's version must be one of its versions, ignoring case; an entry listing '1'
    /// and '2' flags a file with version '3'.
    /// </summary>
    public static void ValideraFilTypsVersion(Fil fil, MetadataFillogg filLogg, FilTypsVersionSettings settings)
    {
        ArgumentNullException.ThrowIfNull(fil, nameof(fil));
        ArgumentNullException.ThrowIfNull(filLogg, nameof(filLogg));
        ArgumentNullException.ThrowIfNull(settings, nameof(settings));

        var accepterad = settings.GodkändaVersionerFörFilformaten
            .FirstOrDefault(x => x.Filformat.Equals(fil.Filformat, StringComparison.OrdinalIgnoreCase));

        if (accepterad != null && !accepterad.Versioner.Contains(fil.Version, StringComparer.OrdinalIgnoreCase))
        {
            filLogg.FilTypsVersionTillatetVarde.IsFel = true;
        }
    }

    /// <summary>
    /// A null file counts as having no checksum and flags ChecksummaExistens.
    /// </summary>
    private void ValideraChecksummaExisterar(Fil fil)
    {
        if (string.IsNullOrWhiteSpace(fil?.Checksumma))
        {
            aktuellFillogg.ChecksummaExistens.IsFel = true;
        }
    }

    /// <summary>
    /// Size must be present, well-formed and non-negative. The parse outcome comes from the file's
    /// FilstorlekSaknas and FilstorlekHarFelFormat flags, and ValideraInteger decides which log
    /// entry to raise.
    /// </summary>
    private void ValideraFilstorlek(Fil fil)
    {
        ArgumentNullException.ThrowIfNull(fil, nameof(fil));

        ValideraInteger(
            fil.FilstorlekSaknas,
            fil.FilstorlekHarFelFormat,
            fil.Storlek,
            aktuellFillogg.FilStorlekExistens,
            aktuellFillogg.FilStorlekTillatetVarde
        );
    }

    /// <summary>
    /// Same rule as for file size, applied to a flat file's record count.
    /// </summary>
    private void ValideraAntalPoster(Flatfil flatfil)
    {
        ArgumentNullException.ThrowIfNull(flatfil, nameof(flatfil));

        ValideraInteger(
            flatfil.AntalPosterSaknas,
            flatfil.AntalPosterHarFelFormat,
            flatfil.AntalPoster,
            aktuellFillogg.AntalPosterExistens,
            aktuellFillogg.AntalPosterTillatetVarde
        );
    }

    /// <summary>
    /// Only text formats are checked, and a file with no format info is skipped. The value is
    /// lower-cased before the lookup, so the allowed list must hold lower-case names. METS flat
    /// files outside AdbProjekt47 must then be exactly 'ISO-8859-1', so an allowed 'utf-8' or
    /// 'iso-8859-1' is still flagged there.
    /// </summary>
    private void ValideraTeckenuppsattning(Fil fil)
    {
        if (fil == null || fil.FilFormatInfo == null || !fil.FilFormatInfo.IsTextType)
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(fil.Teckenuppsattning))
        {
            aktuellFillogg.TeckenUppsattningExistens.IsFel = true;
        }
        else if (!paket.Formats.Teckenuppsattningar.Contains(fil.Teckenuppsattning.ToLower()))
        {
            aktuellFillogg.TeckenUppsattningTillatetVarde.IsFel = true;
        }
        else if (paket.IsMets && fil is Flatfil && paket.Typ != Pakettyp.AdbProjekt47 && fil.Teckenuppsattning != "ISO-8859-1")
        {
            aktuellFillogg.TeckenUppsattningTillatetVarde.IsFel = true;
        }
    }

    /// <summary>
    /// Register XML must have non-blank InnehallOchTidpunkt, SekretessgradHosMyndigheten and
    /// UppgifternasUrsprung, and each blank value raises its own existence flag.
    /// </summary>
    private void ValideraRegisterfil(Fil fil)
    {
        ArgumentNullException.ThrowIfNull(fil, nameof(fil));

        ValideraExistens(fil.InnehallOchTidpunkt, aktuellFillogg.InnehallOchTidpunktExistens);
        ValideraExistens(fil.SekretessgradHosMyndigheten, aktuellFillogg.SekretessgradExistens);
        ValideraExistens(fil.UppgifternasUrsprung, aktuellFillogg.UppgifternasUrsprungExistens);
    }

    /// <summary>
    /// Sets the flag, then clears it if any file in the package has exactly that Filnamn,
    /// case-sensitively. The reference must match a bare name, not a path. A blank name leaves the
    /// flag as it was, and the return value is the flag's final state.
    /// </summary>
    private bool ValideraAttFilFinnsILeveransen(string filnamn, MetadataEnkeltFel fel)
    {
        ArgumentNullException.ThrowIfNull(fel, nameof(fel));

        if (!string.IsNullOrWhiteSpace(filnamn))
        {
            fel.IsFel = true;

            foreach (Fil fil in paket.AllaFiler)
            {
                if (filnamn == fil.Filnamn)
                {
                    fel.IsFel = false;
                }
            }
        }

        return fel.IsFel;
    }

    /// <summary>
    /// A blank value is an error only for files that are neither in a Webb2012 package nor metadata
    /// files, and then the allowed-value test is marked untested. A present value must be 'ja' or
    /// 'nej', ignoring case.
    /// </summary>
    private void ValideraPersonregister(Fil fil)
    {
        if (String.IsNullOrWhiteSpace(fil.Personregister))
        {
            // Metadatafilen innehåller inte Personregisterkolumnen. Metadatafilen skapar vi.
            if (fil.Paket.Typ != Pakettyp.Webb2012 && !fil.IsMetadatafil)
            {
                aktuellFillogg.PersonregisterExistens.IsFel = true;
                aktuellFillogg.PersonregisterTillatetVarde.IsTested = false;
            }
        }
        else if (!fil.Personregister.Equals("ja", StringComparison.OrdinalIgnoreCase) && !fil.Personregister.Equals("nej", StringComparison.OrdinalIgnoreCase))
        {
            aktuellFillogg.PersonregisterTillatetVarde.IsFel = true;
        }
    }

    /// <summary>
    /// Validation if the value of the fields separator into a table.
    /// </summary>
    /// <param name="flatfil">the flat file</param>
    /// <param name="fillogg">The log to be configured</param>
    public static void ValideraSeparationsTecken(Flatfil flatfil, MetadataFillogg fillogg)
    {
        // The 'not allowed' message is written before the checks and stays in the log even when no
        // flag is raised; only the recommendation branch replaces it. A multi-character separator
        // is rejected without further checks.
        ArgumentNullException.ThrowIfNull(flatfil, nameof(flatfil));
        ArgumentNullException.ThrowIfNull(fillogg, nameof(fillogg));

        if (String.IsNullOrWhiteSpace(flatfil.Separationstecken))
        {
            fillogg.FelSeparationstecken.Felmeddelande = "Separationstecken saknas.";
            fillogg.FelSeparationstecken.IsFel = true;
        }
        else
        {
            fillogg.FelSeparationstecken.Felmeddelande = "Separationstecknet '" + flatfil.Separationstecken + "' är inte tillåtet.";

            char separationsTeckenChar;
            if (flatfil.Separationstecken.Length == 1)
            {
                separationsTeckenChar = Convert.ToChar(flatfil.Separationstecken);
            }
            else
            {
                fillogg.FelSeparationstecken.IsFel = true;
                return;
            }

            // char.IsNumber also matches non-ASCII numerals. A UTF-8 file may not use any
            // separator above code 127.
            if (char.IsNumber(separationsTeckenChar))
            {
                fillogg.FelSeparationstecken.IsFel = true;
            }

            else if ((flatfil.Teckenuppsattning == "UTF-8") && (separationsTeckenChar > 127))
            {
                fillogg.FelSeparationstecken.IsFel = true;
            }
            else
            {
                // Each encoding has its own list of recommended separators, and '#' and '|' are
                // recommended for both.
                bool isRecommendedForIso88591 = (separationsTeckenChar == '£' || separationsTeckenChar == 'µ' || separationsTeckenChar == '#' || separationsTeckenChar == '¤' || separationsTeckenChar == '|');
                bool isRecommendedForUtf8 = (separationsTeckenChar == '$' || separationsTeckenChar == '^' || separationsTeckenChar == '#' || separationsTeckenChar == '~' || separationsTeckenChar == '|');

                // Only the exact values 'ISO-8859-1' and 'UTF-8' reach this rule. A separator
                // outside its encoding's list is an error if it is an ASCII letter (65–90, 97–122)
                // or a control character (1–31), and a warning otherwise. In ISO-8859-1, ',' gives
                // the warning, 'A' the error, and '|' nothing.
                if ((!isRecommendedForIso88591 && flatfil.Teckenuppsattning == "ISO-8859-1") || (!isRecommendedForUtf8 && flatfil.Teckenuppsattning == "UTF-8"))
                {
                    if ((separationsTeckenChar > 64 && separationsTeckenChar < 91) || (separationsTeckenChar > 96 && separationsTeckenChar < 123) || (separationsTeckenChar > 0 && separationsTeckenChar < 32))
                    {
                        fillogg.FelSeparationstecken.IsFel = true;
                    }
                    else
                    {
                        fillogg.FelSeparationstecken.IsFel = true;
                        fillogg.FelSeparationstecken.Felmeddelande = "Separationstecknet '" + flatfil.Separationstecken + "' är inte rekommenderat.";
                        fillogg.FelSeparationstecken.Feltyp = MetadataFeltyp.Varning;
                    }
                }
            }
        }
    }

    /// <summary>
    /// On a second match, the new file name is added to NyaFilnamnsDubbletter with a fresh list,
    /// which is then filled with every old record type sharing that name. Later record types with
    /// the same name fail TryAdd and add nothing. Each duplicated name is therefore logged once,
    /// together with all the record types that use it.
    /// </summary>
    private void ValideraNyttFilnamnsUnikalitet(GammalFlatfil flatfil)
    {
        ArgumentNullException.ThrowIfNull(flatfil, nameof(flatfil));

        foreach (GammalPosttyp gammalPosttyp in flatfil.GamlaPosttyper)
        {
            List<Posttyp> felLista = [];
            if (!string.IsNullOrWhiteSpace(gammalPosttyp.NyttFilnamn))
            {
                bool first = true;
                foreach (GammalPosttyp posttyp in flatfil.GamlaPosttyper)
                {
                    if (gammalPosttyp.NyttFilnamn == posttyp.NyttFilnamn)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            if (aktuellFillogg.NyaFilnamnsDubbletter.FelDictionary.TryAdd(gammalPosttyp.NyttFilnamn, felLista))
                            {
                                foreach (GammalPosttyp dubblett in flatfil.GamlaPosttyper)
                                {
                                    if (dubblett.NyttFilnamn == gammalPosttyp.NyttFilnamn)
                                    {
                                        felLista.Add(dubblett);
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The marker must be exactly 'CR+LF' or 'LF' with case. The mixing check compares without
    /// case, so 'lf' is counted there but rejected here.
    /// </summary>
    private void ValideraPostslutsmarkor(Flatfil flatfil)
    {
        ArgumentNullException.ThrowIfNull(flatfil, nameof(flatfil));

        if (string.IsNullOrWhiteSpace(flatfil.Postslutsmarkor))
        {
            aktuellFillogg.PostslutsmarkorExistens.IsFel = true;
        }
        else if (flatfil.Postslutsmarkor != "CR+LF" && flatfil.Postslutsmarkor != "LF")
        {
            aktuellFillogg.PostslutsmarkorTillatetVarde.IsFel = true;
        }
    }

    /// <summary>
    /// Within one flat file, each duplicated record-type name maps to the list of all record types
    /// using it. Three record types named 'A' give one entry 'A' with three items.
    /// </summary>
    private void ValideraPosttypUnikalitet(Flatfil flatfil)
    {
        ArgumentNullException.ThrowIfNull(flatfil, nameof(flatfil));

        foreach (Posttyp posttyp in flatfil.Posttyper)
        {
            List<Posttyp> felLista = [];
            if (!string.IsNullOrWhiteSpace(posttyp.Namn))
            {
                bool first = true;
                foreach (Posttyp annanPosttyp in flatfil.Posttyper)
                {
                    if (posttyp.Namn == annanPosttyp.Namn)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            if (aktuellFillogg.PosttypsDubbletter.FelDictionary.TryAdd(posttyp.Namn, felLista))
                            {
                                foreach (Posttyp dubblett in flatfil.Posttyper)
                                {
                                    if (dubblett.Namn == posttyp.Namn)
                                    {
                                        felLista.Add(dubblett);
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The first old record type's PTypStart and PTypSlut serve as the reference, so the list must
    /// hold at least one item. A later record type with both values non-zero must match the
    /// reference exactly, and a zero in either value skips it. With reference 1–2, a record type at
    /// 3–4 is listed.
    /// </summary>
    private void ValideraStartOchSlutForPosttyp(GammalFlatfil flatfil)
    {
        ArgumentNullException.ThrowIfNull(flatfil, nameof(flatfil));

        int currentPosttypStart = flatfil.GamlaPosttyper[0].PTypStart;
        int currentPosttypSlut = flatfil.GamlaPosttyper[0].PTypSlut;

        for (int i = 1; i < flatfil.GamlaPosttyper.Count; i++)
        {
            if (flatfil.GamlaPosttyper[i].PTypStart != 0 && flatfil.GamlaPosttyper[i].PTypSlut != 0)
            {
                if (flatfil.GamlaPosttyper[i].PTypStart != currentPosttypStart || flatfil.GamlaPosttyper[i].PTypSlut != currentPosttypSlut)
                {
                    aktuellFillogg.PosttyperIFelPosition.FelLista.Add(flatfil.GamlaPosttyper[i]);
                }
            }
        }
    }

    /// <summary>
    /// The schema reference must be present. Schema, XSLT and CSS names, when given, must each be
    /// the name of a file in this package.
    /// </summary>
    private void ValideraXmlFil(XmlFil xmlFil)
    {
        ValideraExistens(xmlFil.SchemaDTD, aktuellFillogg.XmlSchemaExistens);
        ValideraAttFilFinnsILeveransen(xmlFil.SchemaDTD, aktuellFillogg.XmlSchemaFilFinns);
        ValideraAttFilFinnsILeveransen(xmlFil.Xslt, aktuellFillogg.XsltFilFinns);
        ValideraAttFilFinnsILeveransen(xmlFil.Css, aktuellFillogg.CssFilFinns);

        if (xmlFil.FilFormatInfo.Type == FileFormatType.XmlRegister)
        {
            ValideraRegisterfil(xmlFil);
        }
    }

    /// <summary>
    /// Audio-visual files must state a play time; its format is checked separately in
    /// ValideraSpeltid.
    /// </summary>
    private void ValideraAudioVisuellFil(AudioVisuellFil avFil)
    {
        ValideraExistens(avFil.Speltid, aktuellFillogg.SpeltidExistens);
    }

    /// <summary>
    /// A blank play time passes here. The pattern is unanchored, but requiring exactly 8 characters
    /// means it covers the whole value as hh:mm:ss, with minutes and seconds up to 59. '01:30:59'
    /// passes, while '1:30:59' (7 characters) and '01:60:00' fail.
    /// </summary>
    private void ValideraSpeltid(string speltid)
    {
        if (string.IsNullOrWhiteSpace(speltid))
        {
            return;
        }

        if (!(speltid?.Length == 8 && Regex.IsMatch(speltid, @"[0-9][0-9]\:[0-5][0-9]\:[0-5][0-9]")))
        {
            aktuellFillogg.SpeltidTillatetVarde.IsFel = true;

            // For Excel, the hint is appended to the existing message rather than replacing it.
            if (paket.Metadatatyp == PaketMetadatatyp.Excel)
            {
                aktuellFillogg.SpeltidTillatetVarde.Felmeddelande += " Kontrollera dina värden och se till att formattera dina speltids-celler som 'Text' i Excel.";
            }
        }
    }

    /// <summary>
    /// Typed view of the current record-type log. It is null when that log is the new-style kind,
    /// so it should be used only for old-style record types.
    /// </summary>
    private MetadataGammalPosttypslogg AktuellGammalPosttypslogg
    {
        get
        {
            if (aktuellPosttypslogg is MetadataGammalPosttypslogg)
            {
                return aktuellPosttypslogg as MetadataGammalPosttypslogg;
            }
            return null;
        }
    }

    /// <summary>
    /// Creates the record-type log and attaches it under the current file log for AdbProjekt47,
    /// which needs aktuellFillogg set by ValideraFil, or under the package log otherwise. The
    /// running field positions are reset to 1 for each record type. Old-style record types get the
    /// PTYP check only for Excel. Their new-file-name and parent checks run only when the flat file
    /// has several record types.
    /// </summary>
    private void ValideraPosttyp(Posttyp posttyp)
    {
        ArgumentNullException.ThrowIfNull(posttyp, nameof(posttyp));

        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            aktuellPosttypslogg = new MetadataGammalPosttypslogg(posttyp as GammalPosttyp);
            aktuellFillogg.PosttypsloggLista.Add(aktuellPosttypslogg);
        }
        else
        {
            aktuellPosttypslogg = new MetadataNyPosttypslogg(posttyp as NyPosttyp);
            Paketlogg.PosttypsloggLista.Add(aktuellPosttypslogg);
        }
        foregoendeFaltStart = 1;
        foregoendeFaltSlut = 1;
        ValideraPostnamn(posttyp);
        ValideraFaltnamnUnikalitet(posttyp);

        if (posttyp is GammalPosttyp)
        {
            GammalPosttyp posttypImport = posttyp as GammalPosttyp;
            if (paket.Metadatatyp == PaketMetadatatyp.Excel)
            {
                ValideraPTYP(posttypImport);
            }

            if (posttypImport.Flatfil.HarFleraPosttyper)
            {
                ValideraNyttFilnamn(posttypImport.NyttFilnamn);
                ValideraParentPosttyp(posttypImport);
            }
            foreach (GammaltFalt falt in posttypImport.Falts)
            {
                ValideraFalt(falt);
            }
        }
        else
        {
            foreach (Falt falt in posttyp.Falts)
            {
                ValideraFalt(falt);
            }
        }
    }

    /// <summary>
    /// The group-level checks use AktuellGammalFaltlogg before any member is validated, because
    /// ValideraFalt replaces aktuellFaltlogg for each member. A group with a variable repeat count
    /// must be the record's last field, and an empty group stops here. The group length must be a
    /// whole multiple of the last member's end: length 30 with end 10 passes, while end 7 leaves 2
    /// and is flagged.
    /// </summary>
    private void ValideraRepeterandeGrupp(RepeterandeGrupp repGrp)
    {
        if (repGrp.HarVariabeltAntalRepetitioner && repGrp != repGrp.Posttyp.Falts.Last())
        {
            AktuellGammalFaltlogg.RepeterandeGruppVarSist.IsFel = true;
        }

        if (repGrp.IngaendeFalt.Count == 0)
        {
            AktuellGammalFaltlogg.RepeterandeGruppIngaendeFalt.IsFel = true;
            return;
        }

        if (repGrp.Langd % repGrp.IngaendeFalt.Last().Slut.Value != 0)
        {
            AktuellGammalFaltlogg.RepeterandeGruppRepetitioner.IsFel = true;
        }

        // Members start a fresh position sequence at 1, independent of the record's ordinary
        // fields.
        repeterandeGruppForegoendeStart = 1;
        repeterandeGruppForegoendeSlut = 1;
        foreach (GammaltFalt ingaendeFalt in repGrp.IngaendeFalt)
        {
            ValideraFalt(ingaendeFalt);
        }
    }

    /// <summary>
    /// At most one field may carry the record-type-field marker, and its value must be 'ja',
    /// ignoring case. A second marked field raises ArPosttypsfaltForekomst, and any other value
    /// raises ArPosttypsfaltVarde. When the flat file has several record types, having no marker at
    /// all raises ArPosttypsfaltExistens.
    /// </summary>
    private void ValideraPTYP(GammalPosttyp posttyp)
    {
        ArgumentNullException.ThrowIfNull(posttyp, nameof(posttyp));

        bool first = true;
        bool posttypsfaltAngivet = false;
        MetadataGammalPosttypslogg posttypslogg = aktuellPosttypslogg as MetadataGammalPosttypslogg;

        foreach (GammaltFalt falt in posttyp.GamlaFalt)
        {
            if (!string.IsNullOrWhiteSpace(falt.ArPosttypsfaltVarde))
            {
                posttypsfaltAngivet = true;

                if (!first)
                {
                    posttypslogg.ArPosttypsfaltForekomst.IsFel = true;
                }
                first = false;

                if (!falt.ArPosttypsfaltVarde.Equals("ja", StringComparison.OrdinalIgnoreCase))
                {
                    posttypslogg.ArPosttypsfaltVarde.IsFel = true;
                }
            }
        }

        if (posttyp.Flatfil.HarFleraPosttyper && posttypsfaltAngivet == false)
        {
            posttypslogg.ArPosttypsfaltExistens.IsFel = true;
        }
    }

    /// <summary>
    /// Record-type names may use only ASCII letters, digits and underscore.
    /// </summary>
    private void ValideraPostnamn(Posttyp posttyp)
    {
        ArgumentNullException.ThrowIfNull(posttyp, nameof(posttyp));

        if (string.IsNullOrWhiteSpace(posttyp.Namn))
        {
            aktuellPosttypslogg.PostnamnExistens.IsFel = true;
        }
        else
        {
            if (!KontrolleraTecken(posttyp.Namn))
            {
                aktuellPosttypslogg.PostnamnNamnkonvention.IsFel = true;
            }
        }
    }

    /// <summary>
    /// A blank value is accepted. Otherwise the file-name rule applies: no dot first or last, and
    /// only ASCII letters, digits, underscore, dot and hyphen.
    /// </summary>
    private void ValideraNyttFilnamn(string nyttFilnamn)
    {
        if (!string.IsNullOrWhiteSpace(nyttFilnamn))
        {
            int lastIndex = nyttFilnamn.Length - 1;
            // Punkt i första eller sista teckenplatsen
            if (nyttFilnamn[0] == '.' || nyttFilnamn[lastIndex] == '.')
            {
                AktuellGammalPosttypslogg.NyttFilnamnNamnKonvention.IsFel = true;
            }
            else if (!KontrolleraTecken(nyttFilnamn, '.', '-'))
            {
                AktuellGammalPosttypslogg.NyttFilnamnNamnKonvention.IsFel = true;
            }
        }
    }

    /// <summary>
    /// Field names are compared case-sensitively, and each duplicated name is logged once in
    /// Faltnamnskolumn with every field that carries it.
    /// </summary>
    private void ValideraFaltnamnUnikalitet(Posttyp posttyp)
    {
        ArgumentNullException.ThrowIfNull(posttyp, nameof(posttyp));

        foreach (Falt falt in posttyp.Falts)
        {
            List<Falt> felLista = [];
            if (!string.IsNullOrWhiteSpace(falt.Namn))
            {
                bool first = true;
                foreach (Falt annatFalt in posttyp.Falts)
                {
                    if (falt.Namn == annatFalt.Namn)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            if (aktuellPosttypslogg.Faltnamnskolumn.FelDictionary.TryAdd(falt.Namn, felLista))
                            {
                                foreach (Falt dubblett in posttyp.Falts)
                                {
                                    if (dubblett.Namn == falt.Namn)
                                    {
                                        felLista.Add(dubblett);
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A blank DelAvPosttyp means no parent and passes. A record type naming itself raises
    /// UnderpostPekare, and a named parent that did not resolve to a Parent raises
    /// UnderpostExistens.
    /// </summary>
    private void ValideraParentPosttyp(GammalPosttyp posttyp)
    {
        ArgumentNullException.ThrowIfNull(posttyp, nameof(posttyp));

        if (!string.IsNullOrWhiteSpace(posttyp.DelAvPosttyp))
        {
            if (posttyp.DelAvPosttyp == posttyp.Namn)
            {
                AktuellGammalPosttypslogg.UnderpostPekare.IsFel = true;
            }
            else if (posttyp.Parent == null)
            {
                AktuellGammalPosttypslogg.UnderpostExistens.IsFel = true;
            }
        }
    }

    /// <summary>
    /// Typed view of the current field log; it is null for new-style field logs.
    /// </summary>
    private MetadataGammaltFaltlogg AktuellGammalFaltlogg
    {
        get
        {
            if (aktuellFaltlogg is MetadataGammaltFaltlogg)
            {
                return aktuellFaltlogg as MetadataGammaltFaltlogg;
            }
            return null;
        }
    }

    /// <summary>
    /// Creates the field log by package type and appends it to the current record log, so
    /// ValideraPosttyp must have run first. Repeating-group members are checked against the group
    /// cursor, and other fields against the record cursor. A repeating group is handled last, so
    /// its own log is filled before ValideraRepeterandeGrupp recurses into its members.
    /// </summary>
    private void ValideraFalt(Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt, nameof(falt));

        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            aktuellFaltlogg = new MetadataGammaltFaltlogg(falt as GammaltFalt);
        }
        else
        {
            aktuellFaltlogg = new MetadataNyttFaltlogg(falt as NyttFalt);
        }
        aktuellPosttypslogg.FaltloggLista.Add(aktuellFaltlogg);

        ValideraFaltnamn(falt.Namn);

        if (paket.Typ == Pakettyp.AdbProjekt47 && (falt as GammaltFalt).IngarIRepeterandeGrupp)
        {
            ValideraStartSlutLangdRepeterandeGrupper(falt as GammaltFalt);
        }
        else
        {
            ValideraStartSlutLangd(falt);
        }

        ValideraDatatyp(falt);
        ValideraPrimarNyckel(falt);
        ValideraFrammandeNyckel(falt);
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            ValideraNiva(falt as GammaltFalt);
        }
        ValideraExistens(falt.Beskrivning, aktuellFaltlogg.FaltbeskrivningExistens);
        if (falt is RepeterandeGrupp)
        {
            ValideraRepeterandeGrupp(falt as RepeterandeGrupp);
        }
    }

    private void ValideraFaltnamn(string faltnamn)
    {
        if (string.IsNullOrWhiteSpace(faltnamn))
        {
            aktuellFaltlogg.FaltnamnExistens.IsFel = true;
            aktuellFaltlogg.FaltnamnNamnKonvention.IsTested = false;
        }
        else if (!KontrolleraTecken(faltnamn))
        {
            aktuellFaltlogg.FaltnamnNamnKonvention.IsFel = true;
        }
    }

    /// <summary>
    /// Checks stop at the first failure. A missing level raises existence, and a badly formatted
    /// level or one outside 1–2 raises the allowed-value flag. Level 2 is then reserved for
    /// repeating-group members, and members must be level 2: an ordinary field at level 2 is
    /// flagged, and so is a member at level 1.
    /// </summary>
    private void ValideraNiva(GammaltFalt falt)
    {
        ArgumentNullException.ThrowIfNull(falt, nameof(falt));

        if (falt.FaltNivaSaknas || falt.Niva == null)
        {
            AktuellGammalFaltlogg.FaltnivaExistens.IsFel = true;
            return;
        }
        if (falt.FaltNivaHarFelFormat || falt.Niva < 1 || falt.Niva > 2)
        {
            AktuellGammalFaltlogg.FaltnivaTillatetVarde.IsFel = true;
            return;
        }
        if (falt.Niva == 2 && !falt.IngarIRepeterandeGrupp)
        {
            AktuellGammalFaltlogg.FaltnivaVanligtFalt.IsFel = true;
        }
        else if (falt.Niva != 2 && falt.IngarIRepeterandeGrupp)
        {
            AktuellGammalFaltlogg.FaltnivaRepeterandeGrupp.IsFel = true;
        }
    }

    /// <summary>
    /// The first matching case wins: missing, then bad format, then a null value (treated as
    /// missing), then a negative value. For example, (false, false, -5) raises the allowed-value
    /// flag, (false, false, null) raises existence, and 0 passes. Whenever existence ends up
    /// flagged, including from before the call, the allowed-value test is marked untested.
    /// </summary>
    private static void ValideraInteger(bool saknas, bool felFormat, long? varde, MetadataEnkeltFel existensFel, MetadataEnkeltFel tillatetFel)
    {
        ArgumentNullException.ThrowIfNull(existensFel, nameof(existensFel));
        ArgumentNullException.ThrowIfNull(tillatetFel, nameof(tillatetFel));

        if (saknas)
        {
            existensFel.IsFel = true;
        }
        else if (felFormat)
        {
            tillatetFel.IsFel = true;
        }
        else if (!varde.HasValue)
        {
            existensFel.IsFel = true;
        }
        else if (varde < 0)
        {
            tillatetFel.IsFel = true;
        }

        if (existensFel.IsFel == true)
        {
            tillatetFel.IsTested = false;
        }
    }

    private void ValideraStartSlutLangd(Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt, nameof(falt));

        // Records with no flat file get no position or length checks at all.
        if (falt.Posttyp.FirstFlatfil == null)
        {
            return;
        }

        // Fixed-width fields need a start and an end. Delimited fields skip both, leave the
        // running positions unchanged, and only warn when their length is missing.
        if (!falt.IsDelimited)
        {
            ValideraInteger(falt.FaltStartSaknas, falt.FaltStartHarFelFormat, falt.Start, aktuellFaltlogg.FaltstartExistens, aktuellFaltlogg.FaltstartTillatetVarde);
            ValideraInteger(falt.FaltSlutSaknas, falt.FaltSlutHarFelFormat, falt.Slut, aktuellFaltlogg.FaltslutExistens, aktuellFaltlogg.FaltslutTillatetVarde);

            // Runs only when start, end and length are all present. Start must equal end minus
            // length plus one: end 20 and length 10 give 20 - 10 + 1 = 11. A field not at position
            // 1 must begin right after the previous end, so a previous end of 10 requires start
            // 11. String fields may be at most 4000 long.
            if (falt.Start != null && falt.Slut != null && falt.Langd != null && foregoendeFaltStart != null && foregoendeFaltSlut != null)
            {
                if (falt.Start != (falt.Slut - falt.Langd + 1))
                {
                    aktuellFaltlogg.StartSlutLangd.IsFel = true;
                }
                if (falt.Start != 1 && (falt.Start - 1) != foregoendeFaltSlut)
                {
                    aktuellFaltlogg.StartJamforelseMedForegoendeSlut.IsFel = true;
                }
                if ("string".Equals(falt.Datatyp, StringComparison.OrdinalIgnoreCase) && falt.Langd > 4000)
                {
                    aktuellFaltlogg.StrangLangd.IsFel = true;
                }
            }

            // The cursor moves even when the checks above were skipped. A missing start or end is
            // stored as 0 by Convert.ToInt32, so the next field is compared against 0.
            foregoendeFaltStart = Convert.ToInt32(falt.Start);
            foregoendeFaltSlut = Convert.ToInt32(falt.Slut);
        }
        else
        {
            aktuellFaltlogg.FaltlangdExistens.Feltyp = MetadataFeltyp.Varning;
        }
        // Length is checked for fixed and delimited fields alike; for delimited fields its missing
        // flag was downgraded to a warning above.
        ValideraInteger(falt.FaltLangdSaknas, falt.FaltLangdHarFelFormat, falt.Langd, aktuellFaltlogg.FaltlangdExistens, aktuellFaltlogg.FaltlangdTilltatetVarde);
    }

    /// <summary>
    /// Same consistency rules as ValideraStartSlutLangd, but compared against the group cursor, and
    /// without existence or format checks on start, end and length.
    /// </summary>
    private void ValideraStartSlutLangdRepeterandeGrupper(GammaltFalt falt)
    {
        ArgumentNullException.ThrowIfNull(falt, nameof(falt));

        if (falt.Start != null && falt.Slut != null && falt.Langd != null)
        {
            if (falt.Start != (falt.Slut - falt.Langd + 1))
            {
                aktuellFaltlogg.StartSlutLangd.IsFel = true;
            }
            if (falt.Start != 1 && (falt.Start - 1) != repeterandeGruppForegoendeSlut)
            {
                aktuellFaltlogg.StartJamforelseMedForegoendeSlut.IsFel = true;
            }
            if ("string".Equals(falt.Datatyp, StringComparison.OrdinalIgnoreCase) && falt.Langd > 4000)
            {
                aktuellFaltlogg.StrangLangd.IsFel = true;
            }
        }

        repeterandeGruppForegoendeStart = Convert.ToInt32(falt.Start);
        repeterandeGruppForegoendeSlut = Convert.ToInt32(falt.Slut);
    }

    /// <summary>
    /// The type is lower-cased before the lookup in the package's allowed data types, so 'STRING'
    /// and 'string' are treated alike.
    /// </summary>
    private void ValideraDatatyp(Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt, nameof(falt));

        if (String.IsNullOrWhiteSpace(falt.Datatyp))
        {
            aktuellFaltlogg.DatatypExistens.IsFel = true;
        }
        else
        {
            if (!paket.Formats.Datatyper.Contains(falt.Datatyp.ToLower()))
            {
                aktuellFaltlogg.DatatypTillatetVarde.IsFel = true;
            }
        }
    }

    /// <summary>
    /// A non-key field with a valid key column is marked untested, and a key column with a bad
    /// value is flagged. A field marked as a key with no bad value passes.
    /// </summary>
    private void ValideraPrimarNyckel(Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt, nameof(falt));

        if (!falt.Primarnyckel && !falt.PrimarNyckelKolumnHarFelVarde)
        {
            aktuellFaltlogg.PrimarnyckelTillatetVarde.IsTested = false;
        }
        else if (falt.PrimarNyckelKolumnHarFelVarde)
        {
            aktuellFaltlogg.PrimarnyckelTillatetVarde.IsFel = true;
        }
    }

    private void ValideraFrammandeNyckel(Falt falt)
    {
        ArgumentNullException.ThrowIfNull(falt, nameof(falt));

        string filnamn = "";
        string postnamn = "";
        string faltnamn = "";

        // Each foreign key must parse into parts: file, record and field for old-style fields, and
        // record and field otherwise. It must also resolve to a target among the field's
        // candidates. Column-format packages only need the field name to match.
        foreach (string nyckel in falt.FrammandeNycklar)
        {
            // A key that fails to parse is flagged and is not resolved against the candidates.
            bool harGiltigForm = false;

            if (falt is GammaltFalt)
            {
                harGiltigForm = GammaltFalt.GetFrammandeNyckeldelar(nyckel, out filnamn, out postnamn, out faltnamn);
            }
            else
            {
                harGiltigForm = NyttFalt.GetFrammandeNyckeldelar(nyckel, out postnamn, out faltnamn);
            }

            if (!harGiltigForm)
            {
                aktuellFaltlogg.FrammandeNyckelTillatetVarde.IsFel = true;
            }
            else if (paket.Metadatatyp != PaketMetadatatyp.MetsEardUtanAddml)
            {
                Falt? target = null;

                if (falt is GammaltFalt)
                {
                    // A key given twice resolves to the same field twice, so the first match is
                    // taken.
                    target = falt.FrammandeNyckelTill.FirstOrDefault(f =>
                        f.Namn == faltnamn
                        && f.Posttyp.Namn == postnamn
                        && (f as GammaltFalt).GammalPosttyp.Flatfil.Filnamn == filnamn);
                }
                else
                {
                    target = falt.FrammandeNyckelTill.FirstOrDefault(f => f.Namn == faltnamn && f.Posttyp.Namn == postnamn);
                }

                // A key whose parts match no candidate is flagged, for example a correct field
                // name under the wrong record type.
                if (target == null)
                {
                    aktuellFaltlogg.FrammandeNyckelTillatetVarde.IsFel = true;
                }
                else if (target.Posttyp == falt.Posttyp)
                {
                    // Only set, never cleared, so any key pointing at its own record type is flagged.
                    aktuellFaltlogg.FrammandeNyckelPekarPaAnnanPost.IsFel = true;
                }
            }
            else if (!falt.FrammandeNyckelTill.Any(f => f.Namn == faltnamn))
            {
                aktuellFaltlogg.FrammandeNyckelTillatetVarde.IsFel = true;
            }
        }
    }

    /// <summary>
    /// Controls that each character of the string is an allowed character in Arkivalieprojektet logic and a
    /// number, (a..z), (A..Z) or an underscore.
    /// Two variants:
    /// - The simplest variant just controls characters in the acceptable intervals.
    /// - The other variant controls characters in the acceptable intervals and in the extraAllowedChars array.
    /// </summary>
    /// <param name="str">The string to be controlled</param>
    /// <returns>
    /// <c>true</c> if all characters in the string is acceptable; otherwise <c>false</c>.
    /// </returns>
    private static bool KontrolleraTecken(string str, params char[]? extraAllowedChars)
    {
        // With no extra characters, params passes an empty array rather than null, so the second
        // branch runs and gives the same result. Codes 48–57, 65–90, 95 and 97–122 are the ASCII
        // digits, upper-case letters, underscore and lower-case letters, so 'Å' or a space fails.
        if (extraAllowedChars == null)
        {
            return str.All(tecken => (tecken >= 48 && tecken <= 57) || (tecken >= 65 && tecken <= 90) || (tecken == 95) || (tecken >= 97 && tecken <= 122));
        }
        else
        {
            return str.All(tecken => (tecken >= 48 && tecken <= 57) || (tecken >= 65 && tecken <= 90) || (tecken == 95) || (tecken >= 97 && tecken <= 122) || extraAllowedChars.Contains(tecken));
        }
    }

    private static bool ValideraExistens(string str, MetadataEnkeltFel fel)
    {
        // Sets or clears the flag from the value, overwriting any earlier state, and returns it: '
        // ' sets it to true, and 'x' sets it to false.
        return fel.IsFel = string.IsNullOrWhiteSpace(str);
    }
}
