using System;
using System.Collections.Generic;
using System.Linq;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg; 

/// <summary>
///     Håller reda på alla fel och varningar inom ett paket. För inneliggande paketposttyper och fält lagras dessa i nästa
///     nivåer.
/// </summary>
public class MetadataPaketlogg
{
    private const string tillatnaDatumFormat = "något av datumformaten ÅÅÅÅ-MM-DD, ÅÅÅÅ-MM eller ÅÅÅÅ.";

    /// <param name="paket">Typcasta paketklassen till relevant klass och skicka med</param>
    public MetadataPaketlogg(Paket paket)
    {
        // Throws before any check is built, so every later step may read Paket and its type flags
        // without a null test.
        if (paket == null) throw new ArgumentNullException("paket");
        Paket = paket;

        if (Paket.Metadatatyp == PaketMetadatatyp.Excel)
        {
            // Excel
            ObligatoriskaFaltIFlik1 = Validations.New(null, "Obligatoriska celler är ifyllda i flik 1.");
        }
        else
        {
            // Only the summary wording differs between Excel and other metadata types; the check
            // itself is the same single item.
            ObligatoriskaFaltIFlik1 = Validations.New(null, "Obligatorisk information på paketnivå är angiven.");
        }

        DiarienummerLeveransöverenskommelse = Validations.New("Soldatecs diarienummer leveransöverenskommelse saknas.");
        DiarienummerLeverans = Validations.New("Soldatecs diarienummer leverans saknas.");
        BeskrivningAvLeverans = Validations.New("Beskrivning av leverans saknas.");
        Arkivbildarkolumn = Validations.New("Arkivbildare saknas.");
        ArkivbildarID = Validations.New("Organisationsnummer arkivbildare saknas.");
        LevererandeMyndighetkolumn = Validations.New("Levererande myndighet saknas.");
        Leveransspecifikation = Validations.New("Leveransspecifikation saknas.");
        // Contact checks exist only for non-archiving deliveries; for archiving packages these
        // properties stay null and must not be read unguarded.
        if (paket.Typ != Pakettyp.AdbProjekt47)
        {
            if (!Paket.IsEard)
            {
                Kontaktpersonkolumn = Validations.New("Kontaktperson saknas.");
                TelefonnummerKontaktpersonkolumn = Validations.New("Telefonnummer till kontaktperson saknas.");
                EpostKontaktpersonkolumn = Validations.New("E-post-adress till kontaktperson saknas.");
            }
            else
            {
                // For EARD packages missing contact, archive name and system name are only
                // warnings, so they add to AntalVarningar rather than AntalFel.
                Kontaktpersonkolumn = Validations.New("Kontaktperson saknas.", null, MetadataFeltyp.Varning);
                KontaktuppgifterKontaktperson = Validations.New("Kontaktuppgifter för kontaktperson saknas.", null, MetadataFeltyp.Varning);
                Arkivnamnkolumn = Validations.New("Arkivnamn saknas.", null, MetadataFeltyp.Varning);
                Systemnamnkolumn = Validations.New("Systemnamn saknas.", null, MetadataFeltyp.Varning);
            }
        }

        // Non-EARD packages get the error form of the archive and system name checks here,
        // whatever the package type; EARD packages keep the warning form only when they are not
        // archiving.
        if (!Paket.IsEard)
        {
            Arkivnamnkolumn = Validations.New("Arkivnamn saknas.");
            Systemnamnkolumn = Validations.New("Systemnamn saknas.");
        }
        // A withdrawal has one date, so SlutDatumkolumn stays null for Uttag and any reader must
        // allow for that.
        if (paket.Typ == Pakettyp.Webb2012)
        {
            StartDatumkolumn = Validations.New($"Uttagsdatum följer INTE {tillatnaDatumFormat}", $"Uttagsdatum följer {tillatnaDatumFormat}");
        }
        else
        {
            StartDatumkolumn = Validations.New($"Uttagets startdatum följer INTE {tillatnaDatumFormat}", $"Uttagets startdatum följer {tillatnaDatumFormat}");
            SlutDatumkolumn = Validations.New($"Uttagets slutdatum följer INTE {tillatnaDatumFormat}", $"Uttagets slutdatum följer {tillatnaDatumFormat}");
        }
        // For archiving the original batch ID check is created here; the later Batch-ID assignment
        // skips archiving so this message is kept.
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            BatchIDOriginalkolumn = Validations.New("Batch-ID för originalleverans saknas.");
            if (!paket.IsEndastArkivering)
            {
                BatchIDKonverteratkolumn = Validations.New("Batch-ID för konverterad leverans saknas.");
            }
            else
            {
                // In the 'Endast arkivering' flow the same property reports the opposite
                // condition: a converted batch ID that is present is the fault.
                BatchIDKonverteratkolumn = Validations.New("Batch-ID för konverterad leverans är angiven, men inga konverteringar körs i flödet 'Endast arkivering'.");
            }
        }

        Projektkodkolumn = Validations.New("Projektkod saknas.");
        if (Paket.Typ != Pakettyp.AdbProjekt47)
        {
            // Non-archiving packages get a plain batch ID check instead of the original-delivery
            // wording.
            BatchIDOriginalkolumn = Validations.New("Batch-ID saknas.");
        }

        // datafil (flat)-gemensamma
        if (Paket.IsFlatfilsleverans)
        {
            // Only flat-file deliveries get a line-ending check; elsewhere PostslutsMarkorer stays
            // null.
            PostslutsMarkorer = Validations.New("Leveransen blandar postslutsmarkörerna CRLF och LF, endast en postslutsmarkör är tillåten per leverans.", "Leveransen blandar inte postslutsmarkörer.");
        }

        if (Paket.Metadatatyp == PaketMetadatatyp.Excel)
        {
            FilDubbletterIPaketet = new MetadataFelLista<string>("Följande filer finns mer än en gång i flik 2:", "Samtliga filnamn är unika i flik 2.");
        }
        else
        {
            FilDubbletterIPaketet = new MetadataFelLista<string>("Följande filer finns deklarerade mer än en gång:", "Samtliga filnamn i paketet är unika.");
        }
        // Only lists added to Validations appear in EnklaFel and KorrektLista; lists left out are
        // still created so the counters below can read them without null checks.
        Validations.Add(FilDubbletterIPaketet);

        // These three file lists are always created but are registered only for archiving packages
        // further down.
        FilDubbletterIFlik3 = new MetadataFelLista<string>("Följande sekventiella filer finns mer än en gång i flik 3:", "Samtliga namn på sekventiella filer är unika i flik 3");
        FilerIFlik2MenInteIFlik3 = new MetadataFelLista<string>("Följande namn på sekventiella filer finns i flik 2 men saknas i flik 3:",
            "Samtliga namn på sekventiella filer i flik 2 finns med i flik 3.");
        FilerIFlik3MenInteIFlik2 = new MetadataFelLista<string>("Följande namn på sekventiella filer finns i flik 3 men saknas i flik 2 (sekventiella filer ska ha filtypen 'fixed'):",
            "Samtliga namn på sekventiella filer i flik 3 finns med i flik 2.");

        if (Paket.Metadatatyp == PaketMetadatatyp.Excel)
        {
            PosttypsDubbletter = new MetadataFelLista<string>("Följande posttyper är angivna mer än en gång i flik 3:", "Samtliga posttypsnamn är unika i flik 3");
        }
        else
        {
            PosttypsDubbletter = new MetadataFelLista<string>("Följande posttyper är angivna mer än en gång:", "Samtliga posttypsnamn är unika");
        }
        PosttyperIFlik2MenInteIFlik3 = new MetadataFelLista<string>("Följande posttyper finns i flik 2 men saknas i flik 3:", "Samtliga posttyper i flik 2 finns med i flik 3.");
        PosttyperIFlik3MenInteIFlik2 = new MetadataFelLista<string>("Följande posttyper finns i flik 3 men saknas i flik 2:", "Samtliga posttyper i flik 3 finns med i flik 2.");
        FiltyperGemensamTeckenuppsättning = new MetadataFelLista<string>("Teckenuppsättningarna skiljer sig för följande filtyper", "Alla teckenuppsättningar är lika för de olika filtyperna");
        // The character set check is registered for every package type, before the early return
        // for archiving.
        Validations.Add(FiltyperGemensamTeckenuppsättning);

        // arkivering
        if (paket.Typ == Pakettyp.AdbProjekt47)
        {
            Validations.Add(FilDubbletterIFlik3);
            Validations.Add(FilerIFlik2MenInteIFlik3);
            Validations.Add(FilerIFlik3MenInteIFlik2);
            // Returns early so archiving packages never register the record type lists even if
            // they are also flat-file deliveries.
            return;
        }

        // flat fil
        if (paket.IsFlatfilsleverans)
        {
            Validations.Add(PosttypsDubbletter);
            // The tab 2 and tab 3 record type comparisons only apply when the metadata comes as
            // Excel.
            if (paket.Metadatatyp == PaketMetadatatyp.Excel)
            {
                Validations.Add(PosttyperIFlik2MenInteIFlik3);
                Validations.Add(PosttyperIFlik3MenInteIFlik2);
            }
        }
    }

    #region paket

    /// <summary>
    ///     <c>paket</c> | Paket
    /// </summary>
    public Paket Paket { get; private set; }

    /// <summary>
    ///     <c>flik1</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel ObligatoriskaFaltIFlik1 { get; set; }

    /// <summary>
    ///     <c>diarie</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel DiarienummerLeveransöverenskommelse { get; set; }

    /// <summary>
    ///     <c>diarie</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel DiarienummerLeverans { get; set; }

    /// <summary>
    ///     <c>B6</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel BeskrivningAvLeverans { get; set; }

    /// <summary>
    ///     <c>B10</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel Arkivbildarkolumn { get; set; }

    /// <summary>
    ///     <c>B11</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel ArkivbildarID { get; set; }

    /// <summary>
    ///     <c>B12</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel Leveransspecifikation { get; set; }

    /// <summary>
    ///     <c>B13</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel LevererandeMyndighetkolumn { get; set; }

    /// <summary>
    ///     <c>B14</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel Arkivnamnkolumn { get; set; }

    /// <summary>
    ///     <c>B15</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel Systemnamnkolumn { get; set; }

    /// <summary>
    ///     <c>B16</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel Projektkodkolumn { get; set; }

    /// <summary>
    ///     <c>B17</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel BatchIDOriginalkolumn { get; set; }

    /// <summary>
    ///     <c>B18</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel BatchIDKonverteratkolumn { get; set; }

    /// <summary>
    ///     <c>B19x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel Kontaktpersonkolumn { get; set; }

    /// <summary>
    ///     <c>B19x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel TelefonnummerKontaktpersonkolumn { get; set; }

    /// <summary>
    ///     <c>B19x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel EpostKontaktpersonkolumn { get; set; }

    /// <summary>
    ///     <c>B19x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel KontaktuppgifterKontaktperson { get; set; }

    /// <summary>
    ///     <c>B20x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel StartDatumkolumn { get; set; }

    /// <summary>
    ///     <c>B21x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel SlutDatumkolumn { get; set; }

    /// <summary>
    ///     <c>B23x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel PostslutsMarkorer { get; set; }

    /// <summary>
    ///     <c>B24x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel RATypAvAudiovisuelltMediumKolumn { get; set; }

    /// <summary>
    ///     <c>B24x</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel ReferenskodForAnalogForlagaKolumn { get; set; }

    /// <summary>
    ///     <c>dubbletter:filer</c> | Förteckning över filnamn som finns mer än en gång i metadatafilen.
    /// </summary>
    public MetadataFelLista<string> FilDubbletterIPaketet { get; set; }

    /// <summary>
    ///     <c>f3:dubbletter:filer</c> | Förteckning över filnamn som finns mer än en gång i flik 3.
    /// </summary>
    public MetadataFelLista<string> FilDubbletterIFlik3 { get; set; }

    /// <summary>
    ///     <c>f2-f3:filer</c> | Förteckning över filnamn som finns i flik 2 men saknas i flik 3.
    /// </summary>
    public MetadataFelLista<string> FilerIFlik2MenInteIFlik3 { get; set; }

    /// <summary>
    ///     <c>f3-f2:filer</c> | Förteckning över filnamn som finns i flik 3 men saknas i flik 2.
    /// </summary>
    public MetadataFelLista<string> FilerIFlik3MenInteIFlik2 { get; set; }

    /// <summary>
    ///     <c>dubbletter:posttyper</c> | Förteckning över posttypsnamn som finns mer än en gång i metadatafilen.
    /// </summary>
    public MetadataFelLista<string> PosttypsDubbletter { get; set; }

    /// <summary>
    ///     <c>f2-f3:posttyper</c> | Förteckning över de posttypsnamn som finns i flik 2 men saknas i flik 3.
    /// </summary>
    public MetadataFelLista<string> PosttyperIFlik2MenInteIFlik3 { get; set; }

    /// <summary>
    ///     <c>f3-f2:posttyper</c> | Förteckning över posttypsnamn som finns i flik 3 men saknas i flik 2.
    /// </summary>
    public MetadataFelLista<string> PosttyperIFlik3MenInteIFlik2 { get; set; }

    /// <summary>
    ///     <c>filtyper:korrekt:teckenuppsattning</c> | Förteckning över filtyper med namn som indikerar att filtypen
    ///     innehåller olika kodsidor.
    /// </summary>
    public MetadataFelLista<string> FiltyperGemensamTeckenuppsättning { get; set; }


    public List<MetadataFillogg> FilloggsLista { get; private set; } = new List<MetadataFillogg>();

    public List<MetadataPosttypslogg> PosttypsloggLista { get; private set; } = new List<MetadataPosttypslogg>();

    /// <summary>
    ///     Samlingslista för alla skapade <c>ValidationItem</c>-objekt i logg-nivåerna under.
    /// </summary>
    protected ValidationList Validations { get; private set; } = new ValidationList();

    #endregion

    #region åtkomstmetoder

    public List<string> EnklaFel => Validations.HamtaEnklaFel();

    public List<string> Varningar => Validations.HamtaVarningar();

    public List<string> KorrektLista => Validations.HamtaKorrektlista();

    /// <returns>Returnerar paketets totala felantal.</returns>
    public int AntalFel => HamtaAntalFelEllerVarningar(true);

    /// <returns>Returnerar paketets totala varningsantal.</returns>
    public int AntalVarningar => HamtaAntalFelEllerVarningar(false);

    #endregion

    /// <summary>
    ///     Gemensam, intern räkne-metod för AntalFel resp AntalVarningar.
    /// </summary>
    /// <param name="hamtaFel"></param>
    private int HamtaAntalFelEllerVarningar(bool hamtaFel)
    {
        var antal = 0;
        // Starts from the package's own warnings; the error path ignores this value.
        var antalVarningar = Varningar.Count;

        if (hamtaFel)
        {
            antal += EnklaFel.Count;
            // Duplicate files are counted from FelLista as well as through EnklaFel, so an entry
            // here may also show in EnklaFel if HamtaEnklaFel includes list items.
            antal += FilDubbletterIPaketet.FelLista.Count;
            if (Paket.Typ == Pakettyp.AdbProjekt47)
            {
                // arkivering (utöver FilDubbletterIPaketet från EnklaFel)
                antal += FilDubbletterIFlik3.FelLista.Count;
                antal += FilerIFlik2MenInteIFlik3.FelLista.Count;
                antal += FilerIFlik3MenInteIFlik2.FelLista.Count;
            }
            else
                {
                    // The record type comparisons are counted only for FastStruktur, independent
                    // of whether they were registered in Validations; their lists are empty unless
                    // something fills them.
                    if (Paket.Typ == Pakettyp.Adb2012)
                {
                    antal += PosttyperIFlik2MenInteIFlik3.FelLista.Count;
                    antal += PosttyperIFlik3MenInteIFlik2.FelLista.Count;
                }
            }
            // Adds errors from every record type log, including their field logs, for all package
            // types.
            antal += PosttypsloggLista.Sum(l => l.AntalFel);
            antal += FiltyperGemensamTeckenuppsättning.FelLista.Count;
        }
        else
        {
            // Record type warnings count only for FastStruktur and Datafilsleverans, unlike
            // errors, which are summed for every type.
            if (Paket.Typ == Pakettyp.Adb2012 || Paket.Typ == Pakettyp.Database)
            {
                antalVarningar += PosttypsloggLista.Sum(l => l.AntalVarningar);
            }
        }

        // File logs contribute to both counts regardless of package type.
        foreach (var filLogg in FilloggsLista)
        {
            if (hamtaFel)
            {
                antal += filLogg.AntalFel;
            }
            else
            {
                antalVarningar += filLogg.AntalVarningar;
            }
        }

        if (hamtaFel)
        {
            return antal;
        }
        return antalVarningar;
    }
}
