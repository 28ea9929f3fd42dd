/*
 * Runs the PDF control of a delivery end to end against real sample files and the real file
 * system. Each test copies samples from Data/Pdf into its own temp delivery folder and registers
 * them on a Paket with a declared format and version. It then calls PdfKontrollService.Kontrollera
 * and checks the returned PdfKontrollLogg: one file log per file, the batches sent to veraPDF, the
 * tool version and any general error. Dispose deletes the delivery's parent folder, which also
 * holds the control's working folder tmp-pdf-validation.
 */
using Codeuctivity;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll.Pdf;
using Xunit;

namespace Kontroll.Tests
{
    /// <summary>
    /// The PDF control of a delivery with the veraPDF stand-in (stubs/VeraPdf).
    /// </summary>
    public class PdfTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own Guid parent folder with
        /// the delivery one level below it.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "pdf-" + Guid.NewGuid().ToString("N"), "leverans");
        private readonly Paket paket = new Paket(PaketMetadatatyp.MetsEardMedAddml) { Typ = Pakettyp.Adb2012 };

        /// <summary>A file of the delivery, copied from Data/Pdf, with the full path the basic check sets.</summary>
        private void AddFil(string testfil, string namn, string filformat, string version, string sokvag = "")
        {
            Directory.CreateDirectory(Path.Combine(root, sokvag));
            // The copy takes the delivery name, so its extension (c.txt) can differ from the
            // sample's; the control goes by the declared Filformat, as c.txt is still validated as
            // PDF 1.7.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Pdf", testfil), Path.Combine(root, sokvag, namn));
            // FilnamnMedTotalSokvag is set by hand because no basic check runs before the PDF
            // control here.
            paket.AddFil(new Fil { Paket = paket, Sokvag = sokvag, Filnamn = namn, Filformat = filformat, Version = version, FilnamnMedTotalSokvag = Path.Combine(root, sokvag, namn) });
        }

        public void Dispose()
        {
            if (Directory.Exists(Path.GetDirectoryName(root)))
                Directory.Delete(Path.GetDirectoryName(root), true);
        }

        private PdfKontrollLogg Kontrollera()
        {
            return new PdfKontrollService(new PdfAValidator(), new System.IO.Abstractions.FileSystem()).Kontrollera(paket);
        }

        [Fact]
        public void ChecksPdfAAgainstTheDeclaredVersionAndPlainPdfsForReadability()
        {
            AddFil("pdfa2b.pdf", "a.pdf", "pdf/a", "2b");
            AddFil("vanlig.pdf", "b.pdf", "pdf", "1.7");
            AddFil("vanlig.pdf", "c.txt", "pdf", "1.7", "bilagor");
            AddFil("pdfa2b.pdf", "d.pdf", "pdf/a", "1b", "bilagor");
            AddFil("vanlig.pdf", "e.pdf", "pdf/a", "2b");
            AddFil("pdfa2b.pdf", "f.pdf", "pdf/a", null);

            var logg = Kontrollera();

            // Traced: a.pdf is the 2b sample declared 2b and passes; d.pdf is the same sample
            // declared 1b and fails; e.pdf is a plain PDF declared PDF/A 2b and fails; f.pdf has
            // no version and is reported as plain PDF/A, valid.
            Assert.Equal(new[] { "a.pdf PDF/A 2B True", "b.pdf PDF 1.7 True", "c.txt PDF 1.7 True", "d.pdf PDF/A 1B False", "e.pdf PDF/A 2B False", "f.pdf PDF/A True" },
                logg.Filloggar.Select(l => $"{l.Fil.Filnamn} {l.ValidatedAs} {l.IsValid}"));
            Assert.Contains("is compliant", logg.Filloggar[0].Message);
            Assert.True(logg.FinnsFel);
            Assert.Null(logg.GenerelltFel);
            // Four batches ("pdf/a 2b", "pdf 1.7", "pdf/a 1b", "pdf/a") and c.txt on its own.
            Assert.Equal(5, logg.VeraPdfLoggar.Count);
            Assert.False(string.IsNullOrEmpty(logg.PdfToolVersion));
            // The control leaves every delivery file in place under its own name, and its working
            // folder is gone afterwards.
            Assert.Equal(new[] { "a.pdf", "b.pdf", "bilagor/c.txt", "bilagor/d.pdf", "e.pdf", "f.pdf" },
                Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(f => f.Substring(root.Length + 1).Replace('\\', '/')).OrderBy(n => n));
            Assert.False(Directory.Exists(Path.Combine(Path.GetDirectoryName(root), "tmp-pdf-validation")));
        }

        [Fact]
        public void AFileThatIsNoPdfAValidatorErrorALeftoverTempFolderAndNoPdfs()
        {
            // With no files in the package the control yields no file logs.
            Assert.Empty(Kontrollera().Filloggar);

            AddFil("trasig.pdf", "trasig.pdf", "pdf/a", "2b");
            var logg = Kontrollera();
            Assert.False(logg.Filloggar.Single().IsValid);
            // A broken file is reported in its file log rather than thrown, and it stays in the
            // delivery.
            Assert.Contains("inte vara en PDF-fil", logg.Filloggar.Single().Message);
            Assert.True(File.Exists(Path.Combine(root, "trasig.pdf")));

            var temp = Path.Combine(Path.GetDirectoryName(root), "tmp-pdf-validation");
            AddFil("pdfa2b.pdf", "okand.pdf", "pdf/a", "9z");
            // An unknown declared version (9z) fails the whole run with a VeraPdfException inside
            // an AggregateException; the files survive and the working folder is still removed.
            Assert.IsType<VeraPdfException>(Assert.Throws<AggregateException>(() => Kontrollera()).InnerException);
            Assert.True(File.Exists(Path.Combine(root, "okand.pdf")));
            Assert.False(Directory.Exists(temp));

            // A leftover working folder stops the control before any file is validated:
            // GenerelltFel names the folder and there are no file logs.
            Directory.CreateDirectory(temp);
            logg = Kontrollera();
            Assert.Contains(temp, logg.GenerelltFel);
            Assert.Empty(logg.Filloggar);
            Assert.True(File.Exists(Path.Combine(root, "trasig.pdf")) && File.Exists(Path.Combine(root, "okand.pdf")));
        }
    }
}
