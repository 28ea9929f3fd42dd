using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using ArkisApi;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Radar.Arkis.Client;
using Soldatec.Radar.Arkis.SharedModels;
using Xunit;

namespace Kontroll.Tests
{
    /// <summary>
    /// Runs the Arkis API stand-in on a free loopback port and one client, initialized the way the
    /// program does, in an AppDomain whose config file has RadarArkisApi/BaseAddress pointing at it
    /// (the config of a running AppDomain cannot be changed under Mono, and another run may hold
    /// any fixed port).
    /// </summary>
    public class ArkisFixture : IDisposable
    {
        public AppDomain Domain { get; }
        private readonly string configFile;

        public ArkisFixture()
        {
            // Port 0 lets the system pick a free port. The listener is stopped right after reading
            // it, so the server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";

            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            // Single throws unless the RadarArkisApi section holds exactly one add element with
            // key BaseAddress.
            config.Root.Element("RadarArkisApi").Elements("add").Single(e => (string)e.Attribute("key") == "BaseAddress").SetAttributeValue("value", prefix);
            // The file name carries the port, so runs on different ports write different files.
            configFile = Path.Combine(Path.GetTempPath(), "arkis-tests-" + port + ".config");
            config.Save(configFile);

            // ApplicationBase is the test output folder, so the new domain loads the same
            // assemblies and finds arkis-data.json.
            Domain = AppDomain.CreateDomain("Arkis", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            // Read back by ArkisDomain.StartServer inside the new domain.
            Domain.SetData("prefix", prefix);
            // Runs in the new domain, so Server and Client are set in that domain's statics and
            // stay null in this one.
            Run(ArkisDomain.Start);
        }

        /// <summary>Runs a test body inside the AppDomain; its failure comes back as text.</summary>
        public void Run(Action body) => Domain.DoCallBack(new Runner { Body = body }.Invoke);

        /// <summary>
        /// Serializable so DoCallBack can carry the Runner, with its Body, into the other domain.
        /// </summary>
        [Serializable]
        private class Runner
        {
            public Action Body;

            public void Invoke()
            {
                try
                {
                    Body();
                }
                catch (Exception ex)
                {
                    // Only the message text comes back across the domain boundary, carried by a
                    // plain Exception, so a failure arrives even when its own exception type can't
                    // cross.
                    throw new Exception(ex.ToString());
                }
            }
        }

        public void Dispose()
        {
            // The server lives in the other domain, so it has to be stopped there.
            Run(() => ArkisDomain.Server.Stop());
            File.Delete(configFile);
        }
    }

    /// <summary>State inside the fixture's AppDomain.</summary>
    public static class ArkisDomain
    {
        /// <summary>
        /// Static fields are kept per AppDomain. Only the fixture's domain ever assigns these.
        /// </summary>
        public static ArkisApiServer Server;
        public static RadarArkisClient Client;

        public static void Start()
        {
            StartServer();
            Client = new RadarArkisClient();
            // After this call the client is authorized, which LogsInAndGetsUser checks first.
            Client.InitializeClient();
        }

        public static void StartServer()
        {
            // Called again by a test to restart the server with a fresh instance on the same
            // prefix.
            Server = new ArkisApiServer((string)AppDomain.CurrentDomain.GetData("prefix"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "arkis-data.json"));
            Server.Start();
        }
    }

    /// <summary>
    /// One fixture serves every test in this class, so they share one server, one client and
    /// whatever each has posted.
    /// </summary>
    public class ArkisTests : IClassFixture<ArkisFixture>
    {
        private readonly ArkisFixture fixture;

        public ArkisTests(ArkisFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void LogsInAndGetsUser() => fixture.Run(() =>
        {
            Assert.True(ArkisDomain.Client.IsAuthorized);
            Anvandare anvandare = ArkisDomain.Client.GetAnvändare("kontroll").Result;
            // Id and name come from arkis-data.json.
            Assert.Equal(new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301"), anvandare.Id);
            Assert.Equal("Kontroll Användare", anvandare.Name);
            // An unknown user gives null rather than an exception.
            Assert.Null(ArkisDomain.Client.GetAnvändare("okand").Result);
        });

        [Fact]
        public void BatchIsImportedOnlyAfterItsBundleIsPosted() => fixture.Run(() =>
        {
            // The bundle's reference code SE/RA/420001 is accepted by the server, unlike
            // SE/RA/999999 in the next test.
            var paket = new Paket(PaketMetadatatyp.Excel) { BatchIDAktuell = "B-2026-1", Projektkod = "P100", ProjektkodID = 100 };
            paket.AddFil(new Fil());
            var bundle = new ImportBundle
            {
                Originalpaket = PaketConverter.CreateArkispaket(paket),
                ReferenskodSystem = "SE/RA/420001",
                ReferenskodAccession = "1",
                AgentId = Guid.NewGuid()
            };

            // The batch reads as imported only after the bundle is posted, not before.
            Assert.False(ArkisDomain.Client.CheckIfBatchIsImported("B-2026-1").Result);
            Assert.True(ArkisDomain.Client.PostImportBundle(bundle).Result.IsOk);
            Assert.True(ArkisDomain.Client.CheckIfBatchIsImported("B-2026-1").Result);
        });

        [Fact]
        public void ImportWithUnknownReferenskodGivesItsMessage() => fixture.Run(() =>
        {
            var bundle = new ImportBundle { Originalpaket = new Arkispaket { BatchID = "B-2026-2" }, ReferenskodSystem = "SE/RA/999999" };
            ApiResult result = ArkisDomain.Client.PostImportBundle(bundle).Result;
            Assert.False(result.IsOk);
            // The server's message is handed through to ApiResult.ErrorMessage.
            Assert.StartsWith("Hoppsan! Den referenskoden finns inte i Arkis.", result.ErrorMessage);
            // A refused import leaves the batch unimported.
            Assert.False(ArkisDomain.Client.CheckIfBatchIsImported("B-2026-2").Result);
        });

        [Fact]
        public void PostsSipCreated() => fixture.Run(() =>
        {
            var sip = new SipInfo { BatchId = "B-2026-3", Result = new EventResult { Code = 0, Message = "OK" }, NumberOfFiles = 2, SizeOfDirectory = 1234, InteractiveUser = "kontroll" };
            Assert.True(ArkisDomain.Client.PostSipCreated(sip).Result.IsOk);
            // The test runs in the server's domain, so it can read the server's Sips list
            // directly.
            Assert.Contains(ArkisDomain.Server.Sips, s => s.BatchId == "B-2026-3" && s.NumberOfFiles == 2 && s.SizeOfDirectory == 1234);
        });

        [Fact]
        public void GetsProjektInfoAndLogsInAgainAfter401() => fixture.Run(() =>
        {
            // A restarted server knows no earlier token, so the next call gets 401.
            ArkisDomain.Server.Stop();
            ArkisDomain.StartServer();

            // This call first gets 401, then succeeds after a new login, which the next three
            // asserts show.
            ProjektInfo info = ArkisDomain.Client.GetProjektInfo("P100").Result;
            Assert.Equal(100, info.ProjektkodId);
            Assert.Equal(10, info.ProjektgruppId);
            Assert.True(ArkisDomain.Client.IsAuthorized);

            // A server that keeps answering 401 while logins succeed gets one retry per call.
            ArkisDomain.Server.RejectTokens = true;
            try
            {
                // Each call ends in null, false or a result that is not OK. Svar fails the test if
                // any call gives no answer within 10 s.
                Assert.Null(Svar(ArkisDomain.Client.GetAnvändare("kontroll")));
                Assert.Null(Svar(ArkisDomain.Client.GetProjektInfo("P100")));
                Assert.False(Svar(ArkisDomain.Client.CheckIfBatchIsImported("B-2026-1")));
                Assert.False(Svar(ArkisDomain.Client.PostImportBundle(new ImportBundle { Originalpaket = new Arkispaket { BatchID = "B-2026-4" }, ReferenskodSystem = "SE/RA/420001" })).IsOk);
                Assert.False(Svar(ArkisDomain.Client.PostSipCreated(new SipInfo { BatchId = "B-2026-4" })).IsOk);
            }
            finally
            {
                ArkisDomain.Server.RejectTokens = false;
            }
        });

        private static T Svar<T>(Task<T> task)
        {
            // A bounded wait makes a client that keeps retrying fail the test instead of hanging
            // it.
            Assert.True(task.Wait(TimeSpan.FromSeconds(10)), "Inget svar inom 10 s");
            return task.Result;
        }
    }
}
