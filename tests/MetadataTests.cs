/*
 * Exercises the delivery-metadata readers and writers: the eARD METS parser and writer, the ADDML
 * parser and writer, the FenriZa METS parser, P47 pre-conversion and the Excel workbook reader.
 * Most tests read fixtures from Data/Metadata under the test output folder, or edit fixture text
 * in memory and feed it back through Text, then assert on the Paket object that comes out. Writer
 * tests write into a fresh temporary folder, point the written schema location at the local
 * Schemas copy and parse the file again to check a round trip. Excel tests build their workbooks
 * with EPPlus through Flik1 and Arbetsbok, so each sheet layout under test is spelled out in the
 * test itself.
 */
using System.Text;
using System.Xml;
using OfficeOpenXml;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Addml;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Excel;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.FenriZa;
using Xunit;

namespace Kontroll.Tests;

// The Excel reader keeps its sheet layout in static state, so these tests do not run in parallel.
[Collection("Metadata")]
public class MetadataTests
{
    /// <summary>
    /// Runs once before the first test in this class, so every parser call below resolves relative
    /// schema references against the output folder; the File.Copy from "Schemas" in the FenriZa
    /// test also relies on this current directory.
    /// </summary>
    static MetadataTests()
    {
        // The input documents name their schemas relative to the program folder (Schemas/...).
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
    }

    /// <summary>
    /// Uses the application base folder, not the current directory, so DataPath("addml_db.xml")
    /// always gives &lt;base&gt;/Data/Metadata/addml_db.xml.
    /// </summary>
    private static string DataPath(string name) =>
        Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Metadata", name);

    /// <summary>
    /// Callers wrap the returned stream in using, so the fixture file is closed once the parser has
    /// read it.
    /// </summary>
    private static Stream Data(string name) => File.OpenRead(DataPath(name));

    /// <summary>
    /// Lets a test hand an edited copy of a fixture to a parser without writing it to disk; the
    /// text is encoded as UTF-8 bytes.
    /// </summary>
    private static Stream Text(string xml) => new MemoryStream(Encoding.UTF8.GetBytes(xml));

    private static string TempDir()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each call returns a new folder
        // name and tests never share one.
        var dir = Path.Combine(Path.GetTempPath(), "kontroll-metadata-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // ---------- eARD METS ----------

    [Fact]
    public void EardMetsParserReadsHeaderMetadataFilesAndDataFiles()
    {
        var parser = new EardMetsParser();
        Paket paket;
        // ParseMets returns the package and gathers its problems in XmlErrors, so an empty list is
        // what marks a clean parse.
        using (var s = Data("eard_mets.xml")) paket = parser.ParseMets(s);

        Assert.Empty(parser.XmlErrors);
        Assert.Equal(Pakettyp.Adb2012, paket.Typ);
        Assert.Equal(PaketMetadatatyp.MetsEardMedAddml, paket.Metadatatyp);
        Assert.Equal("Testverket", paket.Arkivbildare);
        Assert.Equal("ORG:2021001234", paket.ArkivbildareID);
        Assert.Equal("Kundregister 2020", paket.Beskrivning);
        Assert.Equal("addml.xml", paket.AddmlFil.Filnamn);
        Assert.Equal("premis.xml", paket.PremisFil.Filnamn);

        // The single flat data file comes back with a backslash between folder and name, although
        // METS hrefs use forward slashes.
        var kund = paket.NyaFlatfiler.Single();
        Assert.Equal(@"data\kund.txt", kund.FilnamnMedSokvag);
        Assert.Equal("cc33", kund.Checksumma);
        // file:/// with an escaped name
        var xml = paket.XmlFiler.Single();
        Assert.Equal(@"data\sub", xml.Sokvag);
        Assert.Equal("order lista.xml", xml.Filnamn);
        Assert.Equal("1.0", xml.Version);
        // bilaga.pdf sits in the package root, so its Sokvag is the empty string rather than null.
        var pdf = paket.AllaFiler.Single(f => f.Filnamn == "bilaga.pdf");
        Assert.Equal("", pdf.Sokvag);
        Assert.Equal(FileFormatType.Pdf, pdf.FilFormatInfo.Type);
        // Files sit in both data and data\sub, yet Mappar holds only "data".
        Assert.Equal(new[] { "data" }, paket.Mappar);
    }

    [Fact]
    public void EardMetsParserReportsUnknownDeliveryTypeAndMissingMandatoryValues()
    {
        // Each case below changes the valid fixture in exactly one place, so any error reported
        // comes from that edit alone.
        var text = File.ReadAllText(DataPath("eard_mets.xml"));

        var parser = new EardMetsParser();
        // An unknown delivery type still yields a package, but with Pakettyp.Unknown, a Swedish
        // error message and no files at all.
        var paket = parser.ParseMets(Text(text.Replace(">RA DB<", ">RA Okänd<")));
        Assert.Equal(Pakettyp.Unknown, paket.Typ);
        Assert.Contains("Leveranstypen 'RA Okänd' är okänd.", parser.XmlErrors);
        Assert.Empty(paket.AllaFiler);

        parser = new EardMetsParser();
        // With the archivist organisation's name removed, the error names the XPath of the missing
        // element; the returned package is not checked here.
        parser.ParseMets(Text(text.Replace("<mets:name>Testverket</mets:name>", "")));
        Assert.Contains(parser.XmlErrors, e => e.Contains("@ROLE='ARCHIVIST'][@TYPE='ORGANIZATION']/m:name saknas"));

        // A document that its schema rejects gives no package.
        parser = new EardMetsParser();
        Assert.Null(parser.ParseMets(Text(text.Replace("metsHdr", "header"))));
        Assert.NotEmpty(parser.XmlErrors);
    }

    [Fact]
    public void EardMetsWriterWritesMetsThatParsesBackToTheSameFiles()
    {
        Paket paket;
        // The package is built from ADDML, not METS, so the writer must produce METS from a
        // package that never had one.
        using (var s = Data("addml_db.xml")) paket = new AddmlParser().ParseAddml(s, null, Pakettyp.Adb2012);
        // Values that an Excel sheet or METS gives; this ADDML does not carry them.
        paket.Arkivbildare = "Testverket";
        paket.ArkivbildareID = "ORG:2021001234";
        paket.Systemnamn = "Kundsystemet";
        paket.LevererandeMyndighet = "Testverket IT";
        paket.DiarienummerLeveransöverenskommelse = "RA 2020-17";
        // The ADDML and PREMIS records are handed to the writer separately with their own size and
        // checksum; after the reread they show up as metadata files, which the final comparison
        // filters out.
        var addml = new Fil { Filnamn = "addml.xml", Storlek = 1200, Checksumma = "aa11" };
        var premis = new Fil { Filnamn = "premis.xml", Storlek = 800, Checksumma = "bb22" };
        var dir = TempDir();
        var fileName = Path.Combine(dir, "METS.xml");

        new EardMetsWriter(new MimeMapper()).WriteMetsToFile(paket, fileName, addml, premis, false);

        var doc = new XmlDocument();
        doc.Load(fileName);
        // XPath over the written METS needs the METS and XLink namespaces bound to prefixes; m and
        // xl are only the names used in these queries.
        var ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("m", "http://www.loc.gov/METS/");
        ns.AddNamespace("xl", "http://www.w3.org/1999/xlink");
        // The document ID is the bare output file name, METS.xml, with no folder.
        Assert.Equal("METS.xml", doc.SelectSingleNode("//m:metsHdr/m:metsDocumentID", ns).InnerText);
        Assert.Equal("Leveransspecifikation databaser RADAR 2012", doc.SelectSingleNode("//m:altRecordID[@TYPE='DELIVERYSPECIFICATION']", ns).InnerText);
        // A root-level file has no folder part, so its href is just "file:" followed by the name.
        var pdf = (XmlElement)doc.SelectSingleNode("//m:file[m:FLocat/@xl:href='file:bilaga.pdf']", ns);
        Assert.Equal("application/pdf", pdf.GetAttribute("MIMETYPE"));
        // ADMID points the file entry at the administrative section whose ID is techMD001.
        Assert.Equal("techMD001", pdf.GetAttribute("ADMID"));
        // Folders are joined with forward slashes and the space in "order lista.xml" is written as
        // %20.
        Assert.NotNull(doc.SelectSingleNode("//m:file/m:FLocat[@xl:href='file:data/sub/order%20lista.xml']", ns));
        // One fptr per data file; the ADDML fixture yields three data files, as the AddmlParser
        // tests below also count.
        Assert.Equal(3, doc.SelectNodes("//m:structMap//m:fptr", ns).Count);

        // The writer names a remote schema location; swapping in the local Schemas path lets the
        // parser validate against the copy in the output folder.
        var text = File.ReadAllText(fileName).Replace("http://xml.archive.example/METS/METS_eARD.xsd", "Schemas/METS_eARD.xsd");
        var parser = new EardMetsParser();
        var igen = parser.ParseMets(Text(text));
        Assert.Empty(parser.XmlErrors);
        Assert.Equal(Pakettyp.Adb2012, igen.Typ);
        Assert.Equal("addml.xml", igen.AddmlFil.Filnamn);
        // Sorting both sides makes the comparison ignore file order, and dropping metadata files
        // removes the addml.xml and premis.xml entries that exist only in the reread package.
        Assert.Equal(paket.AllaFiler.Select(f => f.FilnamnMedSokvag).OrderBy(x => x),
            igen.AllaFiler.Where(f => !f.IsMetadatafil).Select(f => f.FilnamnMedSokvag).OrderBy(x => x));
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// GetBilagor has to open the XML with a share mode that tolerates the read handle already open
    /// below, and it returns every attachment link as written, in document order.
    /// </summary>
    [Fact]
    public void EardMetsBlandatReadsTheAttachmentsOfAFileAnotherReaderHoldsOpen()
    {
        var dir = TempDir();
        var xsd = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Kontroll", "Xml", "erms.xsd");
        var fil = Path.Combine(dir, "erms.xml");
        // The copied fixture named its schema by a bare relative name, which would not resolve
        // from the temp folder, so the name is replaced with an absolute file URI to the schema in
        // the output folder.
        File.WriteAllText(fil, File.ReadAllText(Path.Combine(Path.GetDirectoryName(xsd), "erms.xml")).Replace(" erms.xsd", " " + new Uri(xsd).AbsoluteUri));

        // The other reader shares the file for reading only.
        using (File.OpenRead(fil))
            Assert.Equal(new[] { "bilagor/a.pdf", "bilagor/saknas.pdf" }, new EardMetsBlandat().GetBilagor(fil).Select(b => b.Lank));
        Directory.Delete(dir, true);
    }

    // ---------- ADDML ----------

    [Fact]
    public void AddmlParserBuildsAPackageWithFlatFilesRecordTypesAndDataObjects()
    {
        var parser = new AddmlParser();
        Paket paket;
        // A null existing package plus an explicit Pakettyp makes the parser create a new package
        // of that type.
        using (var s = Data("addml_db.xml")) paket = parser.ParseAddml(s, null, Pakettyp.Adb2012);

        Assert.Empty(parser.XmlErrors);
        Assert.Equal(Pakettyp.Adb2012, paket.Typ);
        Assert.Equal("Kundarkivet", paket.Arkivnamn);
        Assert.Equal("B2020-1", paket.BatchIDAktuell);
        // KUND and its two fields come from the flat file definition, with ID marked as the
        // primary key.
        var kund = paket.NyaFlatfiler.Single();
        Assert.Equal(@"data\kund.txt", kund.FilnamnMedSokvag);
        Assert.Equal(FileFormatType.Fixed, kund.FilFormatInfo.Type);
        Assert.Equal("ISO-8859-1", kund.Teckenuppsattning);
        Assert.Equal(2, kund.AntalPoster);
        Assert.Equal("KUND", kund.Posttyp.Namn);
        Assert.Equal(new[] { "ID", "NAMN" }, kund.Posttyp.NyaFalt.Select(f => f.Namn));
        Assert.True(kund.Posttyp.NyaFalt[0].Primarnyckel);
        // The XML file keeps the schema name given for it in the ADDML.
        Assert.Equal("order.xsd", paket.XmlFiler.Single().SchemaDTD);
        Assert.Equal("Avtal", paket.AllaFiler.Single(f => f.Filnamn == "bilaga.pdf").Kommentar);

        // A table name set on one file stays when another file's name is generated.
        var order = new NyFlatfil { Filnamn = "order.txt", Paket = paket };
        // AddFil links the new flat file into the package before any table name is set on kund.
        paket.AddFil(order);
        kund.Tabellnamn = "KUNDER";
        // order has no table name of its own and reads back its file name, "order.txt", unchanged.
        Assert.Equal("order.txt", order.Tabellnamn);
        Assert.Equal("KUNDER", kund.Tabellnamn);
    }

    [Fact]
    public void AddmlParserCompletesAMetsPackageIncludingFilesInTheRootFolder()
    {
        Paket mets;
        using (var s = Data("eard_mets.xml")) mets = new EardMetsParser().ParseMets(s);

        var parser = new AddmlParser();
        Paket paket;
        // Given an existing METS package and no type, ParseAddml fills that same instance instead
        // of creating one, adding record types, schema names and comments to the files the METS
        // already lists.
        using (var s = Data("addml_db.xml")) paket = parser.ParseAddml(s, mets);

        Assert.Empty(parser.XmlErrors);
        Assert.Same(mets, paket);
        // Three data files, not six: the ADDML entries merge with the METS entries, including
        // bilaga.pdf in the root folder, instead of being added beside them.
        Assert.Equal(3, paket.AllaFiler.Count(f => !f.IsMetadatafil));
        Assert.Equal("KUND", paket.NyaFlatfiler.Single().Posttyp.Namn);
        Assert.Equal("order.xsd", paket.XmlFiler.Single().SchemaDTD);
        Assert.Equal("Avtal", paket.AllaFiler.Single(f => f.Filnamn == "bilaga.pdf").Kommentar);

        // The same parser then builds a new package of its own.
        using (var s = Data("addml_db.xml")) paket = parser.ParseAddml(s, null, Pakettyp.Adb2012);
        // The parser carries no link to the earlier METS package into its next call.
        Assert.NotSame(mets, paket);
        Assert.Equal(Pakettyp.Adb2012, paket.Typ);
        Assert.Equal(3, paket.AllaFiler.Count);
    }

    [Fact]
    public void AddmlParserRejectsADocumentThatFailsItsSchema()
    {
        var parser = new AddmlParser();
        // Renaming the dataset element makes the document fail its schema, which yields null plus
        // at least one error.
        var text = File.ReadAllText(DataPath("addml_db.xml")).Replace("addml:dataset", "addml:datamangd");
        Assert.Null(parser.ParseAddml(Text(text), null, Pakettyp.Adb2012));
        Assert.NotEmpty(parser.XmlErrors);
    }

    [Fact]
    public void AddmlWriterWritesAddmlThatParsesBackToTheSamePackage()
    {
        Paket paket;
        using (var s = Data("addml_db.xml")) paket = new AddmlParser().ParseAddml(s, null, Pakettyp.Adb2012);
        var dir = TempDir();
        var fileName = Path.Combine(dir, "addml.xml");

        AddmlWriter.WriteAddmlToFile(paket, fileName);

        // Same schema-location swap as in the METS round trip, here for the ADDML schema.
        var text = File.ReadAllText(fileName).Replace("http://xml.archive.example/addml/addml.xsd", "Schemas/addml.xsd");
        var parser = new AddmlParser();
        var igen = parser.ParseAddml(Text(text), null, Pakettyp.Adb2012);
        Assert.Empty(parser.XmlErrors);
        Assert.Equal(paket.Beskrivning, igen.Beskrivning);
        Assert.Equal(paket.AllaFiler.Select(f => f.FilnamnMedSokvag).OrderBy(x => x),
            igen.AllaFiler.Select(f => f.FilnamnMedSokvag).OrderBy(x => x));
        var kund = igen.NyaFlatfiler.Single();
        Assert.Equal("KUND", kund.Posttyp.Namn);
        Assert.Equal(new[] { "ID", "NAMN" }, kund.Posttyp.NyaFalt.Select(f => f.Namn));
        // End positions survive the write and reread: ID ends at 4 and NAMN at 12.
        Assert.Equal(new int?[] { 4, 12 }, kund.Posttyp.NyaFalt.Select(f => f.Slut));
        // Compared in lower case so the check holds whether the encoding is written as utf-8 or
        // UTF-8.
        Assert.Equal("utf-8", igen.XmlFiler.Single().Teckenuppsattning.ToLower());

        // Without the prefix the ADDML namespace is the default one.
        AddmlWriter.WriteAddmlToFile(paket, fileName, false);
        text = File.ReadAllText(fileName).Replace("http://xml.archive.example/addml/addml.xsd", "Schemas/addml.xsd");
        parser = new AddmlParser();
        igen = parser.ParseAddml(Text(text), null, Pakettyp.Adb2012);
        Assert.Empty(parser.XmlErrors);
        Assert.Equal("KUND", igen.NyaFlatfiler.Single().Posttyp.Namn);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void AddmlWriterWritesP47FilesByFileNameWithTheirRecordTypes()
    {
        // A delimited P47 file: the separator is written from the file itself.
        var text = File.ReadAllText(DataPath("addml_p47.xml")).Replace(
            "<addml:fixedFileFormat><addml:recordSeparator>CR+LF</addml:recordSeparator></addml:fixedFileFormat>",
            "<addml:delimFileFormat><addml:recordSeparator>CR+LF</addml:recordSeparator><addml:fieldSeparatingChar>;</addml:fieldSeparatingChar></addml:delimFileFormat>");
        // AdbProjekt47 selects the older model, in which flat files go into GamlaFlatfiler and
        // each can hold several record types.
        var paket = new AddmlParser().ParseAddml(Text(text), null, Pakettyp.AdbProjekt47);
        var dir = TempDir();
        var fileName = Path.Combine(dir, "addml.xml");

        AddmlWriter.WriteAddmlToFile(paket, fileName);

        text = File.ReadAllText(fileName).Replace("http://xml.archive.example/addml/addml.xsd", "Schemas/addml.xsd");
        // Checked on the raw text because the packed_dec field type must appear in the output as a
        // fieldType element named packed_dec.
        Assert.Contains("<addml:fieldType name=\"packed_dec\">", text);
        var parser = new AddmlParser();
        var igen = parser.ParseAddml(Text(text), null, Pakettyp.AdbProjekt47);
        Assert.Empty(parser.XmlErrors);
        var fil = igen.GamlaFlatfiler.Single();
        // The P47 flat file is known by its bare name, KUNDREG, with no extension.
        Assert.Equal("KUNDREG", fil.Filnamn);
        Assert.Equal(";", fil.Separationstecken);
        Assert.Equal(new[] { "KUND", "ORDER" }, fil.GamlaPosttyper.Select(p => p.Namn));
        Assert.Equal(new[] { "PTYP", "ID", "BELOPP" }, fil.GamlaPosttyper[0].GamlaFalt.Select(f => f.Namn));
        // PTYP, the first field of KUND's field list, is the field the file reports as its
        // Posttypsfalt.
        Assert.Equal("PTYP", fil.Posttypsfalt.Namn);

        // A new-style flat file in a P47 package points at its definition by file name too.
        using (var s = Data("addml_db.xml")) paket = new AddmlParser().ParseAddml(s, null, Pakettyp.Adb2012);
        // Only Typ is changed after parsing, so a package built as Adb2012 goes through the
        // writer's P47 path.
        paket.Typ = Pakettyp.AdbProjekt47;
        AddmlWriter.WriteAddmlToFile(paket, fileName);
        var doc = new XmlDocument();
        doc.Load(fileName);
        var ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("a", "http://xml.archive.example/addml");
        // With one flat file in the fixture, the first definition and first flatFile are the only
        // ones, and the reference must equal the definition's name.
        Assert.Equal(doc.SelectSingleNode("//a:flatFileDefinition/@name", ns).Value, doc.SelectSingleNode("//a:flatFile/@definitionReference", ns).Value);
        Directory.Delete(dir, true);
    }

    // ---------- P47: derived members and pre-conversion ----------

    [Fact]
    public void P47PackageDerivesConversionNeedsAndIsPreconvertedOnAClone()
    {
        var parser = new AddmlParser();
        Paket paket;
        using (var s = Data("addml_p47.xml")) paket = parser.ParseAddml(s, null, Pakettyp.AdbProjekt47);
        Assert.Empty(parser.XmlErrors);

        // None of these four flags is set by the test; each one comes out of parsing the P47
        // fixture.
        Assert.True(paket.SkaEbcdicKonverteras);
        Assert.True(paket.SkaPosttypKonverteras);
        Assert.True(paket.SkaPackadeFaltKonverteras);
        Assert.True(paket.SkaFillerFaltBlankas);
        // In a P47 package the batch ID read from ADDML ends up as the original batch ID.
        Assert.Equal("P47-1", paket.BatchIDOriginal);
        var fil = paket.GamlaFlatfiler.Single();
        Assert.Equal("PTYP", fil.Posttypsfalt.Namn);
        // Every record type is marked as present in the flat file before conversion, and the
        // asserts below expect both KUND and ORDER in the output.
        foreach (var p in paket.Posttyps) p.FinnsIFlatfilen = true;

        // All six conversion flags are on; the result is a separate package, as the last two
        // asserts confirm by finding the source unchanged.
        var konverterat = Metadatakonvertering.ForkonverteraPaket(paket, new Konverteringsflaggor(true, true, true, true, true, true));

        Assert.Equal(PaketMetadatatyp.Konverterat, konverterat.Metadatatyp);
        // The single KUNDREG file comes out as two flat files, one per record type.
        Assert.Equal(2, konverterat.GamlaFlatfiler.Count);
        // Every output file has ISO-8859-1 instead of the source's EBCDIC.
        Assert.All(konverterat.GamlaFlatfiler, f => Assert.Equal("ISO-8859-1", f.Teckenuppsattning));
        var kund = konverterat.GamlaFlatfiler.SelectMany(f => f.GamlaPosttyper).Single(p => p.Namn == "KUND");
        var belopp = kund.GamlaFalt.Single(f => f.Namn == "BELOPP");
        // The packed_dec field BELOPP comes out as an integer of length 8.
        Assert.Equal("integer", belopp.Datatyp);
        Assert.Equal(8, belopp.Langd);
        var order = konverterat.GamlaFlatfiler.SelectMany(f => f.GamlaPosttyper).Single(p => p.Namn == "ORDER");
        Assert.Equal("string", order.GamlaFalt.Single(f => f.Namn == "RESERV").Datatyp);
        // The output file names start with the source name followed by ".A".
        Assert.Contains(konverterat.AllaFiler, f => f.Filnamn.StartsWith("KUNDREG.A"));

        // The package that was converted is left as it was.
        Assert.Equal("packed_dec", paket.GamlaFlatfiler.Single().GamlaPosttyper.Single(p => p.Namn == "KUND").GamlaFalt.Single(f => f.Namn == "BELOPP").Datatyp);
        Assert.Equal("EBCDIC", paket.GamlaFlatfiler.Single().Teckenuppsattning);
    }

    [Fact]
    public void RepeatingGroupsAreLiftedPerRecordTypeWithoutRecordTypeSplitting()
    {
        var dir = TempDir();
        // Sheet 2 lists one fixed file; on sheet 3 KUND and ORDER each have a level-1 repeating
        // group (TEL spanning 2..9, RAD spanning 2..5) holding a level-2 field, and ORDER also has
        // ONR at 6..9 after its group.
        var path = Arbetsbok(dir, Flik1(InternRubriker),
            new[]
            {
                new[] { "Filnamn", "Filtyp", "Version", "Storlek", "Teckenuppsättning", "Postslutsmarkör", "Postslutsmarkörens teckenuppsättning", "Antal poster" },
                new[] { "KUNDREG", "fixed", "", "80", "ISO-8859-1", "", "", "10" },
            },
            new[]
            {
                new[] { "Filnamn", "Posttyp", "Nytt filnamn", "Underpost till", "Fältnamn", "Fältnivå", "Datatyp", "Start", "Slut", "Längd", "Beskrivning", "Posttypsfält", "Primärnyckel", "Främmande nyckel", "Min", "Max", "Kommentar" },
                new[] { "KUNDREG", "KUND", "", "", "PTYP", "1", "string", "1", "1", "1", "", "ja" },
                new[] { "", "", "", "", "TEL", "1", "rep_grupp_fixed", "2", "9", "8" },
                new[] { "", "", "", "", "NR", "2", "string", "1", "4", "4" },
                new[] { "", "ORDER", "", "", "PTYP", "1", "string", "1", "1", "1", "", "ja" },
                new[] { "", "", "", "", "RAD", "1", "rep_grupp_fixed", "2", "5", "4" },
                new[] { "", "", "", "", "VARA", "2", "string", "1", "2", "2" },
                new[] { "", "", "", "", "ONR", "1", "string", "6", "9", "4" },
            });
        // The folder is removed right after reading, since the conversion below needs only the
        // package in memory.
        var paket = new ExcelAnropare().LäsOchVerifiera(path);
        Directory.Delete(dir, true);

        // Only the second and sixth flags are on here, while the full conversion test above passes
        // all six.
        var konverterat = Metadatakonvertering.ForkonverteraPaket(paket, new Konverteringsflaggor(false, true, false, false, false, true));

        // ORDER's fields move left by its own group alone, not by KUND's too.
        var onr = konverterat.GamlaFlatfiler.SelectMany(f => f.GamlaPosttyper).Single(p => p.Namn == "ORDER").GamlaFalt.Single(f => f.Namn == "ONR");
        // Worked case: ONR starts at 6..9 and moves left by RAD's length of 4 to 2..5; also
        // subtracting KUND's TEL length of 8 would give negative positions.
        Assert.Equal((2, 5), (onr.Start, onr.Slut));
    }

    // ---------- FenriZa (SCB METS) ----------

    [Fact]
    public void FenriZaParserReadsScbMetsAndItsAddmlGivesTheLorviraPackage()
    {
        var parser = new FenriZaParser();
        Paket mets;
        // FenriZaParser reads the fixture as a Scb package and records its ADDML and PREMIS files
        // as it does for eARD.
        using (var s = Data("scb_mets.xml")) mets = parser.ParseMets(s);

        Assert.Empty(parser.XmlErrors);
        Assert.Equal(Pakettyp.Scb, mets.Typ);
        Assert.Equal("Statistikmyndigheten", mets.Arkivbildare);
        Assert.Equal("scb_addml.xml", mets.AddmlFil.Filnamn);
        Assert.Equal("premis.xml", mets.PremisFil.Filnamn);
        // A name with a space comes back unescaped, with a backslash before the folder name, and
        // rapport.pdf sits in the root.
        Assert.Contains(mets.AllaFiler, f => f.FilnamnMedSokvag == @"data\lon 2019.txt" && f.Checksumma == "ef56");
        Assert.Contains(mets.AllaFiler, f => f.FilnamnMedSokvag == "rapport.pdf");

        // Only the schemas in Schemas/ are read; a schema named elsewhere is not loaded.
        var xsd = Path.Combine(TempDir(), "METS_eARD.xsd");
        File.Copy(Path.Combine("Schemas", "METS_eARD.xsd"), xsd);
        var annanParser = new FenriZaParser();
        Assert.Null(annanParser.ParseMets(Text(File.ReadAllText(DataPath("scb_mets.xml")).Replace("Schemas/METS_eARD.xsd", new Uri(xsd).AbsoluteUri))));
        // Exactly one error, a general message that carries no detail from the validator.
        Assert.Equal("Filen kunde inte valideras.", Assert.Single(annanParser.XmlErrors));

        var addmlParser = new AddmlParser();
        Paket paket;
        // The METS package from above is completed from the ADDML for the same delivery, and its
        // type stays Scb.
        using (var s = Data("scb_addml.xml")) paket = addmlParser.ParseAddml(s, mets);

        Assert.Empty(addmlParser.XmlErrors);
        Assert.Equal(Pakettyp.Scb, paket.Typ);
        Assert.Equal("ORG:2021000837", paket.ArkivbildareID);
        Assert.Equal("Lönestatistik 2019", paket.Beskrivning);
        Assert.Equal("2019-12-31", paket.Slutdatum);
        var lon = paket.NyaFlatfiler.Single();
        Assert.Equal(FileFormatType.Separated, lon.FilFormatInfo.Type);
        Assert.Equal(";", lon.Separationstecken);
        Assert.Equal("LON", lon.Posttyp.Namn);

        // Reused for a package of its own, the parser reads no LORVIRA values.
        using (var s = Data("addml_db.xml")) paket = addmlParser.ParseAddml(s, null, Pakettyp.Adb2012);
        // Metadatatyp stays Unknown and ArkivbildareID stays null, so nothing read during the
        // earlier Scb parse reaches the new package.
        Assert.Equal(PaketMetadatatyp.Unknown, paket.Metadatatyp);
        Assert.Null(paket.ArkivbildareID);
    }

    // ---------- Excel ----------

    internal static readonly string[] AdbRubriker =
    {
        "Soldatecs diarienummer leveransöverenskommelse", "Soldatecs diarienummer leverans", "Beskrivning av leveransen",
        "Arkivbildare", "Organisationsnummer arkivbildare", "Levererande myndighet", "Organisationsnummer levererande myndighet",
        "Servicebyrå/Konsult", "Kontaktperson för leverans", "Telefonnummer till kontaktperson", "E-post-adress till kontaktperson",
        "Kostnadsställe", "Kontaktperson för e-fakturering", "Arkivets namn", "Systemets namn", "Uttagets startdatum",
        "Uttagets slutdatum", "Kommentar", "Projektkod", "Accessions-ID", "Batch-ID"
    };

    /// <summary>
    /// Headings of the internal sheet type: compared with AdbRubriker it lacks the cost-centre,
    /// e-invoicing contact and plain Batch-ID rows and adds converted and original batch IDs plus
    /// Excelarkstyp.
    /// </summary>
    private static readonly string[] InternRubriker =
    {
        "Soldatecs diarienummer leveransöverenskommelse", "Soldatecs diarienummer leverans", "Beskrivning av leveransen",
        "Arkivbildare", "Organisationsnummer arkivbildare", "Levererande myndighet", "Organisationsnummer levererande myndighet",
        "Servicebyrå/Konsult", "Kontaktperson för leverans", "Telefonnummer till kontaktperson", "E-post-adress till kontaktperson",
        "Arkivets namn", "Systemets namn", "Uttagets startdatum", "Uttagets slutdatum", "Kommentar",
        "Batch-ID konverterat", "Batch-ID original", "Projektkod", "Accessions-ID", "Excelarkstyp"
    };

    /// <summary>
    /// Sheet 1 as a two-column table: a header row, then one row per heading with fixed values for
    /// archivist, number, dates, batch IDs and sheet type, and "x" for the rest. The number is
    /// given bare as 2021001234, while the tests expect ORG:2021001234, so the reader adds the
    /// prefix; Uttagsdatum takes the start date.
    /// </summary>
    private static string[][] Flik1(IEnumerable<string> rubriker) =>
        new[] { new[] { "Uppgift", "Värde" } }.Concat(rubriker.Select(r => new[] { r, r switch
        {
            "Arkivbildare" => "Testverket",
            "Organisationsnummer arkivbildare" => "2021001234",
            "Uttagets startdatum" or "Uttagsdatum" => "2019-01-01",
            "Uttagets slutdatum" => "2019-12-31",
            "Batch-ID" or "Batch-ID original" => "B1",
            "Batch-ID konverterat" => "B2",
            "Excelarkstyp" => "RA-intern",
            _ => "x"
        } })).ToArray();

    /// <summary>
    /// Writes one worksheet per jagged array, named Flik1, Flik2 and so on, with value [r][c] going
    /// to the 1-based cell [r+1, c+1]; the random file name lets several workbooks share one
    /// folder.
    /// </summary>
    internal static string Arbetsbok(string dir, params string[][][] blad)
    {
        var path = Path.Combine(dir, "leverans" + Guid.NewGuid().ToString("N") + ".xlsx");
        using (var package = new ExcelPackage(new FileInfo(path)))
        {
            for (var b = 0; b < blad.Length; b++)
            {
                var ws = package.Workbook.Worksheets.Add("Flik" + (b + 1));
                for (var r = 0; r < blad[b].Length; r++)
                    for (var c = 0; c < blad[b][r].Length; c++)
                        if (blad[b][r][c] != "")
                            ws.Cells[r + 1, c + 1].Value = blad[b][r][c];
            }

            package.Save();
        }

        return path;
    }

    /// <summary>
    /// No sheet type is passed to the reader, so each workbook must be recognised from its sheets;
    /// ExternADB and Intern have three sheets, ExternXML and Webb two.
    /// </summary>
    [Theory]
    [InlineData("ExternADB")]
    [InlineData("ExternXML")]
    [InlineData("Webb")]
    [InlineData("Intern")]
    public void ExcelAnropareReadsEachSheetType(string typ)
    {
        var dir = TempDir();
        string path;
        switch (typ)
        {
            // A fixed and a separated file; on the fields sheet a blank Posttyp cell continues the
            // record type above, and KUNDID gives its foreign key as TABLE.FIELD.
            case "ExternADB":
                path = Arbetsbok(dir, Flik1(AdbRubriker),
                    new[]
                    {
                        new[] { "Filnamn", "Posttypnamn", "Filtyp", "Version", "Separationstecken", "Storlek", "Teckenuppsättning", "Postslutsmarkör", "Antal poster", "Sökväg", "Innehåll", "Population", "Sekretess", "Personregister", "Ursprung", "Kommentar" },
                        new[] { "kund.txt", "KUND", "fixed", "", "", "24", "ISO-8859-1", "CR+LF", "2", "data" },
                        new[] { "order.txt", "ORDER", "separated", "", ";", "30", "UTF-8", "LF", "3", "data" },
                    },
                    new[]
                    {
                        new[] { "Posttyp", "Fältnamn", "Datatyp", "Start", "Slut", "Längd", "Beskrivning", "Primärnyckel", "Främmande nyckel", "Min", "Max", "Kommentar" },
                        new[] { "KUND", "ID", "integer", "1", "4", "4", "", "ja" },
                        new[] { "", "NAMN", "string", "5", "12", "8" },
                        new[] { "ORDER", "ONR", "integer", "", "", "", "", "ja" },
                        new[] { "", "KUNDID", "integer", "", "", "", "", "", "KUND.ID" },
                    });
                break;
            // The Sökväg value "xml" puts order.xml in the xml folder, checked below as
            // xml\order.xml.
            case "ExternXML":
                path = Arbetsbok(dir, Flik1(AdbRubriker),
                    new[]
                    {
                        new[] { "Filnamn", "Filtyp", "Version", "Schema/DTD", "XSLT", "CSS", "Storlek", "Teckenuppsättning", "Sökväg" },
                        new[] { "order.xml", "xml", "1.0", "order.xsd", "", "", "120", "UTF-8", "xml" },
                        new[] { "order.xsd", "xsd", "1.0", "", "", "", "80", "UTF-8", "xml" },
                    });
                break;
            // The web layout drops the end-date heading and renames the start date to Uttagsdatum.
            case "Webb":
                path = Arbetsbok(dir, Flik1(AdbRubriker.Where(r => r != "Uttagets slutdatum").Select(r => r == "Uttagets startdatum" ? "Uttagsdatum" : r)),
                    new[]
                    {
                        new[] { "Filnamn", "Filtyp", "Version", "Storlek", "Teckenuppsättning", "Speltid (endast audio och video)", "Sökväg", "Sekretess", "Personregister", "Kommentar" },
                        new[] { "index.html", "html", "5", "300", "UTF-8", "", "www" },
                        new[] { "film.mp4", "mp4", "", "9000", "", "00:01:30", "www\\media" },
                    });
                break;
            // In the internal fields sheet a blank Filnamn continues the file above, so BELOPP
            // joins KUNDREG's record type.
            default:
                path = Arbetsbok(dir, Flik1(InternRubriker),
                    new[]
                    {
                        new[] { "Filnamn", "Filtyp", "Version", "Storlek", "Teckenuppsättning", "Postslutsmarkör", "Postslutsmarkörens teckenuppsättning", "Antal poster", "Innehåll", "Population", "Sekretess", "Personregister", "Ursprung", "Kommentar" },
                        new[] { "KUNDREG", "fixed", "", "80", "EBCDIC", "", "", "10" },
                        new[] { "LOGG", "fixed", "", "40", "EBCDIC", "", "", "5" },
                    },
                    new[]
                    {
                        new[] { "Filnamn", "Posttyp", "Nytt filnamn", "Underpost till", "Fältnamn", "Fältnivå", "Datatyp", "Start", "Slut", "Längd", "Beskrivning", "Posttypsfält", "Primärnyckel", "Främmande nyckel", "Min", "Max", "Kommentar" },
                        new[] { "KUNDREG", "KUND", "", "", "ID", "1", "string", "1", "4", "4" },
                        new[] { "", "", "", "", "BELOPP", "1", "packed_dec", "5", "8", "4" },
                        new[] { "LOGG", "HANDELSE", "", "", "TEXT", "1", "string", "1", "40", "40" },
                    });
                break;
        }

        var anropare = new ExcelAnropare();
        var paket = anropare.LäsOchVerifiera(path);
        // The workbook is no longer needed once read, so the folder is removed before the asserts
        // and goes even if one of them fails.
        Directory.Delete(dir, true);

        Assert.Empty(anropare.Fel);
        Assert.Equal(PaketMetadatatyp.Excel, paket.Metadatatyp);
        Assert.Equal("Testverket", paket.Arkivbildare);
        Assert.Equal("ORG:2021001234", paket.ArkivbildareID);
        Assert.Equal("2019-01-01", paket.Startdatum);
        // Every layout above lists exactly two files.
        Assert.Equal(2, paket.AllaFiler.Count);
        switch (typ)
        {
            case "ExternADB":
                Assert.Equal(Pakettyp.Adb2012, paket.Typ);
                Assert.Equal("2019-12-31", paket.Slutdatum);
                Assert.Equal("B1", paket.BatchIDAktuell);
                var order = paket.NyaFlatfiler.Single(f => f.Filnamn == "order.txt");
                Assert.Equal(";", order.Separationstecken);
                Assert.Equal(3, order.AntalPoster);
                Assert.Equal(new[] { "ONR", "KUNDID" }, order.Posttyp.NyaFalt.Select(f => f.Namn));
                Assert.Equal("KUND.ID", order.Posttyp.NyaFalt[1].FrammandeNycklar.Single());
                Assert.True(paket.NyaFlatfiler.Single(f => f.Filnamn == "kund.txt").Posttyp.NyaFalt[0].Primarnyckel);
                break;
            case "ExternXML":
                Assert.Equal(Pakettyp.Xml2012, paket.Typ);
                Assert.Equal("order.xsd", paket.XmlFiler.Single(f => f.Filnamn == "order.xml").SchemaDTD);
                Assert.Equal(@"xml\order.xml", paket.XmlFiler.Single(f => f.Filnamn == "order.xml").FilnamnMedSokvag);
                break;
            case "Webb":
                Assert.Equal(Pakettyp.Webb2012, paket.Typ);
                // The web layout has no end date of its own, so Slutdatum equals the start date,
                // 2019-01-01.
                Assert.Equal("2019-01-01", paket.Slutdatum);
                var film = paket.AllaFiler.Single(f => f.Filnamn == "film.mp4");
                Assert.IsType<AudioVisuellFil>(film);
                // The mp4 row becomes an AudioVisuellFil whose play time keeps the text written in
                // the sheet.
                Assert.Equal("00:01:30", film.Speltid);
                Assert.Equal(9000, film.Storlek);
                break;
            default:
                Assert.Equal(Pakettyp.AdbProjekt47, paket.Typ);
                Assert.Equal("B1", paket.BatchIDOriginal);
                Assert.Equal("B2", paket.BatchIDNy);
                var kundreg = paket.GamlaFlatfiler.Single(f => f.Filnamn == "KUNDREG");
                Assert.Equal(new[] { "ID", "BELOPP" }, kundreg.GamlaPosttyper.Single().GamlaFalt.Select(f => f.Namn));
                Assert.Equal("HANDELSE", paket.GamlaFlatfiler.Single(f => f.Filnamn == "LOGG").GamlaPosttyper.Single().Namn);
                // The EBCDIC files and the packed_dec field turn on the matching P47 conversion
                // flags without any extra setup.
                Assert.True(paket.SkaEbcdicKonverteras);
                Assert.True(paket.SkaPackadeFaltKonverteras);
                break;
        }
    }

    [Fact]
    public void ExcelAnropareReadsALayoutWithoutColumnsOfTheLayoutBefore()
    {
        var dir = TempDir();
        // An XML layout with only four of its headings is still accepted, so trailing columns may
        // be absent.
        Assert.NotNull(new ExcelAnropare().LäsOchVerifiera(Arbetsbok(dir, Flik1(AdbRubriker),
            new[] { new[] { "Filnamn", "Filtyp", "Version", "Schema/DTD" }, new[] { "a.xml", "xml", "1.0", "a.xsd" } })));

        // The database layout has no schema column, so its XML file gets no schema.
        var paket = new ExcelAnropare().LäsOchVerifiera(Arbetsbok(dir, Flik1(AdbRubriker),
            new[] { new[] { "Filnamn", "Posttypnamn", "Filtyp", "Version" }, new[] { "b.xml", "", "xml", "1.0" } }));
        Directory.Delete(dir, true);
        // The missing schema column gives an empty string, not null.
        Assert.Equal("", paket.XmlFiler.Single().SchemaDTD);
    }

    [Fact]
    public void ExcelAnropareRejectsWorkbooksOfTheWrongShape()
    {
        var dir = TempDir();
        // Six arbitrary headings that match no known layout.
        var fem = new[] { new[] { "A", "B", "C", "D", "E", "F" }, new[] { "1", "2", "3", "4", "5", "6" } };

        var anropare = new ExcelAnropare();
        // A workbook with sheet 1 alone fails the sheet-count check; the message ends with a
        // newline.
        Assert.Null(anropare.LäsOchVerifiera(Arbetsbok(dir, Flik1(AdbRubriker))));
        Assert.Equal("Excelfilen ska bestå av två-tre blad.\n", anropare.Fel.Single());

        anropare = new ExcelAnropare();
        Assert.Null(anropare.LäsOchVerifiera(Arbetsbok(dir, Flik1(AdbRubriker), fem)));
        Assert.StartsWith("Excelarks-typen kunde inte identifieras.", anropare.Fel.Single());

        // A second sheet with fewer than six columns is not identified either.
        anropare = new ExcelAnropare();
        Assert.Null(anropare.LäsOchVerifiera(Arbetsbok(dir, Flik1(AdbRubriker), new[] { new[] { "A", "B" }, new[] { "1", "2" } })));
        Assert.StartsWith("Excelarks-typen kunde inte identifieras.", anropare.Fel.Single());

        // A misspelt heading on sheet 1 lists the headings the template wants.
        var felstavad = Flik1(AdbRubriker.Select(r => r == "Arkivbildare" ? "Arkivbildar" : r));
        anropare = new ExcelAnropare();
        Assert.Null(anropare.LäsOchVerifiera(Arbetsbok(dir, felstavad,
            new[] { new[] { "Filnamn", "Filtyp", "Version", "Schema/DTD" }, new[] { "a.xml", "xml" } })));
        // The first error is the heading message; each expected heading follows as its own entry,
        // so "Arkivbildare" appears alone in the list.
        Assert.Equal("Någon rubrik i flik 1 saknas eller är felstavad. Flik 1 ska ha följande rubriker:", anropare.Fel[0]);
        Assert.Contains("Arkivbildare", anropare.Fel);

        // An internal workbook without its third sheet is read without field descriptions.
        anropare = new ExcelAnropare();
        // This second sheet has only five columns yet is accepted, unlike the two-column sheet
        // above, and with no third sheet the package has no record types.
        var paket = anropare.LäsOchVerifiera(Arbetsbok(dir, Flik1(InternRubriker),
            new[] { new[] { "Filnamn", "Filtyp", "Version", "Storlek", "Teckenuppsättning" }, new[] { "KUNDREG", "fixed", "", "80", "EBCDIC" } }));
        Assert.Empty(anropare.Fel);
        Assert.Empty(paket.Posttyps);
        Directory.Delete(dir, true);
    }
}
