using System.IO.Abstractions;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll;
using Xunit;
using static Kontroll.Tests.KontrollLeveranser;

namespace Kontroll.Tests
{
    public class KontrollTests
    {
        private static Grundkontroll NyGrundkontroll()
        {
            var fs = new FileSystem();
            return new Grundkontroll(fs, new Checksummekontroll(fs));
        }

        [Fact]
        public void GrundkontrollFindsMissingExtraAndWrongSizedFiles()
        {
            string root = Kopia("Leverans");
            var paket = Leverans();
            paket.AllaFiler.Single(f => f.Filnamn == "belopp.csv").Storlek = 30;
            NyFil<Fil>(paket, null, "saknas.txt", "text", "UTF-8", 1);

            Paketlogg logg = NyGrundkontroll().KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = root + "/" });

            Assert.Equal(new[] { "saknas.txt" }, logg.FilerIMetadataEjIMapp);
            Assert.Equal(new[] { "extra.txt" }, logg.FilerIMappEjIMetadata);
            var storlekFel = Assert.Single(logg.FilstorlekFel);
            Assert.Equal(@"sub\belopp.csv", storlekFel.Fil.FilnamnMedSokvag);
            Assert.Equal(29, storlekFel.VerkligStorlek);
            // the file in the subfolder is matched and gets a real path
            Assert.True(File.Exists(storlekFel.Fil.FilnamnMedTotalSokvag));
            // with file errors no checksums are generated
            Assert.All(paket.AllaFiler, f => Assert.Null(f.Checksumma));
        }

        [Fact]
        public void GrundkontrollGeneratesChecksumsAndChecksummekontrollComparesThem()
        {
            string root = Kopia("Leverans");
            var paket = Leverans();
            var input = new GrundkontrollInput { RootPath = root, FilesToIgnore = { "extra.txt" } };

            Paketlogg logg = NyGrundkontroll().KontrolleraMappOchFiler(paket, input);

            Assert.Equal(0, logg.AntalFel);
            var belopp = paket.AllaFiler.Single(f => f.Filnamn == "belopp.csv");
            Assert.Equal("36d1f89a04891b3845462379c5176c93", belopp.Checksumma);
            Assert.Equal("MD5", belopp.ChecksummaTyp);

            var kontroll = new Checksummekontroll(new FileSystem());
            var fel = new List<ChecksummaFel>();
            Assert.True(kontroll.KontrolleraChecksummor(paket.AllaFiler, root, fel));

            paket.AllaFiler.Single(f => f.Filnamn == "personer.txt").Checksumma = "00";
            belopp.Checksumma = null;
            NyFil<Fil>(paket, "sub", "saknas.txt", "text", "UTF-8", 1);
            Assert.False(kontroll.KontrolleraChecksummor(paket.AllaFiler, root, fel));
            Assert.Equal("Fel Varning Fel", string.Join(" ", fel.Select(f => f.Avvikelsetyp)));
            Assert.StartsWith("personer.txt har checksumma ", fel[0].Meddelande);
            Assert.Equal(@"sub\saknas.txt finns inte på disk.", fel[2].Meddelande);
        }

        [Fact]
        public void XmlKontrollValidatesXmlAgainstItsLocalSchema()
        {
            string root = Kopia("Xml");
            var paket = new Paket(PaketMetadatatyp.Excel) { Typ = Pakettyp.Xml2012 };
            NyFil<XmlFil>(paket, null, "ok.xml", "xml", "UTF-8", 175);
            NyFil<XmlFil>(paket, null, "fel.xml", "xml", "UTF-8", 173);
            NyFil<Fil>(paket, null, "arende.xsd", "xsd", "UTF-8", 254);
            NyGrundkontroll().KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = root, ShouldGenerateChecksums = false });

            var kontroll = new XmlKontroll { AntalInformationsenheter = 1000, UpdateProgress = v => { } };
            kontroll.Kontrollera(paket);

            Assert.Equal(0, kontroll.XmlFilsloggar.Single(l => l.Fil.Filnamn == "ok.xml").XmlErrorCount);
            Assert.True(kontroll.XmlFilsloggar.Single(l => l.Fil.Filnamn == "fel.xml").XmlErrorCount > 0);
            Assert.Equal(0, kontroll.XmlFilsloggar.Single(l => l.Fil.Filnamn == "arende.xsd").XmlErrorCount);
            Assert.True(kontroll.FinnsFel);
        }
    }
}
