/*
 * Builds small in-memory deliveries and runs MetadataValidering over them, checking the logs it
 * fills. Leveranser creates packages as the Excel reader or the METS parser would leave them,
 * either in code or, for one delivery, by writing and re-reading an Excel workbook. Each builder
 * ends with DeriveMembers so the package's derived lists include the files and record types just
 * added. Tests that pass a client run inside ArkisFixture.Run; the others validate with isRalf
 * true or with non-Excel packages, which need no client.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;
using Soldatec.Radar.Arkis.Client;
using Xunit;

namespace Kontroll.Tests
{
    /// <summary>Small deliveries as the Excel reader and the METS parser leave them.</summary>
    internal static class Leveranser
    {
        /// <summary>
        /// Every delivery-level field gets a valid value, so a test only changes what it checks;
        /// one batch ID is used for original, current and new.
        /// </summary>
        public static Paket Paket(PaketMetadatatyp metadatatyp, Pakettyp typ, string batchId = "B100")
        {
            return new Paket(metadatatyp)
            {
                Typ = typ,
                DiarienummerLeveransöverenskommelse = "RA 1-2020",
                DiarienummerLeverans = "RA 2-2020",
                Beskrivning = "Testleverans",
                Arkivbildare = "Myndigheten",
                ArkivbildareID = "ORG:2021001234",
                LevererandeMyndighet = "Myndigheten",
                Kontaktperson = "Anna",
                TelefonnummerKontaktperson = "010-1",
                EpostKontaktperson = "anna@example.org",
                KontaktuppgifterKontaktperson = "anna@example.org",
                Leveransspecifikation = "spec",
                Arkivnamn = "Arkivet",
                Systemnamn = "Systemet",
                Startdatum = "2020-01-01",
                Slutdatum = "2020-12",
                Projektkod = "P100",
                BatchIDOriginal = batchId,
                BatchIDAktuell = batchId,
                BatchIDNy = batchId
            };
        }

        /// <summary>
        /// Sets the common file fields the same way for every file, adds the file to the package
        /// and returns it with its own type, so callers can go on setting type-specific members.
        /// </summary>
        private static T Fil<T>(Paket paket, T fil, string filnamn, string format) where T : Fil
        {
            fil.Paket = paket;
            fil.Filnamn = filnamn;
            fil.Filformat = format;
            fil.Teckenuppsattning = "ISO-8859-1";
            fil.Storlek = 20;
            fil.Personregister = "nej";
            fil.InnehallOchTidpunkt = "Personer 2020";
            fil.SekretessgradHosMyndigheten = "ingen";
            fil.UppgifternasUrsprung = "register";
            paket.AddFil(fil);
            return fil;
        }

        /// <summary>Adb2012 (Excel "ExternADB"): one delimited file with record type PERSON.</summary>
        public static Paket Adb(PaketMetadatatyp metadatatyp = PaketMetadatatyp.Excel, string batchId = "B100")
        {
            // One delimited file separated by | with CR+LF record ends and two records.
            var paket = Paket(metadatatyp, Pakettyp.Adb2012, batchId);
            var fil = Fil(paket, new NyFlatfil { Postnamn = "PERSON", Separationstecken = "|", Postslutsmarkor = "CR+LF", AntalPoster = 2 }, "person.txt", "separated");
            // PERSON is listed both as a sheet-2 name and as a NyPosttyp linked to the file.
            paket.PosttyperIFlik2.Add("PERSON");
            var posttyp = new NyPosttyp(paket) { Namn = "PERSON" };
            fil.Posttyp = posttyp;
            paket.Posttyps.Add(posttyp);
            posttyp.NyaFalt.Add(new NyttFalt { Namn = "ID", Datatyp = "integer", Langd = 4, Beskrivning = "Id", Paket = paket });
            posttyp.NyaFalt.Add(new NyttFalt { Namn = "NAMN", Datatyp = "string", Langd = 20, Beskrivning = "Namn", Paket = paket });
            paket.DeriveMembers();
            return paket;
        }

        /// <summary>A fixed-width file with one record type of two 4-character fields from position start.</summary>
        public static void FastPost(Paket paket, string filnamn, string postnamn, int start)
        {
            // Traced: start 1 gives KOD 1–4 and VARDE 5–8; start 9 gives KOD 9–12 and VARDE 13–16,
            // with Langd 4 = Slut - Start + 1 for each field.
            var fil = Fil(paket, new NyFlatfil { Postnamn = postnamn, Postslutsmarkor = "LF", AntalPoster = 1 }, filnamn, "fixed");
            paket.PosttyperIFlik2.Add(postnamn);
            var posttyp = new NyPosttyp(paket) { Namn = postnamn };
            fil.Posttyp = posttyp;
            paket.Posttyps.Add(posttyp);
            posttyp.NyaFalt.Add(new NyttFalt { Namn = "KOD", Datatyp = "string", Start = start, Slut = start + 3, Langd = 4, Beskrivning = "Kod", Paket = paket });
            posttyp.NyaFalt.Add(new NyttFalt { Namn = "VARDE", Datatyp = "string", Start = start + 4, Slut = start + 7, Langd = 4, Beskrivning = "Värde", Paket = paket });
            // DeriveMembers runs after each call, so a second FastPost on the same package
            // re-derives with both files.
            paket.DeriveMembers();
        }

        /// <summary>
        /// The same delivery as <see cref="Adb"/>, written as an Excel workbook of the ExternADB
        /// template (three sheets) and read back by the Excel reader.
        /// </summary>
        public static Paket AdbFranExcel()
        {
            // Sheet 1 is a header row plus one row per heading of MetadataTests.AdbRubriker, with
            // an organisation number, a date, B100 for Batch-ID and x for the rest; sheet 2 holds
            // the file row and sheet 3 the PERSON fields, with ID as primary key.
            string[][][] blad =
            {
                new[] { new[] { "Uppgift", "Värde" } }.Concat(MetadataTests.AdbRubriker.Select(r => new[] { r, r.StartsWith("Organisationsnummer") ? "2021001234" : r.StartsWith("Uttagets") ? "2020-01-01" : r == "Batch-ID" ? "B100" : "x" })).ToArray(),
                new[]
                {
                    new[] { "Filnamn", "Posttypnamn", "Filtyp", "Version", "Separationstecken", "Storlek", "Teckenuppsättning", "Postslutsmarkör", "Antal poster", "Sökväg", "Innehåll", "Population", "Sekretess", "Personregister", "Ursprung", "Kommentar" },
                    new[] { "person.txt", "PERSON", "separated", "", "|", "20", "ISO-8859-1", "CR+LF", "2", "", "Personer 2020", "", "ingen", "nej", "register" }
                },
                new[]
                {
                    new[] { "Posttyp", "Fältnamn", "Datatyp", "Start", "Slut", "Längd", "Beskrivning", "Primärnyckel", "Främmande nyckel", "Min", "Max", "Kommentar" },
                    new[] { "PERSON", "ID", "integer", "", "", "4", "Id", "ja" },
                    new[] { "", "NAMN", "string", "", "", "20", "Namn" }
                }
            };
            // The workbook is deleted once read; any error reported by the reader fails the
            // calling test here.
            string path = MetadataTests.Arbetsbok(Path.GetTempPath(), blad);
            var anropare = new Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel.ExcelAnropare();
            Paket paket = anropare.LäsOchVerifiera(path);
            File.Delete(path);
            Assert.Empty(anropare.Fel);
            return paket;
        }

        /// <summary>AdbProjekt47 (Excel "Intern"): one fixed file with the record types A and B.</summary>
        public static Paket P47(string batchIdNy = "B101")
        {
            var paket = Paket(PaketMetadatatyp.Excel, Pakettyp.AdbProjekt47);
            // The new batch ID defaults to B101 and so differs from the original and current B100.
            paket.BatchIDNy = batchIdNy;
            var fil = Fil(paket, new GammalFlatfil { Postslutsmarkor = "LF", AntalPoster = 3 }, "data.dat", "fixed");
            paket.FilerIFlik3.Add("data.dat");
            foreach (string namn in new[] { "A", "B" })
            {
                // Each record type is recognised by the one-character PTYP field at position 1 and
                // split into its own new file, data_A.txt or data_B.txt.
                var posttyp = new GammalPosttyp { Namn = namn, NyttFilnamn = "data_" + namn + ".txt", PTypStart = 1, PTypSlut = 1, Paket = paket };
                fil.GamlaPosttyper.Add(posttyp);
                paket.Posttyps.Add(posttyp);
                posttyp.GamlaFalt.Add(new GammaltFalt { Namn = "PTYP", Datatyp = "string", Start = 1, Slut = 1, Langd = 1, ArPosttypsfaltVarde = "ja", IsPosttypFalt = true, Beskrivning = "Posttyp" });
                // BELOPP spans positions 2–6, five characters, matching Langd 5.
                posttyp.GamlaFalt.Add(new GammaltFalt { Namn = "BELOPP", Datatyp = "integer", Start = 2, Slut = 6, Langd = 5, Beskrivning = "Belopp" });
            }
            paket.DeriveMembers();
            return paket;
        }
    }

    // The Excel reader keeps its sheet layout in static state, so these tests share the Excel tests' collection.
    [Collection("Metadata")]
    public class ValideringTests : IClassFixture<ArkisFixture>
    {
        private readonly ArkisFixture arkis;

        public ValideringTests(ArkisFixture arkis)
        {
            this.arkis = arkis;
        }

        /// <summary>Only Excel packages validated without isRalf ask the Arkis service.</summary>
        private static MetadataValidering Validering(IRadarArkisClient client = null) =>
            new MetadataValidering(client, FilTypsVersionSettings.LoadFromConfigurationFiles(AppDomain.CurrentDomain.BaseDirectory));

        [Fact]
        public void ExcelPaketUtanFelGerTomFellogg() => arkis.Run(() =>
        {
            var validering = Validering(ArkisDomain.Client);
            // The package comes through the Excel reader, so the validation sees it as read from a
            // real workbook.
            validering.ValideraPaket(Leveranser.AdbFranExcel());

            MetadataPaketlogg logg = validering.Paketlogg;
            Assert.Equal(0, logg.AntalFel);
            Assert.Contains("Obligatoriska celler är ifyllda i flik 1.", logg.KorrektLista);
            MetadataFillogg fillogg = Assert.Single(logg.FilloggsLista);
            Assert.Contains("Postslutsmarkören är tillåten.", fillogg.KorrektLista);
            Assert.Equal("PERSON", Assert.Single(logg.PosttypsloggLista).Posttyp.Namn);
        });

        [Fact]
        public void RedanImporteratBatchIdArFel() => arkis.Run(() =>
        {
            // B200 is imported first so that validating a package with that batch ID finds it
            // already in the database.
            var bundle = new Soldatec.Radar.Arkis.SharedModels.ImportBundle
            {
                ReferenskodSystem = "SE/RA/420001",
                Originalpaket = new Soldatec.Radar.Arkis.SharedModels.Arkispaket { BatchID = "B200" }
            };
            Assert.True(ArkisDomain.Client.PostImportBundle(bundle).Result.IsOk);

            var validering = Validering(ArkisDomain.Client);
            validering.ValideraPaket(Leveranser.Adb(batchId: "B200"));
            Assert.True(validering.Paketlogg.BatchIDOriginalkolumn.IsFel);
            Assert.Equal("Batch-ID B200 finns redan i databasen.", validering.Paketlogg.BatchIDOriginalkolumn.Felmeddelande);

            // The same MetadataValidering is reused; Paketlogg reflects the latest ValideraPaket
            // call.
            validering.ValideraPaket(Leveranser.Adb(batchId: "B201"));
            Assert.False(validering.Paketlogg.BatchIDOriginalkolumn.IsFel);

            // A batch ID with a space fails the format check with its own message.
            validering.ValideraPaket(Leveranser.Adb(batchId: "B 2"));
            Assert.Equal("'B 2' är inte ett giltigt batch-ID.", validering.Paketlogg.BatchIDOriginalkolumn.Felmeddelande);
        });

        [Fact]
        public void SaknatObligatorisktVardeOchFelaktigtDatum()
        {
            var paket = Leveranser.Adb();
            // A value of only a space counts as missing, and month 13 makes the end date invalid
            // while the start date stays valid.
            paket.Arkivnamn = " ";
            paket.Slutdatum = "2020-13-01";
            var validering = Validering();
            validering.ValideraPaket(paket, isRalf: true);

            MetadataPaketlogg logg = validering.Paketlogg;
            Assert.True(logg.ObligatoriskaFaltIFlik1.IsFel);
            Assert.Contains("Arkivnamn saknas.", logg.EnklaFel);
            Assert.True(logg.SlutDatumkolumn.IsFel);
            Assert.False(logg.StartDatumkolumn.IsFel);
        }

        [Fact]
        public void FlatfilensReglerProvas()
        {
            var paket = Leveranser.Adb();
            var fil = paket.NyaFlatfiler[0];
            // Each of the four changes yields one simple error, and the count of four shows no
            // other rule fires.
            fil.Postslutsmarkor = "CR";
            fil.Separationstecken = "A";
            fil.AntalPoster = null;
            fil.AntalPosterSaknas = true;
            fil.InnehallOchTidpunkt = null;
            var validering = Validering();
            validering.ValideraPaket(paket, isRalf: true);

            List<string> fel = Assert.Single(validering.Paketlogg.FilloggsLista).EnklaFel;
            Assert.Contains("Postslutsmarkören är inte CR+LF eller LF.", fel);
            Assert.Contains("Separationstecknet 'A' är inte tillåtet.", fel);
            Assert.Contains("Antal poster saknas.", fel);
            Assert.Contains("Innehåll och tidpunkt saknas.", fel);
            Assert.Equal(4, fel.Count);

            // A semicolon separator is allowed but gives a warning instead of an error.
            fil.Separationstecken = ";";
            validering.ValideraPaket(paket, isRalf: true);
            Assert.Contains("Separationstecknet ';' är inte rekommenderat.", validering.Paketlogg.FilloggsLista[0].VarningsLista);
        }

        [Fact]
        public void FaltpositionerProvasForVarjePosttyp()
        {
            // Two fixed files: PERSON with fields at 1–4 and 5–8, ORT with fields at 9–12 and
            // 13–16.
            var paket = Leveranser.Paket(PaketMetadatatyp.Excel, Pakettyp.Adb2012);
            Leveranser.FastPost(paket, "person.txt", "PERSON", 1);
            Leveranser.FastPost(paket, "ort.txt", "ORT", 9);
            var validering = Validering();
            validering.ValideraPaket(paket, isRalf: true);

            var poster = validering.Paketlogg.PosttypsloggLista;
            Assert.Equal(0, poster[0].AntalFel);
            // Positions are checked per record type: ORT's KOD starts at 9 with no field before it
            // in ORT, so it is flagged, while VARDE starts at 13 right after KOD ends at 12 and is
            // not.
            Assert.True(poster[1].FaltloggLista[0].StartJamforelseMedForegoendeSlut.IsFel);
            Assert.False(poster[1].FaltloggLista[1].StartJamforelseMedForegoendeSlut.IsFel);

            // A field without a data type (as an ADDML field without typeReference is read) is
            // reported by the data-type check.
            paket.Posttyps[0].Falts.First().Datatyp = null;
            validering.ValideraPaket(paket, isRalf: true);
            Assert.True(validering.Paketlogg.PosttypsloggLista[0].FaltloggLista[0].DatatypExistens.IsFel);
        }

        [Fact]
        public void FrammandeNyckelAngivenTvaGangerProvas()
        {
            var paket = Leveranser.P47();
            // Record type B, field BELOPP, which gets the same foreign key to A's BELOPP twice.
            var belopp = paket.GamlaFlatfiler[0].GamlaPosttyper[1].GamlaFalt[1];
            belopp.FrammandeNycklar.Add("data.dat.A.BELOPP");
            belopp.FrammandeNycklar.Add("data.dat.A.BELOPP");
            // DeriveMembers is run again so the added foreign keys are part of the derived data
            // before validation.
            paket.DeriveMembers();
            var validering = Validering();
            validering.ValideraPaket(paket, isRalf: true);

            MetadataFaltlogg logg = validering.Paketlogg.FilloggsLista[0].PosttypsloggLista[1].FaltloggLista[1];
            Assert.False(logg.FrammandeNyckelTillatetVarde.IsFel);
            Assert.False(logg.FrammandeNyckelPekarPaAnnanPost.IsFel);
        }

        [Fact]
        public void ImportpaketetsPosttyperLoggasUnderFilen()
        {
            var paket = Leveranser.P47();
            // Record type B is made to clash with A: the same new file name, a record-type
            // position of 2 where A uses 1, and BELOPP ending at 7 so start 2 to end 7 no longer
            // matches length 5.
            var b = paket.GamlaFlatfiler[0].GamlaPosttyper[1];
            b.NyttFilnamn = "data_A.txt";
            b.PTypStart = 2;
            b.GamlaFalt[1].Slut = 7;
            var validering = Validering();
            validering.ValideraPaket(paket, isRalf: true);

            MetadataPaketlogg logg = validering.Paketlogg;
            // For this package type the record-type logs sit under the file log, leaving the
            // package's own list empty.
            Assert.Empty(logg.PosttypsloggLista);
            MetadataFillogg fillogg = Assert.Single(logg.FilloggsLista);
            Assert.Equal(new[] { "A", "B" }, fillogg.PosttypsloggLista.Select(l => l.Posttyp.Namn));
            Assert.Equal(new[] { "data_A.txt" }, fillogg.NyaFilnamnsDubbletter.FelDictionary.Keys);
            Assert.Equal(new[] { "B" }, fillogg.PosttyperIFelPosition.FelLista.Select(p => p.Namn));
            Assert.Equal(0, fillogg.PosttypsloggLista[0].AntalFel);
            Assert.True(fillogg.PosttypsloggLista[1].FaltloggLista[1].StartSlutLangd.IsFel);
            // The three file-level errors are the duplicate new file name, B's record-type
            // position and BELOPP's start, end and length.
            Assert.Equal(3, fillogg.AntalFel);
        }

        [Fact]
        public void MetsRalfOchDisseminationHopparOverSinaKontroller()
        {
            var paket = Leveranser.Adb(PaketMetadatatyp.MetsEardMedAddml);
            paket.Projektkod = null;
            paket.NyaFlatfiler[0].Personregister = null;
            var validering = Validering();
            // A METS package validated for dissemination without isRalf reports neither the
            // missing project code nor the missing Personregister.
            validering.ValideraPaket(paket, isRalf: false, isDisseminationValidation: true);

            Assert.Equal(0, validering.Paketlogg.AntalFel);
            Assert.Equal(0, validering.Paketlogg.FilloggsLista[0].AntalFel);

            // An Excel package with an empty batch ID and no project code also gives no errors
            // under isRalf.
            var excel = Leveranser.Adb(batchId: "");
            excel.Projektkod = null;
            validering.ValideraPaket(excel, isRalf: true);
            Assert.Equal(0, validering.Paketlogg.AntalFel);
        }

        [Fact]
        public void MetsLeveransValideras()
        {
            // The METS and ADDML files name their schemas relative to the program folder, so the
            // current directory must be set first.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Paket paket;
            using (var s = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Metadata", "eard_mets.xml")))
                paket = new Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard.EardMetsParser().ParseMets(s);
            using (var s = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Metadata", "addml_db.xml")))
                new Soldatec.BusinessClasses.ElArk.LeveransMetadata.Addml.AddmlParser().ParseAddml(s, paket);
            var validering = Validering();
            validering.ValideraPaket(paket);

            MetadataPaketlogg logg = validering.Paketlogg;
            Assert.Empty(logg.EnklaFel);
            Assert.Equal(new[] { "Kontaktuppgifter för kontaktperson saknas." }, logg.Varningar);
            // File paths keep the separators as read, so data\sub\order lista.xml keeps its
            // backslashes and the space.
            Assert.Equal(new[] { @"data\kund.txt", @"data\sub\order lista.xml", "bilaga.pdf" }, logg.FilloggsLista.Select(f => f.Fil.FilnamnMedSokvag));
            Assert.Equal(new[] { "Behandling av personuppgifter saknas.", "Innehåll och tidpunkt saknas.", "Sekretessgrad hos myndigheten saknas.", "Uppgifternas ursprung saknas." },
                logg.FilloggsLista[0].EnklaFel);
            MetadataPosttypslogg kund = Assert.Single(logg.PosttypsloggLista);
            // Every field of the kund record type lacks a description, and the record type counts
            // two errors in all.
            Assert.Equal(2, kund.AntalFel);
            Assert.All(kund.FaltloggLista, f => Assert.True(f.FaltbeskrivningExistens.IsFel));
        }

        [Fact]
        public void KonverteratPaketValideras()
        {
            // Converting P47 changes the metadata type to Konverterat, which needs no client
            // during validation.
            var konverterat = Metadatakonvertering.ForkonverteraPaket(Leveranser.P47(), new Konverteringsflaggor());
            Assert.Equal(PaketMetadatatyp.Konverterat, konverterat.Metadatatyp);
            var validering = Validering();
            validering.ValideraPaket(konverterat);

            Assert.Equal(0, validering.Paketlogg.AntalFel);
            // Each converted file gets exactly one file log.
            Assert.Equal(konverterat.AllaFiler.Count, validering.Paketlogg.FilloggsLista.Count);
        }
    }
}
