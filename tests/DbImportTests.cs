using System.Xml.Linq;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.DatabaseImport;
using Xunit;

namespace Kontroll.Tests
{
    /// <summary>
    /// The delivery database import against the SQL Server stand-in (stubs/SqlClient), whose
    /// server is a folder and which records the statements it receives per database.
    /// </summary>
    public class DbImportTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own root folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "dbimport-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        private DbImportSettings Settings()
        {
            Directory.CreateDirectory(Path.Combine(root, "server"));
            Directory.CreateDirectory(Path.Combine(root, "format"));
            var leverans = Path.Combine(root, "leverans");
            var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "DbImport", "leverans");
            foreach (var fil in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                // Keeps the path relative to the sample folder; the +1 skips its separator. So
                // Data/DbImport/leverans/data/orter.txt lands at root/leverans/data/orter.txt.
                var mal = Path.Combine(leverans, fil.Substring(data.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(mal));
                File.Copy(fil, mal);
            }
            return new DbImportSettings
            {
                ConnectionString = "Data Source=" + Path.Combine(root, "server") + ";database=master;",
                DatabaseName = "Leverans_1",
                RootFolder = root,
                // The server is this machine: the share is another spelling of the same folder.
                RootShare = Path.Combine(Path.GetDirectoryName(root), ".", Path.GetFileName(root)),
                FormatFileFolder = Path.Combine(root, "format"),
                DataFileFolder = leverans,
                ImportCommandTimeout = 600
            };
        }

        private static Paket Leverans()
        {
            // Two flat files: tab-separated iso-8859-1 personer.txt with CR+LF, and fixed-width
            // utf-8 orter.txt with LF in the subfolder data.
            var paket = new Paket(PaketMetadatatyp.MetsEardMedAddml) { Typ = Pakettyp.Adb2012 };
            AddFlatfil(paket, new NyFlatfil { Paket = paket, Filnamn = "personer.txt", Filformat = "separated", Teckenuppsattning = "iso-8859-1", Postslutsmarkor = "CR+LF", Separationstecken = "\t", Postnamn = "person" },
                new NyttFalt { Namn = "id", Datatyp = "integer", Langd = 5 },
                new NyttFalt { Namn = "namn", Datatyp = "string", Langd = 20 },
                new NyttFalt { Namn = "belopp", Datatyp = "float", Langd = 10 });
            AddFlatfil(paket, new NyFlatfil { Paket = paket, Sokvag = "data", Filnamn = "orter.txt", Filformat = "fixed", Teckenuppsattning = "utf-8", Postslutsmarkor = "LF", Postnamn = "ort" },
                new NyttFalt { Namn = "postnr", Datatyp = "string", Langd = 5 },
                new NyttFalt { Namn = "ort", Datatyp = "string", Langd = 10 });
            return paket;
        }

        /// <summary>
        /// Gives the file a new record type named after its Postnamn, registers that type with the
        /// package and adds the fields to it in order.
        /// </summary>
        private static void AddFlatfil(Paket paket, NyFlatfil flatfil, params NyttFalt[] falt)
        {
            paket.AddFil(flatfil);
            flatfil.Posttyp = new NyPosttyp(paket) { Namn = flatfil.Postnamn };
            paket.Posttyps.Add(flatfil.Posttyp);
            foreach (var f in falt)
                flatfil.Posttyp.NyaFalt.Add(f);
        }

        [Fact]
        public void CreatesTheDatabaseAndImportsTheFlatFiles()
        {
            var settings = Settings();
            var import = new DbImport();

            Assert.True(import.SkapaDatabas(settings));
            Assert.True(import.ImporteraTextfilerTillDatabas(settings, Leverans()));

            var share = settings.RootShare;
            // This file holds only statements sent over a connection to Leverans_1. CREATE
            // DATABASE went through master and is recorded in master's folder instead.
            var skickat = File.ReadAllText(Path.Combine(root, "server", "Leverans_1", "statements.sql"))
                .Split(new[] { "\nGO\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[]
            {
                "CREATE TABLE [personer.txt] ([id] bigint, [namn] nvarchar(20), [belopp] nvarchar(10)) ",
                $"BULK INSERT [personer.txt] FROM '{share}/leverans/personer.txt' WITH (CODEPAGE ='ACP', FORMATFILE = '{share}/format/personer.txt.xml')",
                "update [personer.txt] set [belopp] = replace([belopp],',','.')",
                "alter table [personer.txt] alter column [belopp] float",
                "CREATE TABLE [orter.txt] ([postnr] nvarchar(10), [ort] nvarchar(20)) ",
                $"BULK INSERT [orter.txt] FROM '{share}/leverans/data/orter.txt' WITH (CODEPAGE ='65001', FORMATFILE = '{share}/format/orter.txt.xml')",
            }, skickat);

            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            var personer = XDocument.Load(Path.Combine(root, "format", "personer.txt.xml")).Descendants().Where(e => e.Name.LocalName == "FIELD")
                .Select(e => (string)e.Attribute("ID") + " " + (string)e.Attribute(xsi + "type") + " " + (string)e.Attribute("TERMINATOR") + " " + (string)e.Attribute("MAX_LENGTH"));
            // Separated fields end with the tab, the last one with the CR+LF record end.
            // MAX_LENGTH is the field's length.
            Assert.Equal(new[] { @"id CharTerm \t 5", @"namn CharTerm \t 20", @"belopp CharTerm \r\n 10" }, personer);
            var orter = XDocument.Load(Path.Combine(root, "format", "orter.txt.xml")).Descendants().Where(e => e.Name.LocalName == "FIELD")
                .Select(e => (string)e.Attribute("ID") + " " + (string)e.Attribute(xsi + "type") + " " + (string)e.Attribute("TERMINATOR"));
            // Fixed fields have no terminator. An extra TerminatorField consumes the LF record
            // end.
            Assert.Equal(new[] { "postnr CharFixed ", "ort CharFixed ", @"TerminatorField CharTerm \n" }, orter);

            // an old separated file whose description ends with a level-2 field (not a column)
            var paket = new Paket(PaketMetadatatyp.Excel) { Typ = Pakettyp.Adb2012 };
            var gammal = new GammalFlatfil { Paket = paket, Filnamn = "g.txt", Filformat = "separated", Separationstecken = ";", Postslutsmarkor = "LF" };
            var posttyp = new GammalPosttyp { Namn = "g", Paket = paket, Flatfil = gammal };
            gammal.GamlaPosttyper.Add(posttyp);
            posttyp.GamlaFalt.Add(new GammaltFalt { Namn = "id", Datatyp = "integer", Langd = 3 });
            posttyp.GamlaFalt.Add(new GammaltFalt { Namn = "del", Datatyp = "string", Langd = 2, Niva = 2 });
            // The level-2 field del is not a column, so id is the last column and takes the record
            // end \n instead of ';'.
            Assert.Contains(@"<FIELD ID=""id"" xsi:type=""CharTerm"" TERMINATOR=""\n""", DbImport.SkapaFormatfil(gammal, false, false, false));
        }

        [Fact]
        public void ImportsIntoTheNewDatabaseWhereverTheConnectionStringNamesIt()
        {
            var settings = Settings();
            var server = Path.Combine(root, "server");
            // The database name sits under three spellings and positions. Each import must still
            // land in its own new database.
            foreach (var (databas, connectionString) in new[] { ("Leverans_2", "Data Source=" + server + ";database=master"), ("Leverans_3", "Data Source=" + server + ";Database=master;"), ("Leverans_4", "Initial Catalog=master;Data Source=" + server) })
            {
                settings.ConnectionString = connectionString;
                settings.DatabaseName = databas;
                Assert.True(new DbImport().SkapaDatabas(settings));
                Assert.True(new DbImport().ImporteraTextfilerTillDatabas(settings, Leverans()));
                // Six GO lines mean six statements, as in the first test.
                Assert.Equal(6, File.ReadAllLines(Path.Combine(server, databas, "statements.sql")).Count(l => l == "GO"));
            }
        }

        [Fact]
        public void AnExistingDatabaseIsRefused()
        {
            var settings = Settings();
            // Creates Leverans_1 once, so the second call meets an existing database.
            new DbImport().SkapaDatabas(settings);

            var fel = Assert.Throws<DatabaseImportException>(() => new DbImport().SkapaDatabas(settings));
            Assert.Contains("finns redan", fel.Message);
        }
    }
}
