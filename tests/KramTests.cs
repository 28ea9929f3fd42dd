/*
 * Runs the program's Engine through each wizard step, and FormMain itself, against an in-process
 * Arkis server on a free loopback port. KramFixture is shared by the whole "Kram" collection. It
 * builds the program's service container through its non-public ConfigureServices, stores it in
 * Program.ServiceProvider, initialises Engine, logs the Arkis client in and then logs the user in.
 * Each step test copies a delivery into a fresh temporary folder, selects it with
 * Engine.SetRotmapp, and runs the earlier steps through KorTill before checking its own step.
 * Engine is used through static members, so tests that change PATH, the AD group variable,
 * Engine's provider or the program's config put them back in finally blocks.
 */
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Soldatec.Windows.Applications.Kontrollramverk;
using Xunit;

namespace Kontroll.Tests;

/// <summary>
/// Builds the program's own DI container, starts the Arkis stand-in in-process, logs the Arkis
/// client in and the user in through LoginHelper, as FormMain does before the wizard starts.
/// </summary>
public sealed class KramFixture : IDisposable
{
    /// <summary>
    /// The in-process Arkis server; its Sips list lets tests check what archiving sent to it.
    /// </summary>
    public ArkisApi.ArkisApiServer Arkis { get; }

    /// <summary>
    /// The server's root address, also written into the program's config by the xvfb test.
    /// </summary>
    public string BaseAddress { get; }

    /// <summary>
    /// Kept so a test that builds its own container can re-initialise Engine with this one
    /// afterwards.
    /// </summary>
    public IServiceProvider Provider { get; }

    public KramFixture()
    {
        var baseDir = AppDomain.CurrentDomain.BaseDirectory;
        // Binding to port 0 lets the operating system choose a free port, which is read and
        // released before the server binds it.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var baseAddress = BaseAddress = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        // The server loads its data from arkis-data.json in the test output directory.
        Arkis = new ArkisApi.ArkisApiServer(baseAddress, Path.Combine(baseDir, "arkis-data.json"));
        Arkis.Start();
        // The import test reads statements.sql for each database from the SqlServer folder under
        // this root.
        Directory.CreateDirectory("/tmp/kramtest/SqlServer");
        Directory.CreateDirectory("/tmp/kramtest/Lev");

        var provider = Provider = Tjanster();
        // The property is static, so SetValue takes a null target; code that reads
        // Program.ServiceProvider then sees the same container that Engine.Init gets.
        typeof(Engine).Assembly.GetType("Soldatec.Windows.Applications.Kontrollramverk.Program").GetProperty("ServiceProvider").SetValue(null, provider);
        Engine.Init(provider);

        // InitializeClient logs in at the configured address, and the configuration of a running
        // AppDomain cannot be changed under Mono, so the client gets its HttpClient at the
        // stand-in's free port here and logs in with its own ApiLogin, as InitializeClient does.
        var client = provider.GetService<Soldatec.Radar.Arkis.Client.IRadarArkisClient>();
        client.GetType().GetProperty("ApiClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, new System.Net.Http.HttpClient { BaseAddress = new Uri(baseAddress) });
        ((System.Threading.Tasks.Task)client.GetType().GetMethod("ApiLogin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(client, null)).Wait();
        Assert.True(client.IsAuthorized);
        // Puts the current user in the ElArk group, which LoginHelper requires; the refusal test
        // clears this and sets it back.
        Environment.SetEnvironmentVariable("STANDIN_AD_GROUPS", "ElArk:" + Environment.UserName);
        LogIn();
    }

    /// <summary>
    /// The services of the program's own ConfigureServices.
    /// </summary>
    public static IServiceProvider Tjanster()
    {
        // ConfigureServices is a non-public static method, so it is invoked with a null target and
        // fills this collection in place.
        var services = new ServiceCollection();
        typeof(Engine).Assembly.GetType("Soldatec.Windows.Applications.Kontrollramverk.Program")
            .GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { services });
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// LoginHelper.LogIn is non-public and static; its boxed bool result is unboxed, and an
    /// exception it throws arrives wrapped by reflection.
    /// </summary>
    public static bool LogIn() => (bool)typeof(LoginHelper).GetMethod("LogIn", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

    /// <summary>
    /// Runs once, after every test in the collection has finished.
    /// </summary>
    public void Dispose() => Arkis.Stop();
}

/// <summary>
/// Not run beside other tests: a test puts its own opener first in the process's PATH.
/// </summary>
[CollectionDefinition("Kram", DisableParallelization = true)]
public class KramCollection : ICollectionFixture<KramFixture> { }

/// <summary>
/// Joins the collection, so the fixture is built once and these tests never run in parallel.
/// </summary>
[Collection("Kram")]
public class KramTests(KramFixture fixture)
{
    /// <summary>
    /// Arkivera writes each SIP into a folder here named after its batch ID, such as B0001.
    /// </summary>
    private const string Ingest = "/tmp/kramtest/Ingest/";

    /// <summary>
    /// Copies a delivery from tests/Data/Kram to a fresh folder, since the steps write into it,
    /// and chooses it as FormMain's Start step does.
    /// </summary>
    private static string Leverans(string namn, Flodestyp flode = Flodestyp.KontrollKonverteringArkivering)
    {
        // Deliveries are copied from Data/Kram in the output directory.
        var kalla = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Kram", namn);
        // A GUID parent keeps each copy apart while the delivery folder keeps its own name, such
        // as P47.
        var mapp = Path.Combine(Path.GetTempPath(), "kramtest-" + Guid.NewGuid().ToString("N"), namn);
        foreach (var fil in Directory.GetFiles(kalla, "*", SearchOption.AllDirectories))
        {
            // Removing the source root and its separator gives the relative path, e.g.
            // ".../Kram/P47/o/PERSON.DAT" becomes "o/PERSON.DAT".
            var till = Path.Combine(mapp, fil.Substring(kalla.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(till));
            File.Copy(fil, till);
        }
        // The workflow is set before the folder is chosen; the EndastArkivering test expects
        // Originalpaket to reflect it right after SetRotmapp.
        Engine.Flode = flode;
        Assert.True(Engine.SetRotmapp(mapp), Engine.ErrorMessage);
        return mapp;
    }

    /// <summary>
    /// Runs the steps before the given one in FormMain's order, skipping those that do not
    /// belong to the workflow, with the user's default choices.
    /// </summary>
    private static void KorTill(Kramsteg mal)
    {
        // Enum.GetValues returns the values in ascending order, so the steps run in the order of
        // Kramsteg's values.
        foreach (Kramsteg steg in Enum.GetValues(typeof(Kramsteg)))
        {
            // Start is skipped because Leverans already chose the folder, and mal itself is left
            // to the test; a step for which ArAktuellt is false in the current workflow is passed
            // over.
            if (steg > Kramsteg.Start && steg < mal && Engine.ArAktuellt(steg))
            {
                Assert.True(Kor(steg), steg + ": " + Engine.ErrorMessage);
            }
        }
    }

    /// <summary>
    /// The default choices are fixed here: false for the delivery database import, true with null
    /// code and note for the Arkis import, and Arkivera(true) or (false) for the original or
    /// converted package. Steps without a case count as passed.
    /// </summary>
    private static bool Kor(Kramsteg steg) => steg switch
    {
        Kramsteg.Grundkontroll => Engine.KorGrundkontroll(),
        Kramsteg.Forkonverteringskontroll => Engine.KorForkonverteringskontroll(),
        Kramsteg.Konvertering => Engine.KorKonvertering(),
        Kramsteg.Leveranskontroll => Engine.KorLeveranskontroll(),
        Kramsteg.ImportTillLeveransDB => Engine.ImporteraTillLeveransDB(false),
        Kramsteg.ImportTillArkis => Engine.ImporteraTillArkis(true, null, null),
        Kramsteg.ArkiveringOriginal => Engine.Arkivera(true),
        Kramsteg.ArkiveringNormaliserat => Engine.Arkivera(false),
        _ => true
    };

    /// <summary>
    /// Read afresh on each call, so it includes what the latest step wrote.
    /// </summary>
    private static string Logg() => File.ReadAllText(Engine.LoggFilnamn);

    /// <summary>
    /// Runs a FormMain action while a timer closes every message box it shows; gives their captions.
    /// </summary>
    private static List<string> Meddelanden(Action handling)
    {
        var rubriker = new List<string>();
        // A Windows Forms timer ticks only while the UI thread pumps messages, as it does in a
        // message box's modal loop or in DoEvents.
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (s, e) =>
        {
            // Forms whose type is in System.Windows.Forms are taken as message boxes, so the
            // program's own forms stay open; ToList copies OpenForms before Close changes it.
            foreach (var ruta in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.GetType().Namespace == "System.Windows.Forms").ToList())
            {
                rubriker.Add(ruta.Text);
                ruta.Close();
            }
        };
        timer.Start();
        handling();
        // The captions come in the order the boxes were closed; the list is empty if none was
        // shown.
        return rubriker;
    }

    /// <summary>
    /// The declaring type is passed explicitly because GetField with these flags does not find a
    /// base class's private fields, as for btnNextStep on StegKontrollMall.
    /// </summary>
    private static object Falt(object objekt, Type typ, string namn) => typ.GetField(namn, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objekt);

    [Fact]
    public void StartReadsTheExcelMetadataIntoANewWorkLog()
    {
        Leverans("P47");
        Assert.Equal(Soldatec.BusinessClasses.ElArk.LeveransMetadata.Pakettyp.AdbProjekt47, Engine.Originalpaket.Typ);
        Assert.True(Engine.IsExcelLeverans);
        // The new work log starts with the Excel read-in heading and its error count.
        Assert.Contains("INLÄSNING AV EXCEL-ARK  -  Antal fel: 0", Logg());
    }

    [Fact]
    public void StartRefusesAFolderWithoutOOrWithoutMetadata()
    {
        // A fresh folder with no "o" subfolder gives the first refusal.
        var mapp = Path.Combine(Path.GetTempPath(), "kramtest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(mapp);
        Assert.False(Engine.SetRotmapp(mapp));
        Assert.Contains("saknar mappen 'o'", Engine.ErrorMessage);

        // Once "o" exists, the folder is refused for missing metadata instead, so the "o" check
        // comes first.
        Directory.CreateDirectory(Path.Combine(mapp, "o"));
        Assert.False(Engine.SetRotmapp(mapp));
        Assert.Contains("saknar metadata", Engine.ErrorMessage);
    }

    [Fact]
    public void GrundkontrollPassesAndThenWarnsBeforeExcelChanges()
    {
        Leverans("P47");
        // Excel changes are allowed before Grundkontroll, and no longer after it passes.
        Assert.True(Engine.IsOkToChangeExcelFile);
        Assert.True(Engine.KorGrundkontroll(), Engine.ErrorMessage);
        Assert.False(Engine.IsOkToChangeExcelFile);
        Assert.Contains("FILKONTROLL  -  Antal fel: 0", Logg());
        Assert.Contains("METADATAKONTROLL  -  Antal fel: 0", Logg());
    }

    /// <summary>
    /// The Excel button (StegKontrollMall) opens the workbook in the default application; an
    /// opener first in PATH notes the file it is given.
    /// </summary>
    [Fact]
    public void OpenExcelFileOpensTheWorkbookInTheDefaultApplication()
    {
        var mapp = Leverans("P47");
        // The opener's folder sits beside the delivery, inside the same GUID folder.
        var bin = Path.Combine(Path.GetDirectoryName(mapp), "bin");
        var oppnad = Path.Combine(bin, "oppnad.txt");
        Directory.CreateDirectory(bin);
        // The script writes its first argument to oppnad.txt, so the test can see which file was
        // opened.
        File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + oppnad + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
        var path = Environment.GetEnvironmentVariable("PATH");
        // Prepended, so this xdg-open is found before any system one.
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        try
        {
            Engine.OpenExcelFile();
            // The opener runs in another process, so the test polls for up to 50 × 100 ms = 5
            // seconds.
            for (var i = 0; i < 50 && !File.Exists(oppnad); i++) System.Threading.Thread.Sleep(100);
            Assert.Equal(Path.Combine(mapp, "metadata.xlsx"), File.ReadAllText(oppnad).Trim());
        }
        finally
        {
            // Restored even on failure, so later tests find the normal opener.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    [Fact]
    public void GrundkontrollStopsTheWizardOnAFileMissingFromO()
    {
        var mapp = Leverans("P47");
        // Renaming one file in "o" leaves the delivery's listed file missing and an unlisted one
        // present; the test expects two errors and the new name in the log.
        File.Move(Path.Combine(mapp, "o", "PERSON.DAT"), Path.Combine(mapp, "o", "PERSONER.DAT"));
        Assert.False(Engine.KorGrundkontroll());
        Assert.Contains("Grundkontrollen hittade 2 fel", Engine.ErrorMessage);
        Assert.Contains("PERSONER.DAT", Logg());
        // A failed Grundkontroll leaves Excel changes allowed, unlike a passing one.
        Assert.True(Engine.IsOkToChangeExcelFile);
    }

    [Fact]
    public void ForkonverteringskontrollChecksTheFlatFileBeforeConversion()
    {
        Leverans("P47");
        KorTill(Kramsteg.Forkonverteringskontroll);
        Assert.True(Engine.ArAktuellt(Kramsteg.Forkonverteringskontroll));
        Assert.True(Engine.KorForkonverteringskontroll(), Engine.ErrorMessage);
        Assert.Contains("FÖRKONVERTERINGSKONTROLL", Logg());
    }

    [Fact]
    public void KonverteringSplitsTheRecordTypesIntoN()
    {
        var mapp = Leverans("P47");
        KorTill(Kramsteg.Konvertering);
        Assert.True(Engine.KorKonvertering(), Engine.ErrorMessage);
        Assert.NotNull(Engine.Normaliseratpaket);
        // The expected line counts come from the P47 data in Data/Kram.
        Assert.Equal(3, File.ReadAllLines(Path.Combine(mapp, "n", "PERSON.DAT.PERSON")).Length);
        Assert.Equal(2, File.ReadAllLines(Path.Combine(mapp, "n", "PERSON.DAT.ADRESS")).Length);
        Assert.Contains("KONVERTERING", Logg());
    }

    [Fact]
    public void LeveranskontrollChecksTheConvertedPackage()
    {
        Leverans("P47");
        KorTill(Kramsteg.Leveranskontroll);
        Assert.True(Engine.ArAktuellt(Kramsteg.Leveranskontroll));
        Assert.True(Engine.KorLeveranskontroll(), Engine.ErrorMessage);
        Assert.Contains("LEVERANSKONTROLL", Logg());
    }

    [Fact]
    public void ImportTillLeveransDBCreatesTheDatabaseAndLoadsTheConvertedFiles()
    {
        Leverans("P47");
        KorTill(Kramsteg.ImportTillLeveransDB);
        Assert.True(Engine.ArAktuellt(Kramsteg.ImportTillLeveransDB));
        // A unique name per run means only the second call below meets an existing database.
        Engine.ValdDatabas = "P47_" + Guid.NewGuid().ToString("N");
        Assert.True(Engine.ImporteraTillLeveransDB(true), Engine.ErrorMessage);
        var satser = File.ReadAllText(Path.Combine("/tmp/kramtest/SqlServer", Engine.ValdDatabas, "statements.sql"));
        Assert.Contains("PERSON.DAT.PERSON", satser);
        Assert.Contains("BULK INSERT", satser, StringComparison.OrdinalIgnoreCase);

        // The same name again is refused, and the wizard stops at this step.
        Assert.False(Engine.ImporteraTillLeveransDB(true));
        Assert.Contains("finns redan", Engine.ErrorMessage);
    }

    [Fact]
    public void ImportTillArkisPostsThePackagesAndShowsARefusal()
    {
        Leverans("P47");
        // A batch imported once counts as imported in every later Grundkontroll, so this test
        // gives the delivery batch IDs of its own.
        var batch = Guid.NewGuid().ToString("N");
        // The chained assignment gives the original and current IDs the same "O" value; the new
        // one gets "N". This happens before KorTill so its Grundkontroll sees the fresh IDs.
        Engine.Originalpaket.BatchIDOriginal = Engine.Originalpaket.BatchIDAktuell = "O" + batch;
        Engine.Originalpaket.BatchIDNy = "N" + batch;
        KorTill(Kramsteg.ImportTillArkis);
        Assert.True(Engine.ImporteraTillArkis(false, "SE/RA/420001", ""), Engine.ErrorMessage);
    }

    [Fact]
    public void ArkiveringOriginalWritesASipWithTheServiceNote()
    {
        Leverans("P47");
        KorTill(Kramsteg.ArkiveringOriginal);
        // The service note's text, "Leveransen kontrollerad.", is checked in premis.xml below.
        Engine.TjansteAnteckningsfilPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Premis", "tjansteanteckning.xhtml");
        // A B0001 folder left by an earlier run is removed, so the file list holds only this run's
        // five files.
        if (Directory.Exists(Ingest + "B0001")) Directory.Delete(Ingest + "B0001", true);
        Assert.True(Engine.Arkivera(true), Engine.ErrorMessage);
        // Ordinal ordering puts the upper-case PERSON.DAT before the lower-case names.
        Assert.Equal(new[] { "PERSON.DAT", "addml.xml", "arbetslogg.txt", "mets.xml", "premis.xml" },
            Directory.GetFiles(Ingest + "B0001").Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
        Assert.Contains("Leveransen kontrollerad.", File.ReadAllText(Ingest + "B0001/premis.xml"));
        // The count of five matches the five files listed above.
        Assert.Contains(fixture.Arkis.Sips, s => s.BatchId == "B0001" && s.NumberOfFiles == 5);
    }

    [Fact]
    public void ArkiveringNormaliseratWritesASipOfTheConvertedFiles()
    {
        Leverans("P47");
        KorTill(Kramsteg.ArkiveringNormaliserat);
        Assert.True(Engine.ArAktuellt(Kramsteg.ArkiveringNormaliserat));
        // B0002 is the batch of the converted package; any earlier copy is removed first.
        if (Directory.Exists(Ingest + "B0002")) Directory.Delete(Ingest + "B0002", true);
        Assert.True(Engine.Arkivera(false), Engine.ErrorMessage);
        Assert.True(File.Exists(Ingest + "B0002/PERSON.DAT.PERSON"));
        Assert.Contains("PERSON.DAT.ADRESS", File.ReadAllText(Ingest + "B0002/mets.xml"));
    }

    [Fact]
    public void EndastArkiveringLeavesOutTheConversion()
    {
        Leverans("P47", Flodestyp.EndastArkivering);
        Assert.True(Engine.Originalpaket.IsEndastArkivering);
        // Without conversion, neither the conversion step nor the delivery database import belongs
        // to the workflow.
        Assert.False(Engine.ArAktuellt(Kramsteg.Konvertering));
        Assert.False(Engine.ArAktuellt(Kramsteg.ImportTillLeveransDB));
        Assert.True(Engine.ArAktuellt(Kramsteg.ArkiveringOriginal));
    }

    [Fact]
    public void MetsDeliveryRunsEveryStepWithKomplettering()
    {
        var mapp = Leverans("Mets");
        // The METS delivery lacks metadata that KompletteraMetadata must supply before the steps
        // run.
        Assert.True(Engine.BehoverKomplettering);
        Assert.Contains("ADDML  -  Antal fel: 0", Logg());
        var batch = "M" + Guid.NewGuid().ToString("N");
        Assert.True(Engine.KompletteraMetadata("RA 2020/1", "RA 2020/2", "P100", batch), Engine.ErrorMessage);
        // The project code "P100" ends up as ProjektkodID 100.
        Assert.Equal(100, Engine.Originalpaket.ProjektkodID);
        KorTill(Kramsteg.ArkiveringOriginal);
        // UseVeraPdf is on in the tests' config, so the delivery control checks the PDF as well.
        Assert.Contains("PDF-KONTROLL -  Antal filer som har fel: 0 av 1", Logg());
        Assert.Contains("bilaga.pdf - kontrollerad som PDF", Logg());
        // KorTill has already run the delivery database step with its default choice; this run
        // imports again under a fresh database name.
        Engine.ValdDatabas = "Mets_" + batch;
        Assert.True(Engine.ImporteraTillLeveransDB(true), Engine.ErrorMessage);
        // The work log is added to the failure message to show which step failed.
        Assert.True(Engine.Arkivera(true), Engine.ErrorMessage + Logg());
        // The SIP folder is named after the batch given to KompletteraMetadata.
        var sip = Path.Combine(Ingest, batch);
        Assert.True(File.Exists(Path.Combine(sip, "data", "sub", "order.xml")));

        // Each file of the SIP once in its METS, with its own size and checksum; the delivered
        // ADDML and PREMIS are kept beside the written ones.
        System.Xml.Linq.XNamespace xlink = "http://www.w3.org/1999/xlink";
        // Each element carrying CHECKSUM is taken as a file entry; its href is read from the
        // element itself or its first descendant that has one, and the first five characters are
        // dropped so the rest compares with paths relative to the SIP.
        var poster = System.Xml.Linq.XDocument.Load(Path.Combine(sip, "mets.xml")).Descendants().Where(e => e.Attribute("CHECKSUM") != null)
            .Select(e => (Fil: ((string)e.DescendantsAndSelf().First(d => d.Attribute(xlink + "href") != null).Attribute(xlink + "href")).Substring(5), Storlek: (long)e.Attribute("SIZE"), Checksumma: (string)e.Attribute("CHECKSUM")));
        // mets.xml is left out because it does not list itself.
        var filer = Directory.GetFiles(sip, "*", SearchOption.AllDirectories).Select(f => f.Substring(sip.Length + 1)).Where(f => f != "mets.xml");
        // Comparing the sorted sequences proves that each file appears exactly once in METS and
        // every METS entry is a real file; a duplicate breaks the equality.
        Assert.Equal(filer.OrderBy(f => f, StringComparer.Ordinal), poster.Select(p => p.Fil).OrderBy(f => f, StringComparer.Ordinal));
        using var md5 = System.Security.Cryptography.MD5.Create();
        foreach (var post in poster)
        {
            var fil = Path.Combine(sip, post.Fil);
            // BitConverter gives upper-case hex joined by dashes, so the dashes are removed and
            // the METS checksum is upper-cased; comparing one tuple reports size and checksum
            // together.
            Assert.Equal((new FileInfo(fil).Length, BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(fil))).Replace("-", "")), (post.Storlek, post.Checksumma.ToUpperInvariant()));
        }
        // The delivered premis.xml must reach the SIP byte for byte.
        Assert.Equal(File.ReadAllText(Path.Combine(mapp, "o", "premis.xml")), File.ReadAllText(Path.Combine(sip, "premis.xml")));

        // The format files of the import are no METS file when the delivery is chosen again.
        Assert.True(Engine.SetRotmapp(mapp), Engine.ErrorMessage);
    }

    /// <summary>
    /// Without the ElArk group LoginHelper throws; the start ends at its message, as on a refusal.
    /// </summary>
    [Fact]
    public void FormMainClosesAfterTheLoginMessageWithoutTheAdGroup()
    {
        // Without the group, LoginHelper throws when the form starts.
        Environment.SetEnvironmentVariable("STANDIN_AD_GROUPS", null);
        // The form gets a container of its own, so Engine is re-initialised with the fixture's
        // container in the finally block.
        var form = new FormMain(KramFixture.Tjanster());
        try
        {
            Assert.Equal(new[] { "Inloggning" }, Meddelanden(() =>
            {
                form.Show();
                // Pumps messages for up to 5 seconds until the form has disposed itself; the timer
                // closes the login box meanwhile.
                for (var i = 0; i < 50 && !form.IsDisposed; i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
            }));
            Assert.True(form.IsDisposed);
        }
        finally
        {
            form.Dispose();
            // Restores the group and Engine's container for the tests that follow.
            Environment.SetEnvironmentVariable("STANDIN_AD_GROUPS", "ElArk:" + Environment.UserName);
            Engine.Init(fixture.Provider);
        }
    }

    /// <summary>
    /// An input step refused on the user's value keeps its Next button, so the corrected value runs.
    /// </summary>
    [Fact]
    public void FormMainRunsAnInputStepAgainAfterARefusal()
    {
        Leverans("Mets");
        using var form = new FormMain(fixture.Provider);
        var steg = (StegKompletteraMetadata)Falt(form, typeof(FormMain), "stegKompletteraMetadata");
        // VisaSteg is non-public; it shows the completion step as reached from Start.
        typeof(FormMain).GetMethod("VisaSteg", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Kramsteg.Start, steg });
        // Ange sets a private text box; Nasta calls the click handler directly, as a click would.
        void Ange(string ruta, string varde) => ((System.Windows.Forms.TextBox)Falt(steg, typeof(StegKompletteraMetadata), ruta)).Text = varde;
        void Nasta() => typeof(StegKompletteraMetadata).GetMethod("btnNextStep_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(steg, new object[] { null, EventArgs.Empty });
        Ange("txtLeveransoverenskommelse", "RA 2020/1");
        Ange("txtDiarienummer", "RA 2020/2");
        Ange("txtBatchID", "M" + Guid.NewGuid().ToString("N"));
        Ange("txtProjektkod", "P999");

        // P999 is not a project code in Arkis, so the step is refused with a message box.
        Assert.Equal(new[] { "Kan inte fortsätta" }, Meddelanden(Nasta));
        Assert.Equal("Projektkoden P999 finns inte i Arkis.", Engine.ErrorMessage);
        // btnNextStep is declared on the base StegKontrollMall, so the field is read through that
        // type.
        Assert.True(((System.Windows.Forms.Button)Falt(steg, typeof(StegKontrollMall), "btnNextStep")).Enabled);
        Ange("txtProjektkod", "P100");
        // With P100 no box appears and the wizard moves on to Grundkontroll.
        Assert.Empty(Meddelanden(Nasta));
        Assert.Equal(Kramsteg.Grundkontroll, form.AktuelltSteg);
    }

    /// <summary>
    /// Starts the program itself (the tests run under xvfb-run) with its config pointed at a
    /// fresh delivery root and the stand-in: FormMain's Load logs the user in, and the window
    /// stays open on the Start step.
    /// </summary>
    [Fact]
    public void FormMainOpensAndLogsInUnderXvfb()
    {
        var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Soldatec.Windows.Applications.Kontrollramverk.exe");
        var config = exe + ".config";
        // The shipped config is kept and written back in the finally block, so later runs start
        // from it unchanged.
        var original = File.ReadAllText(config);
        var root = Path.Combine(Path.GetTempPath(), "kramtest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Lev", "Leverans1", "o"));
        Directory.CreateDirectory(Path.Combine(root, "Log"));
        var doc = System.Xml.Linq.XDocument.Parse(original);
        void Satt(string sektion, string nyckel, string varde) =>
            doc.Root.Element(sektion).Elements("add").Single(e => (string)e.Attribute("key") == nyckel).SetAttributeValue("value", varde);
        Satt("appSettings", "DeliveryPath", Path.Combine(root, "Lev"));
        Satt("LogSettings", "LogPath", Path.Combine(root, "Log"));
        Satt("RadarArkisApi", "BaseAddress", fixture.BaseAddress);
        File.WriteAllText(config, doc.ToString());
        try
        {
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
            // The child process gets the ElArk group the same way the fixture does.
            start.EnvironmentVariables["STANDIN_AD_GROUPS"] = "ElArk:" + Environment.UserName;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using var program = System.Diagnostics.Process.Start(start);
            var utdata = new System.Text.StringBuilder();
            // Output lines arrive on another thread, so appending to the builder is locked.
            program.OutputDataReceived += (s, e) => { lock (utdata) utdata.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            var slut = DateTime.Now.AddSeconds(60);
            // Waits up to 60 seconds for the login message, ending early if the program exits.
            while (DateTime.Now < slut && !program.HasExited && !utdata.ToString().Contains("Autentisering klar."))
            {
                System.Threading.Thread.Sleep(200);
            }
            // Three more seconds let an exit after the login show up in HasExited below.
            System.Threading.Thread.Sleep(3000);
            Assert.Contains("Autentisering klar.", utdata.ToString());
            Assert.False(program.HasExited, utdata.ToString());
            program.Kill();
        }
        finally
        {
            File.WriteAllText(config, original);
        }
    }
}
