/*
 * Tests how ArbetsloggWriter formats a work log. Every test writes into a temporary file tied to
 * the delivery folder "/leveranser/L1", then reads the file back line by line and checks lines in
 * it. The first test feeds the writer hand-made results for metadata import, checksums and a METS
 * mismatch. The other two first run the real controls on package copies from KontrollLeveranser:
 * Grundkontroll, Flatfilskontroll and Flatfilskonverterare in one, XmlKontroll and
 * PdfKontrollService in the other. Those controls' logs, together with a metadata validation log,
 * then go to the writer.
 */
using System.IO.Abstractions;
using System.Text;
using Codeuctivity;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;
using Soldatec.Kram.Arbetslogg;
using Soldatec.Kram.Kontroll;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Kram.Kontroll.Pdf;
using Soldatec.Text.Flatfiler.Konvertering;
using Xunit;
using static Kontroll.Tests.KontrollLeveranser;

namespace Kontroll.Tests
{
    public class ArbetsloggTests
    {
        /// <summary>
        /// A GUID is drawn for each test-class instance, and xUnit makes one instance per test, so
        /// every test writes to a file of its own.
        /// </summary>
        private readonly string loggfil = Path.Combine(Path.GetTempPath(), "arbetslogg-" + Guid.NewGuid().ToString("N") + ".txt");

        /// <summary>
        /// Each call builds a fresh writer on the same file. The folder passed here comes back as
        /// the log's "Leveransmapp" line.
        /// </summary>
        private ArbetsloggWriter Writer() => new ArbetsloggWriter(new FileSystem(), Teckenanalysinstallningar, loggfil, "utf-8", "/leveranser/L1");

        /// <summary>
        /// Lines are trimmed so the assertions compare text without surrounding spaces.
        /// </summary>
        private string[] Rader() => File.ReadAllLines(loggfil, Encoding.UTF8).Select(r => r.Trim()).ToArray();

        /// <summary>
        /// Runs metadata validation with file type settings loaded from the config files in the
        /// test output folder, with isRalf set, and hands its package log on to the writer.
        /// </summary>
        private static MetadataPaketlogg Metadatalogg(Paket paket)
        {
            var validering = new MetadataValidering(null, FilTypsVersionSettings.LoadFromConfigurationFiles(AppDomain.CurrentDomain.BaseDirectory));
            validering.ValideraPaket(paket, isRalf: true);
            return validering.Paketlogg;
        }

        [Fact]
        public void InlasningChecksummorOchMetsMismatch()
        {
            var writer = Writer();
            // One ADDML import error gives a section with "Antal fel: 1". The empty METS list
            // gives "Inläsningen lyckades.".
            writer.SkrivUtMetadataInlasning("ADDML", new[] { "Rad 3: fel" });
            writer.SkrivUtMetadataInlasning("METS", new string[0]);
            // The first checksum error uses the default deviation type, the second is a warning.
            // The assertions below show the two markers they get.
            writer.SkrivUtChecksummekontroll(new[] { new ChecksummaFel("a.txt har fel checksumma"), new ChecksummaFel("b.txt saknar checksumma", Avvikelsetyp.Varning) });
            writer.SkrivMetsMetadataMismatch(new[] { "c.txt" }, null, "ADDML", allMustMatch: false);

            string[] rader = Rader();
            // Index 1: the delivery folder line comes right after the log's first line.
            Assert.Equal("Leveransmapp: /leveranser/L1", rader[1]);
            // Several sections written into one file still give a single GRUNDKONTROLL heading.
            Assert.Equal(1, rader.Count(r => r == "GRUNDKONTROLL"));
            Assert.Contains("INLÄSNING AV ADDML  -  Antal fel: 1", rader);
            // Errors end in (***n***) and warnings in (###n###). Each kind is numbered on its own,
            // so a.txt and b.txt both carry 1.
            Assert.Contains("Rad 3: fel     (***1***)", rader);
            Assert.Contains("Inläsningen lyckades.", rader);
            Assert.Contains("a.txt har fel checksumma     (***1***)", rader);
            Assert.Contains("b.txt saknar checksumma     (###1###)", rader);
            // With allMustMatch false, the mismatch is counted as a warning, as the count and the
            // ### marker of c.txt show.
            Assert.Contains("Följande filer finns i METS men inte i ADDML - Antal varningar: 1", rader);
            // The mismatch block is written last, so its file name is the log's final line.
            Assert.Equal("c.txt     (###1###)", rader.Last());
        }

        [Fact]
        public void MetadatakontrollForkonverteringOchKonvertering()
        {
            // Controls and conversion run on a copy of package P47, so the writer gets logs made
            // by the real code.
            string root = Kopia("P47");
            var paket = P47();
            Paketlogg filkontroll = NyGrundkontroll().KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = root });
            var flatfilskontroll = NyFlatfilskontroll();
            flatfilskontroll.Kontrollera(paket, root, true);
            var flaggor = new Konverteringsflaggor();
            // A no-op progress callback is given, since only the conversion log is read
            // afterwards.
            var konverterare = new Flatfilskonverterare(paket, root, Path.Combine(root, "ut"), flaggor) { antalInformationsenheter = 1000, UpdateProgress = v => { } };
            konverterare.Konvertera();

            var writer = Writer();
            writer.SkrivMetadatakontrollogg(filkontroll, Metadatalogg(paket), paket);
            writer.SkrivForkonverteringskontrollogg(flatfilskontroll.Flatfilspaketlogg, paket);
            writer.SkrivKonverteringslogg(konverterare.Konverteringslogg);

            string[] rader = Rader();
            Assert.Contains("'Är posttypsfält' är inte ifyllt.     (***13***)", rader);
            Assert.Contains("Antal sekventiella filer i paketet: 1", rader);
            Assert.Contains("FILKONTROLL  -  Antal fel: 0", rader);
            // The conversion needs listed for the fixed file kund.dat: record type F and the
            // packed field belopp in record type K.
            Assert.Contains("Filnamn: kund.dat (fixed)", rader);
            Assert.Contains("KONVERTERINGSBEHOV", rader);
            Assert.Contains("Posttyp 'F' i filen 'kund.dat'", rader);
            Assert.Contains("Packat fält 'belopp', posttyp 'K', fil 'kund.dat'", rader);
            Assert.Contains("FÖRKONVERTERINGSKONTROLL", rader);
            Assert.Contains("TECKENANALYS  -  Antal fel: 0  Antal varningar: 0", rader);
            // The pre-conversion log names the files the conversion will split kund.dat into, one
            // per record type and one per repeating group.
            Assert.Contains("kund.dat, posttyp 'K' blir fil kund.dat.A.K", rader);
            Assert.Contains("Repeterande grupp 'rader' i fil 'kund.dat', posttyp 'F' blir fil kund.dat.A.F.rader", rader);
            Assert.Contains("KONVERTERING", rader);
            // The conversion log counts how often a field was unpacked.
            Assert.Contains("Fältet 'summa' i filen 'kund.dat', posttyp 'F' packades upp 2 ggr.", rader);
        }

        [Fact]
        public void LeveranskontrollMedXmlOchPdf()
        {
            string root = Kopia("Xml");
            var paket = XmlPaket(root);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Pdf", "vanlig.pdf"), Path.Combine(root, "bilagor", "a.pdf"), true);
            NyFil<Fil>(paket, "bilagor", "a.pdf", "pdf", null, new FileInfo(Path.Combine(root, "bilagor", "a.pdf")).Length).Version = "1.7";
            var fs = new FileSystem();
            // Checksums are not generated here, since the test only needs the file checks.
            NyGrundkontroll().KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = root, ShouldGenerateChecksums = false });
            var xml = new XmlKontroll { AntalInformationsenheter = 1000, UpdateProgress = v => { } };
            xml.Kontrollera(paket);
            var logg = new LeveranskontrollLogg
            {
                XmlKontroll = xml,
                PdfKontrollLogg = new PdfKontrollService(new PdfAValidator(), fs).Kontrollera(paket)
            };

            Writer().SkrivUtLeveranskontrollogg(logg, false, Metadatalogg(paket));

            string[] rader = Rader();
            // Index 4: the LEVERANSKONTROLL heading follows the writer's leading lines.
            Assert.Equal("LEVERANSKONTROLL", rader[4]);
            // Only the start of the heading is checked, so any XML error count passes.
            Assert.Contains(rader, r => r.StartsWith("XML-KONTROLL -  Antal fel: "));
            Assert.Contains("PDF-KONTROLL -  Antal filer som har fel: 0 av 1", rader);
            // Only the start and end of the path are checked, so either directory separator
            // between them passes.
            Assert.Contains(rader, r => r.StartsWith("bilagor") && r.EndsWith("a.pdf - kontrollerad som PDF 1.7:  ok"));
            // A metadata log is passed, yet no METADATAKONTROLL section may appear in the output.
            Assert.DoesNotContain("METADATAKONTROLL", string.Join("\n", rader));
        }
    }
}
