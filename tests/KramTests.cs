using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Soldatec.Windows.Applications.Kontrollramverk;
using Xunit;

namespace Kontroll.Tests;

/// <summary>
/// Builds the program's own DI container, starts the Arkis stand-in in-process and logs in
/// through LoginHelper, as FormMain does before the wizard starts.
/// </summary>
public sealed class KramFixture : IDisposable
{
    public ArkisApi.ArkisApiServer Arkis { get; }

    public KramFixture()
    {
        var baseDir = AppDomain.CurrentDomain.BaseDirectory;
        // The in-process Arkis stand-in uses System.Web, and on Mono its first request switches
        // ConfigurationManager over to web configuration; the client configuration is put back
        // after that request below.
        var configSystemField = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        var configSystem = configSystemField.GetValue(null);
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        var baseAddress = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        Arkis = new ArkisApi.ArkisApiServer(baseAddress, Path.Combine(baseDir, "arkis-data.json"));
        Arkis.Start();
        Directory.CreateDirectory("/tmp/kramtest/SqlServer");

        var program = typeof(Engine).Assembly.GetType("Soldatec.Windows.Applications.Kontrollramverk.Program");
        var services = new ServiceCollection();
        program.GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { services });
        var provider = services.BuildServiceProvider();
        program.GetProperty("ServiceProvider").SetValue(null, provider);
        Engine.Init(provider);

        // InitializeClient sends the entry assembly's version, and the test host's AppDomain has no
        // entry assembly, so the test logs the client in the same way itself, at the stand-in's
        // free port.
        var http = new System.Net.Http.HttpClient { BaseAddress = new Uri(baseAddress) };
        var token = http.PostAsync("auth/login", new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["username"] = Soldatec.Configuration.Reader.GetString("RadarArkisApi", "Username"),
            ["password"] = Soldatec.Configuration.Reader.GetString("RadarArkisApi", "Password"),
            ["appVersion"] = "test"
        })).Result.Content.ReadAsStringAsync().Result;
        configSystemField.SetValue(null, configSystem);
        http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        var client = provider.GetService<Soldatec.Radar.Arkis.Client.IRadarArkisClient>();
        client.GetType().GetProperty("ApiClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, http);
        Environment.SetEnvironmentVariable("STANDIN_AD_GROUPS", "ElArk:" + Environment.UserName);
        LogIn();
    }

    public static bool LogIn() => (bool)typeof(LoginHelper).GetMethod("LogIn", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

    public void Dispose() => Arkis.Stop();
}

[CollectionDefinition("Kram")]
public class KramCollection : ICollectionFixture<KramFixture> { }

[Collection("Kram")]
public class KramTests(KramFixture fixture)
{
    /// <summary>
    /// Copies a delivery from tests/Data/Kram to a fresh folder, since the steps write into it,
    /// and chooses it as FormMain's Start step does.
    /// </summary>
    private static string Leverans(string namn, Flodestyp flode = Flodestyp.KontrollKonverteringArkivering)
    {
        var kalla = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Kram", namn);
        var mapp = Path.Combine(Path.GetTempPath(), "kramtest-" + Guid.NewGuid().ToString("N"), namn);
        foreach (var fil in Directory.GetFiles(kalla, "*", SearchOption.AllDirectories))
        {
            var till = Path.Combine(mapp, fil.Substring(kalla.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(till));
            File.Copy(fil, till);
        }
        Engine.Flode = flode;
        Assert.True(Engine.SetRotmapp(mapp), Engine.ErrorMessage);
        return mapp;
    }

    private static string Logg() => File.ReadAllText(Engine.LoggFilnamn);

    [Fact]
    public void P47_all_steps_through_archiving()
    {
        var mapp = Leverans("P47");
        Assert.True(Engine.IsExcelLeverans);
        Assert.True(Engine.KorGrundkontroll(), Engine.ErrorMessage + Logg());
        Assert.True(Engine.ArAktuellt(Kramsteg.Forkonverteringskontroll));
        Assert.True(Engine.KorForkonverteringskontroll(), Engine.ErrorMessage + Logg());
        Assert.True(Engine.KorKonvertering(), Engine.ErrorMessage + Logg());
        Assert.True(Engine.KorLeveranskontroll(), Engine.ErrorMessage + Logg());
        Engine.ValdDatabas = "P47_" + Guid.NewGuid().ToString("N");
        Assert.True(Engine.ArAktuellt(Kramsteg.ImportTillLeveransDB));
        Assert.True(Engine.ImporteraTillLeveransDB(true), Engine.ErrorMessage);
        Assert.True(Engine.ImporteraTillArkis(false, "SE/RA/420001", ""), Engine.ErrorMessage);
        Assert.True(Engine.Arkivera(true), Engine.ErrorMessage);
        Assert.True(Engine.ArAktuellt(Kramsteg.ArkiveringNormaliserat));
        Assert.True(Engine.Arkivera(false), Engine.ErrorMessage);
    }
}
