
/*
 * Holds everything known about one delivery package: manually entered delivery data, the files and
 * record types it contains, the generated ADDML and PREMIS texts, and owner metadata. Files enter
 * through AddFil, which puts each one into AllaFiler and, by its runtime type, into at most one of
 * the XML, new flat file or old flat file lists. The computed views, such as AllaFlatfiler,
 * AllaFilerUtomMetadatafiler, FilerPaRotniva and the size sums, are rebuilt from those lists on
 * every read. DeriveMembers must run after the files and record types are loaded, because it is
 * the only place the conversion flags are set. Typ drives Leveranstyp, PakettypBeskrivning and
 * Formats, and the last two throw while Typ is Unknown.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class Paket
{
    /// <summary>
    /// Backing fields for AddmlFil and PremisFil. Within this class only the property setters write
    /// them, so any file stored here has been flagged as a metadata file.
    /// </summary>
    private Fil addmlFil;
    private Fil premisFil;

    #region Konfigureras manuellt

    public string BatchIDAktuell { get; set; }

    public string BatchIDOriginal { get; set; }

    public string BatchIDNy { get; set; }

    public string Beskrivning { get; set; }

    public string Kommentar { get; set; }

    // Ingen validering mot XSD:n att datum appears on correct format.
    public string Startdatum { get; set; }

    // Ingen validering mot XSD:n att datum appears on correct format.
    public string Slutdatum { get; set; }

    public string Projektkod { get; set; }

    public int? ProjektkodID { get; set; }

    public int? Projektgruppskod { get; set; }

    public string AngivenLeveranstyp { get; set; }

    public Pakettyp Typ { get; set; }

    /// <summary>
    /// Maps Typ to its Leveranstyper constant. For Unknown, or any value not listed, it falls back
    /// to the free-text AngivenLeveranstyp. GetPakettypFromLeveranstyp maps these constants back:
    /// Typ Scb gives "RA SCB", which maps back to Scb.
    /// </summary>
    public string Leveranstyp
    {
        get
        {
            switch (Typ)
            {
                case Pakettyp.Adb2012:
                    return Leveranstyper.RaDb;
                case Pakettyp.AdbProjekt47:
                    return Leveranstyper.RaProjekt47;
                case Pakettyp.Webb2012:
                    return Leveranstyper.RaWebb;
                case Pakettyp.Xml2012:
                    return Leveranstyper.RaXml;
                case Pakettyp.Scb:
                    return Leveranstyper.RaScb;
                case Pakettyp.Erms:
                    return Leveranstyper.Erms;
                case Pakettyp.Personnel:
                    return Leveranstyper.Personnel;
                case Pakettyp.Database:
                    return Leveranstyper.Database;
                case Pakettyp.Warc:
                    return Leveranstyper.Warc;
                default:
                    return AngivenLeveranstyp;
            }
        }
    }

    public PaketMetadatatyp Metadatatyp { get; set; }

    public bool IsEndastArkivering { get; set; }

    /// <summary>
    /// True for both METS-EARD variants, with or without ADDML.
    /// </summary>
    public bool IsEard
    {
        get { return Metadatatyp == PaketMetadatatyp.MetsEardMedAddml || Metadatatyp == PaketMetadatatyp.MetsEardUtanAddml; }
    }

    /// <summary>
    /// Also covers the older METS form, so it is true for GammelMets, MetsEardUtanAddml and
    /// MetsEardMedAddml, and false for Unknown, Excel and Konverterat.
    /// </summary>
    public bool IsMets
    {
        get { return Metadatatyp == PaketMetadatatyp.GammelMets || IsEard; }
    }

    /// <summary>
    /// Joins name and version with one space; a name "A" with version "2.1" gives "A 2.1". Both
    /// parts default to the application name and the assembly version unless they are set.
    /// </summary>
    public string AddmlGenerator => AddmlGeneratorNamn + " " + AddmlGeneratorVersion;

    public string AddmlGeneratorNamn { get; set; } = Globals.Applikationsnamn;

    public string AddmlGeneratorVersion { get; set; } = AssemblyVersion.AppVersion;

    #endregion
    #region Listor, properties från Excelformulär

    #region Filstruktur

    public List<string> Mappar { get; private set; } = new();

    #endregion
    #region Flatfiler och andra filer

    /// <summary>
    /// GamlaFlatfiler and AllaFiler have internal setters, so code in the same assembly can replace
    /// the whole list. The other lists can only be changed in place.
    /// </summary>
    public List<GammalFlatfil> GamlaFlatfiler { get; internal set; } = new();

    public List<NyFlatfil> NyaFlatfiler { get; private set; } = new();

    public List<XmlFil> XmlFiler { get; private set; } = new();

    public List<Fil> FilerIRotmappen { get; private set; } = new();

    public List<Fil> AllaFiler { get; internal set; } = new();

    /// <summary>
    /// Yields old files first, then new ones, and Union drops any entry equal to one already
    /// yielded. Because it is lazy, it reflects the lists as they are when enumerated.
    /// </summary>
    public IEnumerable<Flatfil> AllaFlatfiler => GamlaFlatfiler.Cast<Flatfil>().Union(NyaFlatfiler.Cast<Flatfil>());

    /// <summary>
    /// Returns each file in AllaFiler that FilerIRotmappen does not contain. The check uses
    /// List.Contains and so the files' own equality.
    /// </summary>
    public IEnumerable<Fil> FilerIOriginalmappen => AllaFiler.Where(f => !FilerIRotmappen.Contains(f));

    public IEnumerable<Fil> XsdOchXsltFiler => AllaFilerUtomMetadatafiler.Where(f => f.IsXsdXsltFil);

    /// <summary>
    /// Compares the full path-and-name strings ordinally and case-sensitively, so a file counts as
    /// the ADDML or PREMIS file only on an exact match. A null metadata file removes nothing. A
    /// fresh list is returned on each read, so changes to it do not reach AllaFiler.
    /// </summary>
    public List<Fil> AllaFilerUtomMetadatafiler =>
        AllaFiler.Where(f => AddmlFil == null || !f.FilnamnMedSokvag.Equals(AddmlFil.FilnamnMedSokvag))
            .Where(f => PremisFil == null || !f.FilnamnMedSokvag.Equals(PremisFil.FilnamnMedSokvag)).ToList();

    /// <summary>
    /// Every file goes into AllaFiler. The type checks then run in the order XmlFil, NyFlatfil,
    /// GammalFlatfil, so a file lands in at most one typed list, and a plain Fil or any other
    /// subtype stays only in AllaFiler. Duplicates are not checked: adding the same file twice
    /// lists it twice.
    /// </summary>
    public void AddFil(Fil fil)
    {
        AllaFiler.Add(fil);
        if (fil is XmlFil file)
        {
            XmlFiler.Add(file);
        }
        else if (fil is NyFlatfil newFlatFile)
        {
            NyaFlatfiler.Add(newFlatFile);
        }
        else if (fil is GammalFlatfil oldFlatFile)
        {
            GamlaFlatfiler.Add(oldFlatFile);
        }
    }

    public Fil AddmlFil
    {
        get { return addmlFil; }
        // The setter marks the assigned file as a metadata file. Assigning another file later does
        // not unmark the previous one.
        set
        {
            addmlFil = value;
            addmlFil.IsMetadatafil = true;
        }
    }

    public Fil PremisFil
    {
        get { return premisFil; }
        set
        {
            premisFil = value;
            premisFil.IsMetadatafil = true;
        }
    }

    /// <summary>
    /// Returns the files whose Sokvag is null or empty, in AllaFiler order. The list is built anew
    /// on each read.
    /// </summary>
    public List<Fil> FilerPaRotniva
    {
        get
        {
            var filerPaRotniva = new List<Fil>();

            foreach (var fil in AllaFiler)
            {
                if (string.IsNullOrEmpty(fil.Sokvag))
                {
                    filerPaRotniva.Add(fil);
                }
            }

            return filerPaRotniva;
        }
    }

    #endregion
    #region Posttyper och Flatfiler

    public List<Posttyp> Posttyps { get; private set; } = new();

    #endregion
    #region Premis

    /// <summary>
    /// The service-note event is created empty together with the package. It stays non-null unless
    /// it is replaced through the public setter.
    /// </summary>
    public PremisEvent PremisTjansteanteckningEvent { get; set; } = new();

    #endregion
    #region Tillfälliga Properties

    public List<string> FilerIFlik3 { get; private set; } = new();

    public Dictionary<string, bool> FildubbletterFlik3Dictionary { get; private set; } = new();

    public List<string> FilerIFlik3MenInteIFlik2List { get; private set; } = new();

    public List<string> PosttyperIFlik2 { get; private set; } = new();

    #endregion

    #endregion
    #region Methods

    /// <summary>
    /// Only the metadata type is set. Typ keeps its default, Unknown, the enum's first member.
    /// Until Typ is assigned, Leveranstyp returns AngivenLeveranstyp, and PakettypBeskrivning and
    /// Formats throw.
    /// </summary>
    public Paket(PaketMetadatatyp metadatatyp)
    {
        Metadatatyp = metadatatyp;
    }

    public bool IsFlatfilsleverans => GamlaFlatfiler.Count > 0 || NyaFlatfiler.Count > 0;

    public bool IsXmlLeverans => XmlFiler.Count > 0;

    /// <summary>
    /// A file with no format info is not counted, because the null-conditional makes its type null
    /// rather than Pdf.
    /// </summary>
    public bool FinnsPdfFiler => AllaFiler.Any(f => f.FilFormatInfo?.Type == FileFormatType.Pdf);

    /// <summary>
    /// PDF files alone trigger delivery checking only when Globals.UseVeraPdf is on. Flat files or
    /// XML files trigger it regardless of that setting.
    /// </summary>
    public bool SkaLeveranskontrolleras => IsFlatfilsleverans || IsXmlLeverans || (FinnsPdfFiler && Globals.UseVeraPdf);

    /// <summary>
    /// A package without Projektkod is not an ra_systems one. The comparison is culture-sensitive,
    /// unlike the other lookups here.
    /// </summary>
    public bool IsSystemS => Projektkod != null && Projektkod.Contains(@"ra_systems", StringComparison.CurrentCultureIgnoreCase);

    #endregion
    #region Generated XML documents

    public string Addml { get; set; }

    public string Premis { get; set; }

    #endregion
    #region Get members

    /// <summary>
    /// Files with no Storlek value are skipped, and the sum is a long. For example, sizes 100, none
    /// and 50 give 150; an empty list gives 0.
    /// </summary>
    public long SammanlagdFlatfilsstorlek => AllaFlatfiler.Where(f => f.Storlek.HasValue).Sum(f => f.Storlek.Value);

    public long SammanlagdXmlfilsstorlek => XmlFiler.Where(f => f.Storlek.HasValue).Sum(f => f.Storlek.Value);

    /// <summary>
    /// Becomes true as soon as one old flat file reports a conversion need. New flat files are not
    /// consulted, and an empty list gives false.
    /// </summary>
    public bool HarKonverteringsbehov
    {
        get
        {
            foreach (var gammalFlatfil in GamlaFlatfiler)
            {
                if (gammalFlatfil.HarKonverteringsbehov) return true;
            }

            return false;
        }
    }

    /// <summary>
    /// These five flags have private setters and are assigned only in DeriveMembers, so they read
    /// false until it has run.
    /// </summary>
    public bool SkaEbcdicKonverteras { get; private set; }

    public bool SkaPosttypKonverteras { get; private set; }

    public bool SkaRepeterandeGrupperKonverteras { get; private set; }

    public bool SkaPackadeFaltKonverteras { get; private set; }

    public bool SkaFillerFaltBlankas { get; private set; }

    #endregion
    #region Find members

    /// <summary>
    /// Matches names case-insensitively over both old and new flat files. Single throws when no
    /// file has the name, or when more than one does, so the name must exist exactly once.
    /// </summary>
    public Flatfil FindFlatfilByFilnamn(string filnamn)
    {
        return AllaFlatfiler.Single(f => f.Filnamn.Equals(filnamn, StringComparison.OrdinalIgnoreCase));
    }

    // Returnerar null om filen inte finns.
    public Fil FindFilByFilnamnAndSokvag(string sokvag, string filnamn, bool inklAddmlAndPremis = false)
    {
        // With the flag set, whichever of the ADDML and PREMIS files are not null join the search
        // through Union, so a metadata file that is also in AllaFiler is checked once. Path and
        // name both compare case-insensitively, and the first match in list order wins.
        if (inklAddmlAndPremis)
        {
            var metadataFiles = new List<Fil>();
            if (AddmlFil != null)
            {
                metadataFiles.Add(AddmlFil);
            }
            if (PremisFil != null)
            {
                metadataFiles.Add(PremisFil);
            }
            return AllaFiler.Union(metadataFiles).ToList().Find(f =>
                f.Sokvag.Equals(sokvag, StringComparison.OrdinalIgnoreCase) &&
                f.Filnamn.Equals(filnamn, StringComparison.OrdinalIgnoreCase));
        }
        else
        {
            return AllaFiler.Find(f =>
                f.Sokvag.Equals(sokvag, StringComparison.OrdinalIgnoreCase) &&
                f.Filnamn.Equals(filnamn, StringComparison.OrdinalIgnoreCase));
        }
    }

    #endregion

    /// <summary>
    /// First derives every flat file, then every record type, and only then computes the package
    /// flags from the old flat files, so the flags read the state that derivation left. Call it
    /// after all files and record types are added; later additions are not reflected until it runs
    /// again.
    /// </summary>
    public void DeriveMembers()
    {
        foreach (var flatfil in AllaFlatfiler)
        {
            flatfil.DeriveMembers();
        }

        foreach (var posttyp in Posttyps)
        {
            posttyp.DeriveMembers();
        }

        // Each flag is true if any old flat file, or any of its old record types, has that trait.
        // For example, one EBCDIC file among ten ISO-8859-1 files makes SkaEbcdicKonverteras true.
        // The character set match ignores case.
        SkaEbcdicKonverteras = GamlaFlatfiler.Any(f => f.Teckenuppsattning.Equals(Teckenuppsattningar.EBCDIC, StringComparison.OrdinalIgnoreCase));
        SkaPosttypKonverteras = GamlaFlatfiler.Any(f => f.HarFleraPosttyper);
        SkaPackadeFaltKonverteras = GamlaFlatfiler.Any(f => f.GamlaPosttyper.Any(p => p.HarPackadeFalt));
        SkaRepeterandeGrupperKonverteras = GamlaFlatfiler.Any(f => f.GamlaPosttyper.Any(p => p.HarRepeterandeGrupp));
        SkaFillerFaltBlankas = GamlaFlatfiler.Any(f => f.GamlaPosttyper.Any(p => p.HarFillerFalt));
    }

    /// <summary>
    /// Inverse of Leveranstyp, and null gives Unknown. ERMS, Personnel, Database and WARC are
    /// matched ignoring case. The RA types go through a switch, which compares exactly: "erms"
    /// gives Erms, while "ra db" gives Unknown. Any other text also gives Unknown.
    /// </summary>
    public static Pakettyp GetPakettypFromLeveranstyp(string leveranstypen)
    {
        if (leveranstypen == null)
        {
            return Pakettyp.Unknown;
        }

        if (leveranstypen.Equals(Leveranstyper.Erms, StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.Erms;
        }

        if (leveranstypen.Equals(Leveranstyper.Personnel, StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.Personnel;
        }

        if (leveranstypen.Equals(Leveranstyper.Database, StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.Database;
        }

        if (leveranstypen.Equals(Leveranstyper.Warc, StringComparison.OrdinalIgnoreCase))
        {
            return Pakettyp.Warc;
        }

        switch (leveranstypen)
        {
            case Leveranstyper.RaDb:
                return Pakettyp.Adb2012;

            case Leveranstyper.RaProjekt47:
                return Pakettyp.AdbProjekt47;

            case Leveranstyper.RaXml:
                return Pakettyp.Xml2012;

            case Leveranstyper.RaWebb:
                return Pakettyp.Webb2012;

            case Leveranstyper.RaScb:
                return Pakettyp.Scb;

            default:
                return Pakettyp.Unknown;
        }
    }

    /// <summary>
    /// Gives a display name for each type. Unknown reaches the default and throws
    /// ArgumentException, so Typ must be set before this is read.
    /// </summary>
    public string PakettypBeskrivning
    {
        get
        {
            string pakettyp;
            switch (Typ)
            {
                case Pakettyp.AdbProjekt47:
                    pakettyp = "P47-variant";
                    break;
                case Pakettyp.Adb2012:
                    pakettyp = "Adb-2012";
                    break;
                case Pakettyp.Xml2012:
                    pakettyp = "Xml-2012";
                    break;
                case Pakettyp.Webb2012:
                    pakettyp = "Webb-2012";
                    break;
                case Pakettyp.Scb:
                    pakettyp = "Scb";
                    break;
                case Pakettyp.Erms:
                    pakettyp = "ERMS";
                    break;
                case Pakettyp.Personnel:
                    pakettyp = "Personnel";
                    break;
                case Pakettyp.Database:
                    pakettyp = "Database";
                    break;
                case Pakettyp.Warc:
                    pakettyp = "Warc";
                    break;
                default:
                    throw new ArgumentException("Pakettyp is Unknown.");
            }

            return pakettyp;
        }
    }

    /// <summary>
    /// Scb, Erms, Personnel and Warc share AdbXmlWarc2010, and each 2012 type maps to the 2010 set
    /// of the same kind. Unknown throws ArgumentException, as in PakettypBeskrivning.
    /// </summary>
    public FormatSet Formats
    {
        get
        {
            switch (Typ)
            {
                case Pakettyp.AdbProjekt47:
                    return FormatSet.AdbProjekt47;
                case Pakettyp.Adb2012:
                    return FormatSet.Adb2010;
                case Pakettyp.Xml2012:
                    return FormatSet.Xml2010;
                case Pakettyp.Webb2012:
                    return FormatSet.Webb2010;
                case Pakettyp.Scb:
                    return FormatSet.AdbXmlWarc2010;
                case Pakettyp.Erms:
                    return FormatSet.AdbXmlWarc2010;
                case Pakettyp.Personnel:
                    return FormatSet.AdbXmlWarc2010;
                case Pakettyp.Database:
                    return FormatSet.Database;
                case Pakettyp.Warc:
                    return FormatSet.AdbXmlWarc2010;
                default:
                    throw new ArgumentException("Pakettyp is Unknown.");
            }
        }
    }

    #region Owner-specific Metadata

    /// <summary>Diarienummer för leveransöverenskommelsen</summary>
    public string DiarienummerLeveransöverenskommelse { get; set; }

    /// <summary>Diarienummer för leveransen</summary>
    public string DiarienummerLeverans { get; set; }

    /// <summary>Leveransspecifikation</summary>
    public string Leveransspecifikation { get; set; }

    /// <summary>Arkivbildarens ID-nummer</summary>
    public string ArkivbildareID { get; set; }

    /// <summary>Leveransmottagare</summary>
    public string Leveransmottagare { get; set; }

    /// <summary>Leveransmottagarens ID-nummer</summary>
    public string LeveransmottagareID { get; set; }

    /// <summary>Arkivkod</summary>
    public string Arkivkod { get; set; }

    /// <summary>Arkivets namn</summary>
    public string Arkivnamn { get; set; }

    /// <summary>Arkivbildarens namn</summary>
    public string Arkivbildare { get; set; }

    /// <summary>Servicebyrå</summary>
    public string Servicebyra { get; set; }

    /// <summary>Namn till kontaktpersonen för leveransen</summary>
    public string Kontaktperson { get; set; }

    /// <summary>Telefonnummer till kontaktpersonen för leveransen</summary>
    public string TelefonnummerKontaktperson { get; set; }

    /// <summary>E-postadress till kontaktpersonen för leveransen</summary>
    public string EpostKontaktperson { get; set; }

    /// <summary>Kontaktuppgifter till kontaktpersonen</summary>
    public string KontaktuppgifterKontaktperson { get; set; }

    /// <summary>Kostnadsställe</summary>
    public string Kostnadsstalle { get; set; }

    /// <summary>Namn på person som ska kontaktas för e-fakturering</summary>
    public string KontaktpersonForEfakturering { get; set; }

    /// <summary>Levererande myndighet</summary>
    public string LevererandeMyndighet { get; set; }

    public string LevererandeMyndighetID { get; set; }

    /// <summary>Systemets kod</summary>
    public string Systemkod { get; set; }

    /// <summary>Systemets namn</summary>
    public string Systemnamn { get; set; }

    /// <summary>Accessionsreferenskod</summary>
    public string AccessionsReferenskod { get; set; }

    /// <summary>Referenskod för analog förlaga</summary>
    public string ReferenskodForAnalogForlaga { get; set; }

    /// <summary>Typ av audiovisuellt medium</summary>
    public string RATypAvAudiovisuelltMedium { get; set; }

    /// <summary>Arbetslogg</summary>
    public Fil Arbetslogg { get; set; }

    /// <summary>Originalpaket</summary>
    public Paket Originalpaket { get; set; }

    #endregion
}
