/*
 * Builds the file-level validation log for one delivered file. The constructor chooses which rules
 * apply from the file's subtype, its package type, its metadata type and its format info, and
 * registers them in a ValidationList in reporting order. Rules that do not apply stay null, so
 * code that sets or reads a rule property must check for null. Checks elsewhere set the rules'
 * flags, and the read properties turn the list into error, warning and correct messages. The
 * counts combine these file-level results with the per-post-type logs held in PosttypsloggLista.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soldatec.Configuration;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;




public class MetadataFillogg
{
    public Fil Fil { get; set; }

    public override string ToString()
    {
        // Shows only the count of single-value file errors and the file name, for example "2 fel -
        // data.txt". An unset Fil leaves the name empty.
        return this.EnklaFel.Count + " fel - " + Fil?.Filnamn;
    }

    /// <summary>
    /// Read from the appSettings section on every access, with false passed as the default. When it
    /// is true, every package type gets the warning-level file type rule below.
    /// </summary>
    public static bool DP7TillåtAllaFiltyper => Reader.SafeConfigBoolean("appSettings", "DP7TillåtAllaFiltyper", false);


    #region MetadataEnkeltFel
    public MetadataEnkeltFel FilnamnExistens { get; set; }
    public MetadataEnkeltFel FilnamnLangd { get; set; }
    public MetadataEnkeltFel FilnamnNamnKonvention { get; set; }
    public MetadataEnkeltFel PostnamnExistens { get; set; }
    public MetadataEnkeltFel FilformatExistens { get; set; }
    public MetadataEnkeltFel FilTypsVersionTillatetVarde { get; set; }
    public MetadataEnkeltFel ChecksummaExistens { get; set; }
    public MetadataEnkeltFel FilformatTillatetVarde { get; set; }
    public MetadataEnkeltFel FilformatFixed { get; set; }
    public MetadataEnkeltFel TeckenUppsattningExistens { get; set; }
    public MetadataEnkeltFel TeckenUppsattningTillatetVarde { get; set; }
    public MetadataEnkeltFel FilStorlekExistens { get; set; }
    public MetadataEnkeltFel FilStorlekTillatetVarde { get; set; }
    public MetadataEnkeltFel AntalPosterExistens { get; set; }
    public MetadataEnkeltFel AntalPosterTillatetVarde { get; set; }
    public MetadataEnkeltFel InnehallOchTidpunktExistens { get; set; }
    public MetadataEnkeltFel SekretessgradExistens { get; set; }
    public MetadataEnkeltFel PersonregisterExistens { get; set; }
    public MetadataEnkeltFel PersonregisterTillatetVarde { get; set; }
    public MetadataEnkeltFel UppgifternasUrsprungExistens { get; set; }
    public MetadataEnkeltFel SokvagExistens { get; set; }
    public MetadataEnkeltFel SpeltidExistens { get; set; }
    public MetadataEnkeltFel SpeltidTillatetVarde { get; set; }
    public MetadataEnkeltFel XmlSchemaExistens { get; set; }
    public MetadataEnkeltFel XmlSchemaFilFinns { get; set; }
    public MetadataEnkeltFel XsltFilFinns { get; set; }
    public MetadataEnkeltFel CssFilFinns { get; set; }
    public MetadataEnkeltFel UpphovsmanExistens { get; set; }
    public MetadataEnkeltFel RättigheterExistens { get; set; }
    public MetadataEnkeltFel TillhörandeRegisterExistens { get; set; }
    public MetadataEnkeltFel PosttyperExistens { get; set; }
    public MetadataEnkeltFel PostslutsmarkorExistens { get; set; }
    public MetadataEnkeltFel PostslutsmarkorTillatetVarde { get; set; }
    #endregion

    #region MetadataFelIndexerade
    public MetadataFelIndexerade<string, Posttyp> NyaFilnamnsDubbletter { get; set; }
    public MetadataFelIndexerade<string, Posttyp> PosttypsDubbletter { get; set; }
    #endregion

    #region MetadataFelLista
    public MetadataFelLista<Posttyp> PosttyperIFelPosition { get; set; }
    #endregion


    public MetadataEnkeltFel FelSeparationstecken { get; set; }

    /// <summary>
    /// Filled by other code with one log per post type, and AntalFel and AntalVarningar add up its
    /// entries.
    /// </summary>
    public List<MetadataPosttypslogg> PosttypsloggLista { get; private set; } = new List<MetadataPosttypslogg>();

    protected ValidationList Validations { get; private set; } = new ValidationList();

    /// <summary>
    /// A null file throws ArgumentNullException. fil.Paket is then read without a check, so the
    /// file must have a package.
    /// </summary>
    public MetadataFillogg(Fil fil)
    {
        if (fil == null)
            throw new ArgumentNullException(nameof(fil));

        Fil = fil;

        // Generella regler för alla leveranstyper, OBS ordningen i koden styr ordningen i felloggen
        FilnamnExistens = Validations.New("Filnamn saknas i flik 2.");
        FilnamnNamnKonvention = Validations.New("Filnamnet följer inte namnkonventionen.", "Filnamnet följer namnkonventionen.");
        // The file name length warning exists only for Excel metadata on flat-file deliveries, and
        // elsewhere FilnamnLangd stays null.
        if (fil.Paket.Metadatatyp == PaketMetadatatyp.Excel
            && fil.Paket.IsFlatfilsleverans)
            FilnamnLangd = Validations.New("Filnamnet är längre än 50 tecken.", "Filnamnet är kortare eller lika med 50 tecken långt.", MetadataFeltyp.Varning);

        // For Xml2012 and Webb2012 packages, or when the setting allows all types, a file type
        // outside the target formats is only a warning. For example, such an Xml2012 file ends up
        // in VarningsLista rather than EnklaFel, while any other package type treats it as an
        // error.
        if (fil.Paket.Typ == Pakettyp.Xml2012 || fil.Paket.Typ == Pakettyp.Webb2012 || DP7TillåtAllaFiltyper)
            FilformatTillatetVarde = Validations.New("Filtypen är inte i målformat.", "Filtypen är i målformat.", MetadataFeltyp.Varning);
        else
            FilformatTillatetVarde = Validations.New("Filtypen är inte tillåten.", "Filtypen är tillåten.");

        FilformatExistens = Validations.New("Filtyp saknas.");
        FilTypsVersionTillatetVarde = Validations.New("Filtypsversion har inte ett giltigt värde.");

        if (fil is NyFlatfil)
            PostnamnExistens = Validations.New("Posttypnamn saknas.");

        FilformatFixed = Validations.New("Uppmärksamma att filtypen inte är av typen 'fixed'.", null, MetadataFeltyp.Varning);


        // XML files get the schema, XSLT and CSS rules unless the package metadata type is
        // MetsEardUtanAddml.
        if (fil is XmlFil && fil.Paket.Metadatatyp != PaketMetadatatyp.MetsEardUtanAddml)
        {
            XmlSchemaExistens = Validations.New("Schema/DTD saknas.");
            XmlSchemaFilFinns = Validations.New("Schema/DTD-filnamnet finns inte i kolumnen FILNAMN");
            XsltFilFinns = Validations.New("XSLT-filnamnet finns inte angivet i kolumnen FILNAMN");
            CssFilFinns = Validations.New("CSS-filnamnet finns inte angivet i kolumnen FILNAMN");
        }

        FilStorlekExistens = Validations.New("Filstorlek saknas.");
        FilStorlekTillatetVarde = Validations.New("Filstorlek är inte angiven som en integer eller har ett felaktigt värde.", "Filstorlek är angiven som en integer.");

        if (fil.Paket.Metadatatyp != PaketMetadatatyp.MetsEardUtanAddml)
        {
            // The character set rules need a non-null format info that reports a text type.
            if (fil.FilFormatInfo is not null && fil.FilFormatInfo.IsTextType)
            {
                TeckenUppsattningExistens = Validations.New("Teckenuppsättning saknas.");
                TeckenUppsattningTillatetVarde = Validations.New("Teckenuppsättningen är otillåten.", "Teckenuppsättningen är tillåten.");
            }

            PersonregisterExistens = Validations.New("Behandling av personuppgifter saknas.");
            PersonregisterTillatetVarde = Validations.New("Behandling av personuppgifter har felaktigt värde. Ska vara 'ja' eller 'nej'.");
        }

        // Flatfil and AudioVisuellFil are tested in an else-if, so a file gets at most one of
        // these two rule groups.
        if (fil is Flatfil)
        {
            PostslutsmarkorExistens = Validations.New("Postslutsmarkör saknas.");
            PostslutsmarkorTillatetVarde = Validations.New("Postslutsmarkören är inte CR+LF eller LF.", "Postslutsmarkören är tillåten.");
            AntalPosterExistens = Validations.New("Antal poster saknas.");
            AntalPosterTillatetVarde = Validations.New("Antal poster är inte angiven som en integer eller har ett felaktigt värde.", "Antal poster är angiven som en integer.");
            FelSeparationstecken = Validations.New("Separationstecknet är inte giltigt.");
        }
        else if (fil is AudioVisuellFil)
        {
            SpeltidExistens = Validations.New("Speltid saknas.");
        }

        if (fil.Paket.Typ == Pakettyp.Webb2012)
           SokvagExistens = Validations.New("Sökväg saknas. Om filen är en dokumentationsfil så kan du bortse från varningen.", null, MetadataFeltyp.Varning);

        // Speltidsvalidering ska endast göras för paket av typen "Komplett metadataleverans av annat slag än 5"
        if (fil.Paket.Typ == Pakettyp.Webb2012 && !string.IsNullOrWhiteSpace(fil.Speltid))
            SpeltidTillatetVarde = Validations.New("Speltid ej angiven enligt formatet hh:mm:ss.", "Speltid är korrekt angiven enligt formatet hh:mm:ss.");


        if (fil.FilFormatInfo is not null && fil.FilFormatInfo.IsRegisterType)
        {
            InnehallOchTidpunktExistens = Validations.New("Innehåll och tidpunkt saknas.");
            SekretessgradExistens = Validations.New("Sekretessgrad hos myndigheten saknas.");
            UppgifternasUrsprungExistens = Validations.New("Uppgifternas ursprung saknas.");
        }

        if (fil is Flatfil)
            PosttyperExistens = Validations.New("Posttyper saknas.");

        // Old flat files also get the duplicate and position rules. These hold collections instead
        // of a flag and are added directly, so EnklaFel does not count them.
        if (fil is GammalFlatfil)
        {
            NyaFilnamnsDubbletter = new MetadataFelIndexerade<string, Posttyp>("Följande nya filnamn är inte unika:", "Samtliga nya filnamn är unika.");
            Validations.Add(NyaFilnamnsDubbletter);
            PosttyperExistens = Validations.New("Posttyper saknas.");
            PosttypsDubbletter = new MetadataFelIndexerade<string, Posttyp>("Följande posttyper är inte unika:", "Samtliga posttyper är unika.");
            Validations.Add(PosttypsDubbletter);
            PosttyperIFelPosition = new MetadataFelLista<Posttyp>("Posttypsfälten ligger på olika positioner för följande posttyper:", "Posttypsfälten ligger på samma position för samtliga posttyper");
            Validations.Add(PosttyperIFelPosition);
        }
    }

    #region Validering metoder
    /// <summary>
    /// Innehåller samtliga regler som har upptäckt fel
    /// </summary>
    public List<string> EnklaFel
    {
        // Filtered again on each read, so the list reflects the flags as they are currently set.
        // Collection-based rules are not included.
        get { return Validations.HamtaEnklaFel(); }
    }

    /// <summary>
    /// Innehåller bara korrekt-meddelanden. Vi ska inte behöva dessa i felloggen.
    /// </summary>
    public List<string> KorrektLista
    {
        get { return Validations.HamtaKorrektlista(); }
    }

    /// <summary>
    /// Innehåller samtliga varningar som upptäckts av reglerna
    /// </summary>
    public List<string> VarningsLista
    {
        get { return Validations.HamtaVarningar(); }
    }
    #endregion

    #region Räknare för fel och varningar
    /// <summary>
    /// Antal fel på filnivå
    /// </summary>
    public int AntalFelPaFilniva
    {
        get
        {
            // Adds the collection-based rules of old flat files, one per dictionary key or list
            // entry, because EnklaFel skips them. For example, two duplicate new file names, one
            // duplicate post type and no misplaced post types add 3 to the single-value errors. A
            // key counts once however many post types it lists.
            int fel = 0;
            fel += EnklaFel.Count;
            if (Fil is GammalFlatfil)
            {
                fel += NyaFilnamnsDubbletter.FelDictionary.Count;
                fel += PosttypsDubbletter.FelDictionary.Count;
                fel += PosttyperIFelPosition.FelLista.Count;
            }
            return fel;
        }
    }

    /// <summary>
    /// Antal fel på fil och posttypsnivå, dvs summan av felen i samtliga listor och även samtliga Posttyp.AntalFel
    /// </summary>
    public int AntalFel
    {
        // Every list is recomputed on each access. With 2 file-level errors and post type logs
        // reporting 1 and 3, the result is 6.
        get { return AntalFelPaFilniva + PosttypsloggLista.Sum(l => l.AntalFel); }
    }

    /// <summary>
    /// Antalet varningar på filnivån.
    /// </summary>
    public int AntalVarningarPaFilniva
    {
        get { return VarningsLista.Count; }
    }

    /// <summary>
    /// Antalet varningar på fil och posttypsnivån.
    /// </summary>
    public int AntalVarningar
    {
        // Warnings from the collection-based rules are never added here, because those rules are
        // created with the default type Fel.
        get { return AntalVarningarPaFilniva + PosttypsloggLista.Sum(l => l.AntalVarningar); }
    }

    #endregion
}
