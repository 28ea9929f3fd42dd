/*
 * Tests the folder check, the checksum comparison and the XML check on copies of the Leverans and
 * Xml test data. Grundkontroll matches the files on disk against the package metadata, reports
 * missing, extra and wrongly sized files, and fills in checksums only when it finds no file
 * errors. Checksummekontroll then compares stored checksums with the files, and XmlKontroll
 * validates the XML files and counts cases, documents and attachments.
 */
using System.IO.Abstractions;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll;
using Xunit;
using static Kontroll.Tests.KontrollLeveranser;

namespace Kontroll.Tests
{
    public class KontrollTests
    {
        [Fact]
        public void GrundkontrollFindsMissingExtraAndWrongSizedFiles()
        {
            string root = Kopia("Leverans");
            var paket = Leverans();
            // The metadata says 30 bytes but the file on disk has 29.
            paket.AllaFiler.Single(f => f.Filnamn == "belopp.csv").Storlek = 30;
            NyFil<Fil>(paket, null, "saknas.txt", "text", "UTF-8", 1);

            // The root is given with a trailing "/", and the files are still matched.
            // FilesToIgnore is empty, so extra.txt is reported as a file outside the metadata.
            Paketlogg logg = NyGrundkontroll().KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = root + "/" });

            Assert.Equal(new[] { "saknas.txt" }, logg.FilerIMetadataEjIMapp);
            Assert.Equal(new[] { "extra.txt" }, logg.FilerIMappEjIMetadata);
            var storlekFel = Assert.Single(logg.FilstorlekFel);
            // The relative name uses a backslash separator and includes the subfolder.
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

            // With extra.txt ignored and the sizes correct, no errors are found, so checksums are
            // generated.
            Assert.Equal(0, logg.AntalFel);
            var belopp = paket.AllaFiler.Single(f => f.Filnamn == "belopp.csv");
            // A fixed MD5 checksum of the copied belopp.csv, written as 32 lowercase hex digits.
            Assert.Equal("36d1f89a04891b3845462379c5176c93", belopp.Checksumma);
            Assert.Equal("MD5", belopp.ChecksummaTyp);

            var kontroll = new Checksummekontroll(new FileSystem());
            var fel = new List<ChecksummaFel>();
            // Comparing the checksums just generated with the same files passes and adds nothing
            // to fel. The join below shows that fel holds only the three later entries.
            Assert.True(kontroll.KontrolleraChecksummor(paket.AllaFiler, root, fel));

            paket.AllaFiler.Single(f => f.Filnamn == "personer.txt").Checksumma = "00";
            belopp.Checksumma = null;
            NyFil<Fil>(paket, "sub", "saknas.txt", "text", "UTF-8", 1);
            Assert.False(kontroll.KontrolleraChecksummor(paket.AllaFiler, root, fel));
            // The entries follow the order of AllaFiler: a wrong checksum is an error, a missing
            // checksum is a warning, and a listed file that is not on disk is an error.
            Assert.Equal("Fel Varning Fel", string.Join(" ", fel.Select(f => f.Avvikelsetyp)));
            Assert.StartsWith("personer.txt har checksumma ", fel[0].Meddelande);
            Assert.Equal(@"sub\saknas.txt finns inte på disk.", fel[2].Meddelande);
        }

        [Fact]
        public void XmlKontrollValidatesXmlAndCountsAttachments()
        {
            string root = Kopia("Xml");
            var paket = XmlPaket(root);
            NyFil<Fil>(paket, "bilagor", "a.pdf", "pdf", null, 9);
            // Checksums are switched off here, so the folder check only matches files and sets
            // their paths.
            NyGrundkontroll().KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = root, ShouldGenerateChecksums = false });
            // metadata without a size still has the file checked
            paket.AllaFiler.Single(f => f.Filnamn == "ok.xml").Storlek = null;

            var kontroll = new XmlKontroll { AntalInformationsenheter = 1000, UpdateProgress = v => { } };
            kontroll.Kontrollera(paket);

            int Fel(string namn) => kontroll.XmlFilsloggar.Single(l => l.Fil.Filnamn == namn).XmlErrorCount;
            // Schema files get logs too. ok.xml, erms.xml and arende.xsd have no errors, while
            // fel.xml has at least one.
            Assert.Equal((0, 0, 0), (Fel("ok.xml"), Fel("erms.xml"), Fel("arende.xsd")));
            Assert.True(Fel("fel.xml") > 0);
            var erms = kontroll.XmlFilsloggar.Single(l => l.Fil.Filnamn == "erms.xml");
            // erms.xml refers to an attachment that is not in the folder, and it is listed with
            // its relative path.
            Assert.Equal(new[] { "bilagor/saknas.pdf" }, erms.SaknadeBilagor);
            Assert.Equal((1, 2), (kontroll.AntalArenden, kontroll.AntalHandlingar));
            // a.pdf in bilagor is counted as an attachment, so it is not among the files that are
            // not attachments.
            Assert.DoesNotContain(kontroll.FilerSomInteÄrBilagor, f => f.Filnamn == "a.pdf");
            Assert.True(kontroll.FinnsFel);
        }
    }
}
