/*
 * Tests reading, checking and writing PREMIS files for the P47 delivery (batch B100, new batch
 * B101, one fixed file data.dat). PremisParser puts checksums and events onto an existing Paket
 * and collects problems in XmlErrors instead of throwing. PremisValidator checks selected
 * mandatory tags against expected batch IDs. PremisWriter writes a PREMIS file for an original or
 * a converted delivery, or adds a service-note event to an existing file. Broken inputs are made
 * by cutting parts out of the sample premis.xml with regular expressions, and written files are
 * read back through XPath under the prefix p.
 */
using System.Xml;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis;
using Soldatec.Text.Flatfiler.Konvertering;
using Xunit;

namespace Kontroll.Tests
{
    public class PremisTests
    {
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Premis");

        /// <summary>
        /// The current directory is process-wide, so once set here it holds for every test that
        /// runs later in the same process.
        /// </summary>
        static PremisTests()
        {
            // The PREMIS files name their schema relative to the program folder (Schemas/...).
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Each call makes a new uniquely named folder, so tests writing premis.xml never write
        /// over each other's files.
        /// </summary>
        private static string TempFil(string namn)
        {
            string dir = Path.Combine(Path.GetTempPath(), "premistest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, namn);
        }

        /// <summary>
        /// Each pattern is removed with Singleline, so .* also spans line breaks and is greedy: the
        /// agent pattern removes everything from the first opening agent tag to the last closing
        /// one.
        /// </summary>
        private static MemoryStream PremisUtan(params string[] borttaget)
        {
            string premis = File.ReadAllText(Path.Combine(Data, "premis.xml"));
            foreach (string monster in borttaget)
                premis = System.Text.RegularExpressions.Regex.Replace(premis, monster, "", System.Text.RegularExpressions.RegexOptions.Singleline);
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(premis));
        }

        private static XmlNamespaceManager Ns(XmlDocument doc)
        {
            var ns = new XmlNamespaceManager(doc.NameTable);
            // The URI must match the namespace in the written and sample files exactly, or every
            // XPath query returns nothing.
            ns.AddNamespace("p", "http://xml.archive.example/PREMIS");
            return ns;
        }

        [Fact]
        public void ParsePremisGerFilernaChecksummorOchEvents()
        {
            var paket = Leveranser.P47();
            var parser = new PremisParser();
            using (var stream = File.OpenRead(Path.Combine(Data, "premis.xml")))
            {
                // ParsePremis fills the package it is given and returns that same instance.
                Assert.Same(paket, parser.ParsePremis(stream, paket));
            }

            Assert.Empty(parser.XmlErrors);
            Fil fil = paket.AllaFiler.Single();
            // The single file of P47 receives the checksum and its type from the file's PREMIS
            // object, and the file's checksum event is attached to it.
            Assert.Equal("0cc175b9c0f1b6a831c399e269772661", fil.Checksumma);
            Assert.Equal("MD5", fil.ChecksummaTyp);
            Assert.Equal("Generering av checksumma", Assert.Single(fil.PremisEventList).EventType);
            // The service-note event is kept on the package rather than on a file.
            Assert.Equal("Tjänsteanteckningar", paket.PremisTjansteanteckningEvent.EventType);
            Assert.Contains("Anteckning", paket.PremisTjansteanteckningEvent.EventOutcomeDetailExtension);
        }

        [Fact]
        public void ParsePremisMedFilSomInteFinnsIPaketet()
        {
            var paket = Leveranser.P47();
            // Renaming the package's file leaves the PREMIS reference to data.dat unmatched, which
            // yields exactly one error message naming that file.
            paket.AllaFiler[0].Filnamn = "annan.dat";
            var parser = new PremisParser();
            using (var stream = File.OpenRead(Path.Combine(Data, "premis.xml")))
            {
                parser.ParsePremis(stream, paket);
            }

            Assert.Equal(new[] { "Filnamnet data.dat existerar inte i korresponderande ADDML-fil" }, parser.XmlErrors);
        }

        [Fact]
        public void ParsePremisMedSaknadeElementGerFel()
        {
            var paket = Leveranser.P47();
            var parser = new PremisParser();
            // Three cuts: all agent elements, the package object's identifier value B100, and the
            // text B100/data.dat after a linkingObjectIdentifierValue tag (the lookbehind keeps
            // the tag, so the value becomes empty).
            using (var stream = PremisUtan("<premis:agent>.*</premis:agent>", "<premis:objectIdentifierValue>B100</premis:objectIdentifierValue>",
                "(?<=<premis:linkingObjectIdentifierValue>)B100/data.dat"))
            {
                Assert.Same(paket, parser.ParsePremis(stream, paket));
            }

            Assert.Contains("a:agent saknas", parser.XmlErrors);
            Assert.Contains("a:objectIdentifier/a:objectIdentifierValue saknas", parser.XmlErrors);
            Assert.Contains("Premisevent har tomt linkingObjectIdentifierValue", parser.XmlErrors);
            // The removed agents also make the agent named by the event undeclared, which is
            // reported as its own error.
            Assert.Contains("Agent som anges i eventet är inte deklarerad.", parser.XmlErrors);
        }

        [Fact]
        public void ValideraPremisfil()
        {
            var validator = new PremisValidator();
            using (var stream = File.OpenRead(Path.Combine(Data, "premis.xml")))
            {
                // The sample matches batch IDs B100 and B101 with these flags, so no errors are
                // collected.
                validator.ValideraVissaObligatoriskaTaggar(stream, true, "B100", "B101", true, true);
            }
            Assert.Empty(validator.XmlErrors);

            validator = new PremisValidator();
            using (var stream = File.OpenRead(Path.Combine(Data, "premis.xml")))
            {
                // Changing the first batch ID to B999 (and the fifth argument to false) yields
                // exactly two errors, for contentLocationValue and relatedObjectIdentifierValue,
                // in that order.
                validator.ValideraVissaObligatoriskaTaggar(stream, true, "B999", "B101", false, true);
            }
            Assert.Equal(new[] { "contentLocationValue är ogiltigt", "relatedObjectIdentifierValue är ogiltigt" }, validator.XmlErrors);

            // Missing values and a file that does not load are reported, not thrown.
            validator = new PremisValidator();
            using (var stream = PremisUtan("<premis:formatName>fixed</premis:formatName>", "<premis:eventDetail>KRAM;1.0</premis:eventDetail>",
                "<premis:objectIdentifierValue>B100</premis:objectIdentifierValue>"))
            {
                validator.ValideraVissaObligatoriskaTaggar(stream, true, "B100", "B101", true, true);
            }
            Assert.Contains("premis:object/a:objectIdentifier/a:objectIdentifierValue saknas", validator.XmlErrors);
            // A removed formatName is reported as invalid rather than missing.
            Assert.Contains("formatName är ogiltigt", validator.XmlErrors);
            Assert.Contains("eventDetail ska innehålla KRAM som applikation", validator.XmlErrors);

            validator = new PremisValidator();
            // Removing the closing root tag makes the XML unreadable; this surfaces as the first
            // error, not as an exception.
            using (var stream = PremisUtan("</premis:premis>"))
            {
                validator.ValideraVissaObligatoriskaTaggar(stream, true, "B100", "B101", true, true);
            }
            Assert.StartsWith("Filen kunde inte valideras.", validator.XmlErrors[0]);
        }

        [Fact]
        public void SkrivPremisForOriginalMedTjansteanteckning()
        {
            var paket = Leveranser.P47();
            var fil = paket.AllaFiler[0];
            // The space in the name checks encoding in identifiers: the file's object becomes
            // B100/data%201.dat.
            fil.Filnamn = "data 1.dat";
            fil.Checksumma = "0cc175b9c0f1b6a831c399e269772661";
            string utfil = TempFil("premis.xml");

            // A null converted package means the file is written for the original delivery, with
            // the control, checksum and service-note events in that order.
            new PremisWriter().WritePremisToFile(null, paket, null, utfil, new Konverteringsflaggor(), new Konverteringslogg(),
                "kontroll", "Kontroll Användare", true, tjansteanteckningPath: Path.Combine(Data, "tjansteanteckning.xhtml"));

            var doc = new XmlDocument();
            doc.Load(utfil);
            var ns = Ns(doc);
            Assert.Equal(new[] { "B100", "B100/data%201.dat" },
                doc.SelectNodes("/p:premis/p:object/p:objectIdentifier/p:objectIdentifierValue", ns).Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal(new[] { "Kontroll av leverans", "Generering av checksumma", "Tjänsteanteckningar" },
                doc.SelectNodes("/p:premis/p:event/p:eventType", ns).Cast<XmlNode>().Select(n => n.InnerText));
            // The paragraph text of the service-note XHTML is embedded under
            // eventOutcomeDetailExtension.
            Assert.Equal("Leveransen kontrollerad.", doc.SelectSingleNode("//p:eventOutcomeDetailExtension//*[local-name()='p']", ns).InnerText);
            Assert.Equal("kontroll", doc.SelectSingleNode("/p:premis/p:agent/p:agentIdentifier/p:agentIdentifierValue", ns).InnerText);

            // The file written for the original can be read back onto the same package.
            var parser = new PremisParser();
            // The written file names its schema by URL; pointing it at Schemas/PREMIS.xsd lets the
            // parser resolve it from the current directory set in the static constructor.
            var innehall = File.ReadAllText(utfil).Replace("http://xml.archive.example/PREMIS/PREMIS.xsd", "Schemas/PREMIS.xsd");
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(innehall)))
            {
                parser.ParsePremis(stream, paket);
            }
            Assert.Empty(parser.XmlErrors);
        }

        [Fact]
        public void SkrivPremisForKonverteradLeverans()
        {
            var original = Leveranser.P47();
            original.AllaFiler[0].Checksumma = "0cc175b9c0f1b6a831c399e269772661";
            // The flat-file control marks the record types it found in the file.
            original.Posttyps.ForEach(p => p.FinnsIFlatfilen = true);
            var flaggor = new Konverteringsflaggor();
            // ForkonverteraPaket builds the converted package from the original; checksums are
            // then set on every converted file so the writer has one to write for each.
            var konverterat = Metadatakonvertering.ForkonverteraPaket(original, flaggor);
            foreach (Fil f in konverterat.AllaFiler)
            {
                f.Checksumma = "92eb5ffee6ae2fec3ad71c777531578f";
            }
            string utfil = TempFil("premis.xml");

            // Passing both packages with false writes for the converted delivery: object B101
            // comes first, then one object per converted flat file, related back to B100.
            new PremisWriter().WritePremisToFile(null, original, konverterat, utfil, flaggor, new Konverteringslogg(), "kontroll", "Kontroll", false,
                tjansteanteckningPath: Path.Combine(Data, "tjansteanteckning.xhtml"));

            var doc = new XmlDocument();
            doc.Load(utfil);
            var ns = Ns(doc);
            var objekt = doc.SelectNodes("/p:premis/p:object/p:objectIdentifier/p:objectIdentifierValue", ns).Cast<XmlNode>().Select(n => n.InnerText).ToList();
            Assert.Equal("B101", objekt[0]);
            Assert.Equal(konverterat.AllaFlatfiler.Select(f => "B101/" + f.Filnamn), objekt.Skip(1));
            Assert.Equal("B100", doc.SelectSingleNode("/p:premis/p:object/p:relationship/p:relatedObjectIdentification/p:relatedObjectIdentifierValue", ns).InnerText);
            var events = doc.SelectNodes("/p:premis/p:event/p:eventType", ns).Cast<XmlNode>().Select(n => n.InnerText).ToList();
            // P47 has two record types, A and B, and two split events and two checksum events are
            // expected.
            Assert.Equal(2, events.Count(e => e == "Posttypsuppdelning"));
            Assert.Equal(2, events.Count(e => e == "Generering av checksumma"));
            Assert.Equal("Tjänsteanteckningar", events.Last());
            // The service-note event comes last and is linked to the new batch B101, not to the
            // original.
            Assert.Equal("B101", doc.SelectSingleNode("/p:premis/p:event[last()]/p:linkingObjectIdentifier/p:linkingObjectIdentifierValue", ns).InnerText);
        }

        [Fact]
        public void InfogaTjansteanteckningIExisterandePremisfil()
        {
            string premisfil = TempFil("premis.xml");
            // Working on a copy keeps the shared sample premis.xml unchanged for the other tests.
            File.Copy(Path.Combine(Data, "premis.xml"), premisfil);
            var paket = Leveranser.P47();

            Assert.True(new PremisWriter().InfogaTjansteanteckningTillExisterandePremisfil(paket, premisfil,
                Path.Combine(Data, "tjansteanteckning.xhtml"), "B100", "kontroll", "Kontroll"));

            var doc = new XmlDocument();
            doc.Load(premisfil);
            var ns = Ns(doc);
            var namn = doc.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.LocalName).ToList();
            // The new event is placed after the two existing events and before the agent, so the
            // element order object, event, agent is kept.
            Assert.Equal(new[] { "object", "object", "event", "event", "event", "agent" }, namn);
            // Index 2 is the inserted event, since the sample already holds two events before it.
            Assert.Equal("Leveransen kontrollerad.", doc.SelectNodes("//p:event", ns)[2].SelectSingleNode(".//p:eventOutcomeDetailExtension//*[local-name()='p']", ns).InnerText);
            // Inserting also sets the service-note event on the package passed in.
            Assert.Equal("Tjänsteanteckningar", paket.PremisTjansteanteckningEvent.EventType);
        }

        [Fact]
        public void TrasigEllerSaknadTjansteanteckning()
        {
            var paket = Leveranser.P47();
            string utfil = TempFil("premis.xml");
            // A service-note file that is not valid XHTML aborts writing with a
            // TjansteanteckningException whose message starts with a fixed text.
            var ex = Assert.Throws<TjansteanteckningException>(() => new PremisWriter().WritePremisToFile(null, paket, null, utfil,
                new Konverteringsflaggor(), new Konverteringslogg(), "kontroll", "Kontroll", true,
                tjansteanteckningPath: Path.Combine(Data, "trasig-tjansteanteckning.xhtml")));
            Assert.StartsWith("Tjänsteanteckningsfilen är inte giltig", ex.Message);

            // A missing service-note file gives a TjansteanteckningException with this exact
            // message.
            ex = Assert.Throws<TjansteanteckningException>(() => new PremisWriter().InfogaTjansteanteckningTillExisterandePremisfil(paket,
                Path.Combine(Data, "premis.xml"), Path.Combine(Data, "saknas.xhtml"), "B100", "kontroll", "Kontroll"));
            Assert.Equal("Tjänsteanteckningsfilen kan inte hittas.", ex.Message);
        }
    }
}
