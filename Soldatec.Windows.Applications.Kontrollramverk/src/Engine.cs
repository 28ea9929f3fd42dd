using System.Diagnostics;
using System.IO.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Addml;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis;
using Soldatec.Diagnostics.Logging;
using Soldatec.Kram.Arbetslogg;
using Soldatec.Kram.DatabaseImport;
using Soldatec.Kram.Kontroll;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Kram.Kontroll.Pdf;
using Soldatec.Radar.Arkis.Client;
using Soldatec.Radar.Arkis.SharedModels;
using Soldatec.Text.Flatfiler.Konvertering;

namespace Soldatec.Windows.Applications.Kontrollramverk;

/// <summary>
/// Holds the chosen delivery and runs the work of each wizard step through the libraries. Every
/// step returns false with ErrorMessage set when it cannot go on.
/// </summary>
public static class Engine
{
    private const string Arbetsloggfil = "arbetslogg.txt";

    private static IServiceProvider serviceProvider;
    private static IRadarArkisClient radarArkisClient;
    private static IMetadataValidering metadataValidering;
    private static IGrundkontroll grundkontroll;
    private static IChecksummekontroll checksummekontroll;
    private static IFlatfilskontroll flatfilskontroll;
    private static IDbImport dbImport;
    private static IEardMetsWriter eardMetsWriter;
    private static IFileSystem fileSystem;
    private static TeckenanalysSettings teckenanalysSettings;

    private static ArbetsloggWriter arbetslogg;
    private static MetadataPaketlogg metadataPaketlogg;
    private static Konverteringsflaggor konverteringsflaggor;
    private static Konverteringslogg konverteringslogg;
    private static string excelFil;

    public static Flodestyp Flode { get; set; }

    public static bool IsDissemination => Flode == Flodestyp.Dissemination;

#if DEBUG
    public static bool IsAssemblyDebugBuild => true;
#else
    public static bool IsAssemblyDebugBuild => false;
#endif

    public static Paket Originalpaket { get; private set; }

    public static Paket Normaliseratpaket { get; private set; }

    public static string ErrorMessage { get; private set; }

    public static string ValdDatabas { get; set; }

    public static string TjansteAnteckningsfilPath { get; set; }

    /// <summary>
    /// The delivery folder; the delivered files are in its 'o' folder, the converted ones in 'n'.
    /// </summary>
    public static string CurrentDir { get; private set; }

    private static string OriginalDir => Path.Combine(CurrentDir, "o");

    private static string NormaliseradDir => Path.Combine(CurrentDir, "n");

    public static string LoggFilnamn => Path.Combine(CurrentDir, Arbetsloggfil);

    public static string LoggFilnamnDisplay => "\"" + LoggFilnamn + "\"";

    /// <summary>
    /// True until Grundkontroll has passed without errors.
    /// </summary>
    public static bool IsOkToChangeExcelFile { get; private set; } = true;

    public static bool IsExcelLeverans => excelFil != null;

    /// <summary>
    /// Passed on to the work log, which exists once SetRotmapp has accepted a folder.
    /// </summary>
    public static bool DetaljeradLoggVald
    {
        get => arbetslogg?.IsDetaljeradArbetslogg ?? false;
        set
        {
            if (arbetslogg != null)
            {
                arbetslogg.IsDetaljeradArbetslogg = value;
            }
        }
    }

    /// <summary>
    /// METS deliveries in the standard build get Soldatec's registration numbers, project code
    /// and batch ID from the user before the steps that need them.
    /// </summary>
    public static bool BehoverKomplettering => Originalpaket != null && Originalpaket.IsMets && !Constants.IsMyndighetsKRAM && !IsDissemination;

    public static void Init(IServiceProvider services)
    {
        serviceProvider = services;
        radarArkisClient = services.GetService<IRadarArkisClient>();
        metadataValidering = services.GetService<IMetadataValidering>();
        grundkontroll = services.GetService<IGrundkontroll>();
        checksummekontroll = services.GetService<IChecksummekontroll>();
        flatfilskontroll = services.GetService<IFlatfilskontroll>();
        dbImport = services.GetService<IDbImport>();
        eardMetsWriter = services.GetService<IEardMetsWriter>();
        fileSystem = services.GetService<IFileSystem>();
        teckenanalysSettings = services.GetService<TeckenanalysSettings>();
    }

    public static void Reset()
    {
        Originalpaket = null;
        Normaliseratpaket = null;
        CurrentDir = null;
        ErrorMessage = null;
        ValdDatabas = null;
        TjansteAnteckningsfilPath = null;
        IsOkToChangeExcelFile = true;
        arbetslogg = null;
        metadataPaketlogg = null;
        konverteringsflaggor = null;
        konverteringslogg = null;
        excelFil = null;
    }

    /// <summary>
    /// Whether a step belongs to the chosen workflow and mode for the current delivery.
    /// </summary>
    public static bool ArAktuellt(Kramsteg steg)
    {
        var paket = Normaliseratpaket ?? Originalpaket;
        bool endastImport = Globals.EndastImportTillLeveransdatabas;
        bool arkiveras = !endastImport && !IsDissemination;
        switch (steg)
        {
            case Kramsteg.Forkonverteringskontroll:
            case Kramsteg.Konvertering:
                return Flode != Flodestyp.EndastArkivering && Originalpaket.HarKonverteringsbehov;
            case Kramsteg.Leveranskontroll:
                return !endastImport && paket.SkaLeveranskontrolleras;
            case Kramsteg.InfogaTjansteanteckningar:
                return arkiveras;
            case Kramsteg.ImportTillLeveransDB:
                return endastImport || (!Constants.IsMyndighetsKRAM && Flode == Flodestyp.KontrollKonverteringArkivering && paket.IsFlatfilsleverans);
            case Kramsteg.ImportTillArkis:
                return arkiveras && !Constants.IsMyndighetsKRAM;
            case Kramsteg.ArkiveringOriginal:
                return arkiveras;
            case Kramsteg.ArkiveringNormaliserat:
                return arkiveras && Normaliseratpaket != null;
            default:
                return true;
        }
    }

    /// <summary>
    /// Accepts a delivery folder under Constants.RootPath, starts its work log and reads its
    /// metadata: an Excel workbook, or a METS file (with the ADDML it names) beside the 'o' folder.
    /// </summary>
    public static bool SetRotmapp(string rotmapp)
    {
        Reset();
        CurrentDir = Path.Combine(Constants.RootPath, rotmapp);
        if (!Directory.Exists(OriginalDir))
        {
            ErrorMessage = "Leveransmappen " + CurrentDir + " saknar mappen 'o' med de levererade filerna.";
            return false;
        }

        excelFil = Directory.GetFiles(CurrentDir, "*.xlsx").FirstOrDefault();
        var metsFil = Directory.GetFiles(CurrentDir, "*.xml").FirstOrDefault();
        if (excelFil == null && metsFil == null)
        {
            ErrorMessage = "Leveransmappen " + CurrentDir + " saknar metadata (Excel-ark eller METS-fil).";
            return false;
        }

        if (File.Exists(LoggFilnamn))
        {
            File.Delete(LoggFilnamn);
        }
        arbetslogg = new ArbetsloggWriter(fileSystem, teckenanalysSettings, LoggFilnamn, "utf-8", CurrentDir);

        List<string> fel;
        if (excelFil != null)
        {
            var excelAnropare = new ExcelAnropare();
            Originalpaket = excelAnropare.LäsOchVerifiera(excelFil);
            fel = excelAnropare.Fel;
            arbetslogg.SkrivUtMetadataInlasning("EXCEL-ARK", fel);
        }
        else
        {
            var metsParser = new EardMetsParser();
            using (var stream = File.OpenRead(metsFil))
            {
                Originalpaket = metsParser.ParseMets(stream);
            }
            fel = metsParser.XmlErrors.ToList();
            arbetslogg.SkrivUtMetadataInlasning("METS", fel);
            if (Originalpaket?.AddmlFil != null)
            {
                var addmlParser = new AddmlParser();
                using (var stream = File.OpenRead(Path.Combine(OriginalDir, Originalpaket.AddmlFil.FilnamnMedSokvag)))
                {
                    addmlParser.ParseAddml(stream, Originalpaket);
                }
                var addmlFel = addmlParser.XmlErrors.ToList();
                arbetslogg.SkrivUtMetadataInlasning("ADDML", addmlFel);
                fel.AddRange(addmlFel);
            }
        }

        if (Originalpaket == null || fel.Count > 0)
        {
            ErrorMessage = "Metadata för " + rotmapp + " kunde inte läsas:\n" + string.Join("\n", fel);
            return false;
        }

        Originalpaket.IsEndastArkivering = Flode == Flodestyp.EndastArkivering;
        return HamtaProjektInfo();
    }

    /// <summary>
    /// Stores the service note chosen in StegTjansteanteckning; a path to a missing file is refused.
    /// </summary>
    public static bool SattTjansteanteckning(string path)
    {
        TjansteAnteckningsfilPath = path;
        if (!string.IsNullOrEmpty(path) && !File.Exists(path))
        {
            ErrorMessage = "Tjänsteanteckningsfilen kan inte hittas.";
            return false;
        }
        return true;
    }

    /// <summary>
    /// Stores the values given in StegKompletteraMetadata in the delivered package.
    /// </summary>
    public static bool KompletteraMetadata(string leveransoverenskommelse, string diarienummer, string projektkod, string batchID)
    {
        Originalpaket.DiarienummerLeveransöverenskommelse = leveransoverenskommelse;
        Originalpaket.DiarienummerLeverans = diarienummer;
        Originalpaket.Projektkod = projektkod;
        Originalpaket.BatchIDOriginal = batchID;
        Originalpaket.BatchIDAktuell = batchID;
        return HamtaProjektInfo();
    }

    private static bool HamtaProjektInfo()
    {
        if (Constants.IsMyndighetsKRAM || Globals.EndastImportTillLeveransdatabas || string.IsNullOrEmpty(Originalpaket.Projektkod))
        {
            return true;
        }
        var projektInfo = radarArkisClient.GetProjektInfo(Originalpaket.Projektkod).Result;
        if (projektInfo == null)
        {
            ErrorMessage = "Projektkoden " + Originalpaket.Projektkod + " finns inte i Arkis.";
            return false;
        }
        Originalpaket.ProjektkodID = projektInfo.ProjektkodId;
        Originalpaket.Projektgruppskod = projektInfo.ProjektgruppId;
        return true;
    }

    public static bool KorGrundkontroll()
    {
        int antalFel = 0;
        if (Originalpaket.IsMets)
        {
            var checksummaFel = new List<ChecksummaFel>();
            checksummekontroll.KontrolleraChecksummor(Originalpaket.AllaFiler, OriginalDir, checksummaFel);
            arbetslogg.SkrivUtChecksummekontroll(checksummaFel);
            antalFel += checksummaFel.Count(f => f.Avvikelsetyp == Avvikelsetyp.Fel);
        }

        metadataValidering.ValideraPaket(Originalpaket, Constants.IsMyndighetsKRAM, IsDissemination);
        metadataPaketlogg = metadataValidering.Paketlogg;
        grundkontroll.Paketlogg = null;
        var filkontroll = grundkontroll.KontrolleraMappOchFiler(Originalpaket, new GrundkontrollInput { RootPath = OriginalDir, HasMetadataErrors = metadataPaketlogg.AntalFel > 0 });
        arbetslogg.SkrivMetadatakontrollogg(filkontroll, metadataPaketlogg, Originalpaket);
        antalFel += filkontroll.AntalFel + metadataPaketlogg.AntalFel;

        if (!Resultat("Grundkontrollen", antalFel))
        {
            return false;
        }
        IsOkToChangeExcelFile = false;
        return true;
    }

    public static bool KorForkonverteringskontroll()
    {
        flatfilskontroll.Kontrollera(Originalpaket, OriginalDir, true);
        arbetslogg.SkrivForkonverteringskontrollogg(flatfilskontroll.Flatfilspaketlogg, Originalpaket);
        return Resultat("Förkonverteringskontrollen", flatfilskontroll.Flatfilspaketlogg.AntalFel);
    }

    /// <summary>
    /// Converts the flat files from 'o' into 'n' and copies the other files there, so the
    /// converted package is complete.
    /// </summary>
    public static bool KorKonvertering()
    {
        konverteringsflaggor = new Konverteringsflaggor();
        var konverterare = new Flatfilskonverterare(Originalpaket, OriginalDir, NormaliseradDir, konverteringsflaggor);
        Normaliseratpaket = konverterare.Konvertera();
        konverteringslogg = konverterare.Konverteringslogg;
        arbetslogg.SkrivKonverteringslogg(konverteringslogg);

        if (Normaliseratpaket != null)
        {
            foreach (var fil in Originalpaket.AllaFiler.Where(f => !(f is GammalFlatfil)))
            {
                KopieraFil(OriginalDir, NormaliseradDir, fil.FilnamnMedSokvag);
            }
        }
        return true;
    }

    public static bool KorLeveranskontroll()
    {
        var paket = Normaliseratpaket ?? Originalpaket;
        var mapp = Normaliseratpaket != null ? NormaliseradDir : OriginalDir;
        var leveranskontrollLogg = new LeveranskontrollLogg();
        var mdLogg = metadataPaketlogg;
        int antalFel = 0;

        if (Normaliseratpaket != null)
        {
            grundkontroll.Paketlogg = null;
            antalFel += grundkontroll.KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = mapp }).AntalFel;
            metadataValidering.ValideraPaket(paket, Constants.IsMyndighetsKRAM, IsDissemination);
            mdLogg = metadataValidering.Paketlogg;
            antalFel += mdLogg.AntalFel;
        }
        if (paket.IsFlatfilsleverans)
        {
            flatfilskontroll.Kontrollera(paket, mapp, false);
            leveranskontrollLogg.Flatfilspaketlogg = flatfilskontroll.Flatfilspaketlogg;
            antalFel += flatfilskontroll.Flatfilspaketlogg.AntalFel;
        }
        if (paket.IsXmlLeverans)
        {
            var xmlKontroll = new XmlKontroll();
            xmlKontroll.Kontrollera(paket);
            leveranskontrollLogg.XmlKontroll = xmlKontroll;
            antalFel += xmlKontroll.XmlFilsloggar.Sum(l => l.XmlErrorCount + l.AntalSaknadeBilagor);
        }
        if (Constants.UseVeraPdf && paket.FinnsPdfFiler)
        {
            leveranskontrollLogg.PdfKontrollLogg = serviceProvider.GetService<IPdfKontrollService>().Kontrollera(paket);
            var dokumentation = Directory.CreateDirectory(Path.Combine(CurrentDir, "dokumentation")).FullName;
            foreach (var (regel, logg) in leveranskontrollLogg.PdfKontrollLogg.VeraPdfLoggar)
            {
                File.WriteAllText(Path.Combine(dokumentation, "VeraPdf " + regel.Replace('/', '_').Replace('\\', '_') + ".log"), logg);
            }
            antalFel += leveranskontrollLogg.PdfKontrollLogg.Filloggar.Count(l => !l.IsValid) + (string.IsNullOrEmpty(leveranskontrollLogg.PdfKontrollLogg.GenerelltFel) ? 0 : 1);
        }
        arbetslogg.SkrivUtLeveranskontrollogg(leveranskontrollLogg, Normaliseratpaket != null, mdLogg);
        return Resultat("Leveranskontrollen", antalFel);
    }

    /// <summary>
    /// Creates the chosen delivery database and imports the package's flat files into it.
    /// </summary>
    public static bool ImporteraTillLeveransDB(bool skapaNyDb)
    {
        if (!skapaNyDb)
        {
            return true;
        }
        var settings = new DbImportSettings
        {
            ConnectionString = Constants.LeveransDbConnectionString,
            DatabaseName = ValdDatabas,
            RootFolder = Constants.RootPath,
            RootShare = Constants.RootShare,
            FormatFileFolder = Directory.CreateDirectory(Path.Combine(CurrentDir, "formatfiler")).FullName,
            DataFileFolder = Normaliseratpaket != null ? NormaliseradDir : OriginalDir,
            ImportCommandTimeout = 600
        };
        try
        {
            if (dbImport.SkapaDatabas(settings) && dbImport.ImporteraTextfilerTillDatabas(settings, Normaliseratpaket ?? Originalpaket))
            {
                return true;
            }
            ErrorMessage = "Importen till leveransdatabasen " + ValdDatabas + " misslyckades.";
        }
        catch (DatabaseImportException e)
        {
            ErrorMessage = e.Message;
        }
        return false;
    }

    public static bool ImporteraTillArkis(bool ingenAtgard, string referenskodSystem, string referenskodAccession)
    {
        if (ingenAtgard)
        {
            return true;
        }
        var result = radarArkisClient.PostImportBundle(new ImportBundle
        {
            Originalpaket = PaketConverter.CreateArkispaket(Originalpaket),
            Normaliseratpaket = Normaliseratpaket == null ? null : PaketConverter.CreateArkispaket(Normaliseratpaket),
            ReferenskodSystem = referenskodSystem,
            ReferenskodAccession = referenskodAccession,
            AgentId = Guid.Parse(LoginHelper.UserGuid),
            ApplicationName = Globals.Applikationsnamn,
            ApplicationVersion = Globals.Version
        }).Result;
        ErrorMessage = result.ErrorMessage;
        return result.IsOk;
    }

    /// <summary>
    /// Writes a SIP for the original or the converted package under IngestPath (in the agency
    /// build inside the delivery folder, RALFSIP and RALFSIP-normaliserat): the files, the work
    /// log, ADDML, PREMIS and METS. A written file takes "sip_" before its name while a delivered
    /// file has that name, and a run again replaces the work log of the last one.
    /// </summary>
    public static bool Arkivera(bool original)
    {
        var paket = original ? Originalpaket : Normaliseratpaket;
        var mapp = original ? OriginalDir : NormaliseradDir;
        var batch = Constants.IsMyndighetsKRAM ? "RALFSIP" : original ? Originalpaket.BatchIDOriginal : Normaliseratpaket.BatchIDNy;
        var sip = Constants.IsMyndighetsKRAM ? Path.Combine(CurrentDir, original ? batch : batch + "-normaliserat") : Path.Combine(Constants.IngestPath, batch);
        Directory.CreateDirectory(sip);
        paket.AllaFiler.Remove(paket.Arbetslogg);
        string Ledigt(string namn) => paket.AllaFiler.Any(f => f.FilnamnMedSokvag.Equals(namn, StringComparison.OrdinalIgnoreCase)) ? Ledigt("sip_" + namn) : namn;
        string arbetsloggNamn = Ledigt(Arbetsloggfil), addmlNamn = Ledigt("addml.xml"), premisNamn = Ledigt("premis.xml");

        foreach (var fil in paket.AllaFiler.ToList())
        {
            KopieraFil(mapp, sip, fil.FilnamnMedSokvag);
        }

        File.Copy(LoggFilnamn, Path.Combine(sip, arbetsloggNamn), true);
        var loggfil = SkapaFil(sip, arbetsloggNamn);
        paket.AddFil(loggfil);
        paket.Arbetslogg = loggfil;

        AddmlWriter.WriteAddmlToFile(paket, Path.Combine(sip, addmlNamn));
        var addmlFil = SkapaFil(sip, addmlNamn);
        new PremisWriter().WritePremisToFile(addmlFil, Originalpaket, original ? null : Normaliseratpaket, Path.Combine(sip, premisNamn),
            konverteringsflaggor ?? new Konverteringsflaggor(), konverteringslogg, LoginHelper.UserGuid, LoginHelper.FullName, original,
            Constants.IsMyndighetsKRAM, string.IsNullOrEmpty(TjansteAnteckningsfilPath) ? null : TjansteAnteckningsfilPath);
        var premisFil = SkapaFil(sip, premisNamn);
        eardMetsWriter.WriteMetsToFile(paket, Path.Combine(sip, Ledigt("mets.xml")), addmlFil, premisFil, Constants.IsMyndighetsKRAM);

        if (Constants.IsMyndighetsKRAM)
        {
            return true;
        }
        var filer = Directory.GetFiles(sip, "*", SearchOption.AllDirectories);
        var result = radarArkisClient.PostSipCreated(new SipInfo
        {
            BatchId = batch,
            Result = new EventResult { Code = 0 },
            NumberOfFiles = filer.Length,
            SizeOfDirectory = filer.Sum(f => new FileInfo(f).Length),
            InteractiveUser = LoginHelper.UserName
        }).Result;
        ErrorMessage = result.ErrorMessage;
        return result.IsOk;
    }

    private static Fil SkapaFil(string mapp, string filnamn)
    {
        var sokvag = Path.Combine(mapp, filnamn);
        return new Fil
        {
            Filnamn = filnamn,
            Filformat = Path.GetExtension(filnamn) == ".xml" ? "xml" : "text",
            DatumForSenasteUppdatering = File.GetLastWriteTime(sokvag),
            Storlek = new FileInfo(sokvag).Length,
            Checksumma = checksummekontroll.GenereraChecksumma(sokvag),
            ChecksummaTyp = "MD5"
        };
    }

    private static void KopieraFil(string franMapp, string tillMapp, string filnamnMedSokvag)
    {
        var till = Path.Combine(tillMapp, filnamnMedSokvag);
        Directory.CreateDirectory(Path.GetDirectoryName(till));
        File.Copy(Path.Combine(franMapp, filnamnMedSokvag), till, true);
    }

    private static bool Resultat(string steg, int antalFel)
    {
        if (antalFel > 0)
        {
            ErrorMessage = steg + " hittade " + antalFel + " fel. Se arbetsloggen.";
            return false;
        }
        return true;
    }

    /// <summary>
    /// Creates the delivery and log folders of the agency build.
    /// </summary>
    public static bool SkapakatalogstrukturMyndighet()
    {
        try
        {
            Directory.CreateDirectory(Constants.RootPath);
            Directory.CreateDirectory(Constants.LogPath);
            return true;
        }
        catch (Exception e)
        {
            Log.Error("Kan inte skapa katalogstrukturen", e);
            return false;
        }
    }

    public static void OpenInDefaultApplication(string path)
    {
        try
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (System.ComponentModel.Win32Exception) when (Environment.OSVersion.Platform == PlatformID.Unix)
        {
            // Mono 6 hands only programs to shell execute, not documents (mono/mono#19836), so a
            // document is given to the desktop's opener.
            Process.Start("xdg-open", "\"" + path + "\"");
        }
    }

    public static void OpenExcelFile()
    {
        OpenInDefaultApplication(excelFil);
    }
}
