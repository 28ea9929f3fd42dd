/*
 * Checks the flat-file checks, the two converters and the separator replacement against copies of
 * the test deliveries. Each test copies a data folder to a fresh temporary folder with Kopia and
 * builds the matching Paket with the KontrollLeveranser builders. Most tests run the folder check
 * first, run one check or converter, and then assert on its logs, on the output files it writes,
 * or on the metadata it changes. Tests change the metadata beforehand to provoke a case, and the
 * checks themselves write back values such as MinvardeFil, FinnsIFlatfilen and Checksumma.
 */
using System.IO.Abstractions;
using System.Text;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Text.Flatfiler.Konvertering;
using Xunit;
using static Kontroll.Tests.KontrollLeveranser;

namespace Kontroll.Tests
{
    public class FlatfilTests
    {
        /// <summary>
        /// Runs the folder check before a flat-file check so that files in subfolders, such as
        /// sub\belopp.csv, are matched and given full paths. extra.txt in the Leverans folder is
        /// ignored so it is not reported as a file outside the metadata.
        /// </summary>
        private static void Grundkontrollera(Paket paket, string root)
        {
            NyGrundkontroll().KontrolleraMappOchFiler(paket, new GrundkontrollInput { RootPath = root, FilesToIgnore = { "extra.txt" } });
        }

        [Fact]
        public void FlatfilskontrollChecksLengthsValuesAndCharacters()
        {
            string root = Kopia("Leverans");
            var paket = Leverans();
            // NyaFlatfiler[1] is belopp.csv and its field 2 is "belopp" (float, 6 wide). The
            // maximum preset here is asserted unchanged at the end, next to the minimum "-1,25"
            // that the check fills in.
            var beloppFalt = paket.NyaFlatfiler[1].Posttyp.NyaFalt[2];
            beloppFalt.MaxvardeFil = "9";
            Grundkontrollera(paket, root);
            var kontroll = NyFlatfilskontroll();
            var progress = new List<int>();
            ((IFlatfilskontroll)kontroll).AntalInformationsenheter = 1000;
            ((IFlatfilskontroll)kontroll).UpdateProgress = progress.Add;

            kontroll.Kontrollera(paket, root);

            Assert.NotEmpty(progress);
            var personer = kontroll.Flatfilspaketlogg.Filloggar.Single(l => l.Flatfil.Filnamn == "personer.txt");
            // Row numbers are 1-based: personer.txt has a wrong record length on row 4, a bad
            // integer on row 3, and a character with decimal code 1 at row 2, column 6.
            var langdfel = Assert.Single(personer.HalsokontrollRadfel, f => f.Feltyp == Feltyper.FelaktigPostlangd("personer.txt"));
            Assert.Equal(4, langdfel.Radlogg.Single().Radnr);
            var heltalsfel = Assert.Single(personer.HalsokontrollRadfel, f => f.Feltyp == "Felaktig datatyp (integer)");
            Assert.Equal(3, heltalsfel.Radlogg.Single().Radnr);
            var tecken = Assert.Single(personer.Teckenfel);
            Assert.Equal(1, tecken.TeckenIDecimalform);
            Assert.Equal((2, 6), (tecken.Radlogg.Single().Radnr, tecken.Radlogg.Single().Kolumn.Value));
            Assert.Empty(personer.Teckenvarningar);
            Assert.DoesNotContain("Alla fält av datatypen integer innehåller korrekta värden.", personer.HalsokontrollKorrektlista);

            // the separated UTF-8 file in the subfolder; the integer flag starts afresh per file
            var belopp = kontroll.Flatfilspaketlogg.Filloggar.Single(l => l.Flatfil.Filnamn == "belopp.csv");
            // belopp.csv is split on ';' and has exactly one row error, a wrong column count on
            // row 3. The integer success message for this file is asserted below.
            var kolumnfel = Assert.Single(belopp.HalsokontrollRadfel);
            Assert.Equal(Feltyper.FelAntalKolumner("belopp.csv"), kolumnfel.Feltyp);
            Assert.Equal(3, kolumnfel.Radlogg.Single().Radnr);
            Assert.Empty(belopp.Teckenfel);
            Assert.Contains("Alla fält av datatypen integer innehåller korrekta värden.", belopp.HalsokontrollKorrektlista);
            Assert.Contains("Inga radslutstecken utöver de som anges i metadata hittades.", belopp.TeckenanalysKorrektlista);
            Assert.Equal(("-1,25", "9"), (beloppFalt.MinvardeFil, beloppFalt.MaxvardeFil));
            // The errors in personer.txt and belopp.csv set FinnsFel, and both record types are
            // still marked as present in their files.
            Assert.True(kontroll.FinnsFel);
            Assert.All(paket.Posttyps, p => Assert.True(p.FinnsIFlatfilen));
        }

        [Fact]
        public void FlatfilskontrollReadsEbcdicRecordTypesAndPackedFields()
        {
            // kund.dat is EBCDIC with record types K and F, a packed and a zoned field, and a
            // fixed repeating group.
            string root = Kopia("P47");
            var paket = P47();
            // a packed primary key holds a value
            ((GammalPosttyp)paket.Posttyps[0]).GamlaFalt[3].Primarnyckel = true;
            var kontroll = NyFlatfilskontroll();

            kontroll.Kontrollera(paket, root);

            var logg = Assert.Single(kontroll.Flatfilspaketlogg.Filloggar);
            // The whole package passes with zero errors, so EBCDIC decoding, record type detection
            // and packed fields raise nothing.
            Assert.Equal(0, kontroll.Flatfilspaketlogg.AntalFel);
            Assert.Empty(logg.Teckenfel);
            Assert.Contains("Alla rader i filen har korrekta posttyper.", logg.HalsokontrollKorrektlista);
            Assert.All(paket.Posttyps, p => Assert.True(p.FinnsIFlatfilen));
            // Field 1 of K is kundnr (integer, positions 2-4). Its smallest and largest values in
            // the file come back as text, "001" and "002".
            Assert.Equal(("001", "002"), (paket.Posttyps[0].Falts.ElementAt(1).MinvardeFil, paket.Posttyps[0].Falts.ElementAt(1).MaxvardeFil));
            // SIP packages run the folder check with checksums first
            Assert.Equal(32, paket.GamlaFlatfiler[0].Checksumma.Length);
        }

        [Fact]
        public void FlatfilskontrollLogsARowEndingBeforeItsRecordType()
        {
            string root = Kopia("P47");
            // kort.dat has two records: "1A" and "2". The record type field "typ" is at position
            // 2, so row 2 ends before it. The 7 bytes are 2 + CR LF + 1 + CR LF.
            File.WriteAllText(Path.Combine(root, "kort.dat"), "1A\r\n2\r\n");
            var paket = new Paket(PaketMetadatatyp.Excel) { Typ = Pakettyp.AdbProjekt47, Projektkod = "p1" };
            var fil = NyFil<GammalFlatfil>(paket, null, "kort.dat", "fixed", "ISO-8859-1", 7);
            fil.Postslutsmarkor = "CR+LF";
            fil.AntalPoster = 2;
            GammalPosttyp(paket, fil, "A", ("nr", "integer", 1), ("typ", "string", 1));
            // DeriveMembers runs after all files and record types are attached, as in every
            // builder in KontrollLeveranser.
            paket.DeriveMembers();
            var kontroll = NyFlatfilskontroll();

            kontroll.Kontrollera(paket, root);

            var logg = Assert.Single(kontroll.Flatfilspaketlogg.Filloggar);
            // A row too short to hold its record type is logged under the character analysis as
            // PosttypSaknas(null) with row number 2.
            var fel = Assert.Single(logg.TeckenanalysRadfel, f => f.Feltyp == Feltyper.PosttypSaknas(null));
            Assert.Equal(2, fel.Radlogg.Single().Radnr);
        }

        [Fact]
        public void FlatfilskontrollLogsAMissingFileAndGoesOn()
        {
            string root = Kopia("Leverans");
            var paket = Leverans();
            Grundkontrollera(paket, root);
            // The folder check has already set real paths. Pointing personer.txt at a file that
            // does not exist makes the check log a file error for it.
            paket.NyaFlatfiler[0].FilnamnMedTotalSokvag = Path.Combine(root, "borta.txt");
            var kontroll = NyFlatfilskontroll();

            kontroll.Kontrollera(paket, root);

            var personer = kontroll.Flatfilspaketlogg.Filloggar.Single(l => l.Flatfil.Filnamn == "personer.txt");
            Assert.StartsWith("Kan inte hitta fil ", Assert.Single(personer.Halsokontrollfilfel));
            // The missing file does not stop the run: both files still get a log.
            Assert.Equal(2, kontroll.Flatfilspaketlogg.Filloggar.Count);
        }

        [Fact]
        public void FaltavskiljarkontrollFindsRowsWithAnotherFieldCount()
        {
            string root = Kopia("Leverans");
            // The arguments are the file, the separator ';', null and the quote character '"'.
            // Semikolon.csv has rows with 3, 2 and 3 fields (see the replacement test below), so
            // the parameterless call on the constructor's file returns false.
            var kontroll = new Faltavskiljarkontroll(Data("Semikolon.csv"), ';', null, '"');

            Assert.False(kontroll.KontrolleraEnskildFil());

            // the same instance on another file starts again from row 1
            Assert.False(kontroll.KontrolleraEnskildFil(Path.Combine(root, "personer.txt"), ';', null, '"'));
            // After the two calls only one file log is left, and its row count of 4 matches
            // personer.txt. personer.txt has no ';' at all, so it is logged as missing the
            // separator.
            var logg = kontroll.Paketlogg.Filloggar.Single();
            Assert.Equal(4, logg.FaktisktRadAntal);
            Assert.Contains(Faltavskiljarfeltyper.FaltavskiljareFattasIfilen, logg.Faltavskiljarkontrollfilfel);

            // an unquoted negative number is a numeric field
            string minus = Path.Combine(root, "minus.csv");
            // Both rows of minus.csv have two fields, a quoted string and an unquoted negative
            // number ("-7", "-1,5" with a decimal comma), so the check returns true.
            File.WriteAllText(minus, "\"a\";-7\r\n\"b\";-1,5\r\n");
            Assert.True(kontroll.KontrolleraEnskildFil(minus, ';', null, '"'));
        }

        [Fact]
        public void FlatfilskonverterareSplitsEbcdicRecordTypesAndUnpacks()
        {
            string root = Kopia("P47");
            string ut = Path.Combine(root, "ut");
            var paket = P47();
            // The flat-file check runs first on the same package, with its third argument set to
            // true, before the converter reads the package.
            NyFlatfilskontroll().Kontrollera(paket, root, true);
            var flaggor = new Konverteringsflaggor { Ebcdic2Ascii = true, Posttypsuppdelning = true, PackadeFalt = true, Nyckelgenerering = true, RepeterandeGrupper = true, Metadatakonvertering = true };
            // The object initializer sets a lowercase antalInformationsenheter member and a
            // progress callback that does nothing.
            var konverterare = new Flatfilskonverterare(paket, root, ut, flaggor) { antalInformationsenheter = 1000, UpdateProgress = v => { } };

            Paket konverterat = konverterare.Konvertera();

            // Code page 28591 is ISO-8859-1, the encoding used to read all output files.
            var latin1 = Encoding.GetEncoding(28591);
            // K records go to kund.dat.A.K decoded to Latin-1 text. The packed belopp comes out as
            // readable digits with a sign, e.g. "12345" and "-75".
            Assert.Equal(new[] { "K001Åkesson 12345", "K002Berg      -75" }, File.ReadAllLines(Path.Combine(ut, "kund.dat.A.K"), latin1));
            Assert.Equal(new[] { "F101 0042001", "F102-0105002" }, File.ReadAllLines(Path.Combine(ut, "kund.dat.A.F"), latin1));
            // Group rows carry the parent key fnr, the repetition number and one 3-byte article.
            // For example "1011AB1" is fnr 101, repetition 1, article "AB1". Record 102 yields
            // only repetition 1.
            Assert.Equal(new[] { "1011AB1", "1012CD2", "1021EF3" }, File.ReadAllLines(Path.Combine(ut, "kund.dat.A.F.rader"), latin1));
            Assert.Single(konverterare.Konverteringslogg.Ebcdickonvertering);
            Assert.NotNull(konverterat);
        }

        [Fact]
        public void BothConvertersSplitGroupsByACompositeKeyAndKeepPackedFieldsUnlessFlagged()
        {
            string root = Kopia("Leverans");
            var flaggor = new Konverteringsflaggor { Ebcdic2Ascii = false, Posttypsuppdelning = true, PackadeFalt = false, Nyckelgenerering = true, RepeterandeGrupper = true, Metadatakonvertering = false };
            // Each converter gets its own package from Grupper, which also rewrites grupp.dat, and
            // writes into its own output folder, "ny" or "gammal". The same flags are used for
            // both, so the loop below expects identical files from each.
            new Flatfilskonverterare(KontrollLeveranser.Grupper(root), root, Path.Combine(root, "ny"), flaggor).Konvertera();
            new Konvertering(KontrollLeveranser.Grupper(root), root, Path.Combine(root, "gammal"), flaggor).Konvertera();

            foreach (string ut in new[] { "ny", "gammal" })
            {
                // the variable group follows a fixed one that is already cut out; row 2 ends where it starts
                Assert.Equal(new[] { "A0102pp", "A0304qq" }, File.ReadAllLines(Path.Combine(root, ut, "grupp.dat.A")));
                // Fixed group rows are the key k1+k2, then the repetition number, then 2 bytes.
                // For example "01021ab" is key "0102", repetition 1, bytes "ab", taken from
                // positions 8-9 of row 1.
                Assert.Equal(new[] { "01021ab", "01022cd", "03041ef", "03042gh" }, File.ReadAllLines(Path.Combine(root, ut, "grupp.dat.A.f")));
                // Only row 1 reaches the variable group (positions 12-17, "xyz123"), giving two
                // 3-byte repetitions. Row 2 is 11 characters long and adds none.
                Assert.Equal(new[] { "01021xyz", "01022123" }, File.ReadAllLines(Path.Combine(root, ut, "grupp.dat.A.v")));
                // PackadeFalt off: the filler is blanked, the packed fields stay as they are
                Assert.Equal(new[] { "P12   " }, File.ReadAllLines(Path.Combine(root, ut, "grupp.dat.P")));
            }
        }

        [Fact]
        public void FaltavskiljarersattningReplacesSeparatorsOutsideQuotes()
        {
            string root = Kopia("Leverans");
            string fil = Path.Combine(root, "semikolon.csv");
            File.Copy(Data("Semikolon.csv"), fil);

            // The arguments are the quote character, the old separator and the new separator. The
            // result is written to a new file named after the input plus ".kon00", and the input
            // path is returned with that suffix.
            string ny = new Faltavskiljarersattning().Ersatt(fil, '"', ';', '|');

            Assert.Equal(fil + ".kon00", ny);
            // The ';' inside the quoted "a;b" is kept. Only separators outside quotes become '|'.
            Assert.Equal(new[] { "\"Åsa\"|12|\"a;b\"", "\"Bo\"|13", "\"Cia\"|14|\"c\"" }, File.ReadAllLines(ny, Encoding.UTF8));
        }
    }
}
