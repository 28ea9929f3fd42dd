/*
 * Validates a METS manifest against schemas taken only from a local Schemas folder, then builds a
 * Paket listing the delivery's ADDML and PREMIS metadata files and its data files. ParseMets loads
 * and validates the stream and collects every problem in the inherited XmlErrors list. If anything
 * is wrong at that point, it returns null. Otherwise it reads the header agents, then the amdSec
 * metadata files, then the fileSec data files, passing each file through ReadFileInfo. The loaded
 * document and the package being built sit in fields that all these steps share.
 */
using System.IO;
using System.Xml;
using Soldatec.Xml;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.FenriZa
{
    /// <summary>
    /// Funktioner för att läsa information från Scbs METS-fil.
    /// </summary>
    public class FenriZaParser : XmlParser
    {
        /// <summary>
        /// Every ParseMets call replaces both fields, and the private parse methods read them
        /// during that call.
        /// </summary>
        private XmlDocument metsDocument;
        private Paket paket;

        /// <summary>
        /// Passed to GetString to mark a value as required.
        /// </summary>
        const bool Obligatoriskt = true;

        /// <summary>
        /// Läser bara scheman i mappen Schemas i aktuell mapp. En annan schemaLocation i METS-filen
        /// (URL eller annan sökväg) laddas inte, och filen kan då inte valideras.
        /// </summary>
        private class SchemaResolver : XmlUrlResolver
        {
            public override object GetEntity(System.Uri absoluteUri, string role, System.Type ofObjectToReturn)
            {
                // The trailing separator stops a sibling folder such as SchemasOld from passing
                // the prefix test. The folder is found from the process's current directory, not
                // from the METS file's location.
                string schemas = Path.GetFullPath("Schemas") + Path.DirectorySeparatorChar;
                // Non-file URIs such as http are refused. Because the path is made absolute first,
                // a relative path whose .. climbs out of Schemas is refused too.
                if (!absoluteUri.IsFile || !Path.GetFullPath(absoluteUri.LocalPath).StartsWith(schemas, System.StringComparison.OrdinalIgnoreCase))
                    throw new XmlException(absoluteUri + " ligger inte i mappen Schemas.");
                return base.GetEntity(absoluteUri, role, ofObjectToReturn);
            }
        }

        /// <summary>
        /// Tolkar mets.xml-filen och returnerar objekt med information.
        /// </summary>
        public Paket ParseMets(Stream metsStream)
        {

            // Öppna med XmlDocument. Kolla XML-Schema.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                ValidationType = ValidationType.Schema,
                ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.ProcessSchemaLocation,
                XmlResolver = new SchemaResolver()
            };
            // Validation errors are collected instead of thrown, so one load reports every schema
            // problem with its position.
            settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(SchemaValidationEvent);

            metsDocument = new XmlDocument();
            try
            {
                // Disposing the reader leaves metsStream open, because XmlReader.Create does not
                // close a caller's stream by default.
                using (var reader = XmlReader.Create(metsStream, settings))
                {
                    metsDocument.Load(reader);
                }
            }
            catch (XmlException xe)
            {
                // Malformed XML is recorded as an error instead of reaching the caller.
                XmlErrors.Add(xe.Message);
            }

            // Validity is also not Valid when no schema could be loaded, so a manifest whose
            // schema is missing from Schemas is rejected as well.
            if (metsDocument.SchemaInfo.Validity != System.Xml.Schema.XmlSchemaValidity.Valid)
            {
                // Inserted first so this summary comes before the detailed messages.
                XmlErrors.Insert(0, "Filen kunde inte valideras.");
            }
            if (XmlErrors.Count > 0)
            {
                // Only errors found up to here give null. Problems found while reading the content
                // are added to XmlErrors, but the package is still returned.
                return null;
            }

            // Ladda innehållet.
            NamespaceManager = new XmlNamespaceManager(metsDocument.NameTable);
            // Binding m to the root element's own namespace lets the XPath expressions below work
            // whatever namespace URI the manifest uses.
            NamespaceManager.AddNamespace("m", metsDocument.DocumentElement.NamespaceURI);
            NamespaceManager.AddNamespace("xl", "http://www.w3.org/1999/xlink"); //Denna efterfrågas lite senare.


            paket = new Paket(PaketMetadatatyp.GammelMets);
            ParseMetadata();
            paket.Typ = Pakettyp.Scb;
            ParsePaket();

            return paket;
        }

        void SchemaValidationEvent(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            // Produces, for example, "Rad 12, Pos 5: " followed by the validator's message.
            XmlErrors.Add($"Rad {args.Exception.LineNumber}, Pos {args.Exception.LinePosition}: {args.Message}");
        }

        void ParsePaket()
        {
            ParseMetadataFiles();
            ParseDataFiles();
        }

        private void ParseMetadata()
        {
            foreach (XmlNode node in metsDocument.DocumentElement.SelectNodes("m:metsHdr", NamespaceManager))
            {
                // Only ORGANIZATION agents with these roles match. If several metsHdr elements
                // existed, the last one's values would remain.
                paket.Arkivbildare = GetString(node, "m:agent[@ROLE='ARCHIVIST'][@TYPE='ORGANIZATION']/m:name", Obligatoriskt);
                paket.LevererandeMyndighet = GetString(node, "m:agent[@ROLE='CREATOR'][@TYPE='ORGANIZATION']/m:name", Obligatoriskt);
            }
        }

        private void ParseMetadataFiles()
        {
            foreach (XmlNode node in metsDocument.DocumentElement.SelectNodes("m:amdSec/m:techMD", NamespaceManager))
            {
                Fil fil = new Fil();
                fil.Filnamn = System.Uri.UnescapeDataString(
                    GetString(node, "m:mdRef/@xl:href"));
                // The checksum attributes are read from the first child of techMD, which is
                // expected to be mdRef, not from techMD itself.
                ReadFileInfo(fil, node.FirstChild);

                // Kontrollera att det är rätt sorts fil.
                string mdType = GetString(node, "m:mdRef/@OTHERMDTYPE");
                if (mdType != "ADDML")
                {
                    XmlErrors.Add($"{fil.Filnamn} har ogiltig OTHERMDTYPE '{mdType}'.");
                }

                paket.AddFil(fil);
                paket.FilerIRotmappen.Add(fil);
                // With several techMD entries, the last one becomes the ADDML file, and the count
                // check below reports the extras.
                paket.AddmlFil = fil;
            }
            // This is checked before the digiprovMD loop, so PREMIS files added below do not
            // affect the count.
            if (paket.FilerIRotmappen.Count == 0)
            {
                XmlErrors.Add("Det finns ingen ADDML-fil angiven i amdSec/techMD.");
            }
            else if (paket.FilerIRotmappen.Count > 1)
            {
                XmlErrors.Add("Det finns fler än en metadatafil i amdSec/techMD. Här ska bara finnas en ADDML-fil.");
            }

            foreach (XmlNode node in metsDocument.DocumentElement.SelectNodes("m:amdSec/m:digiprovMD", NamespaceManager))
            {
                Fil fil = new Fil();
                fil.Filnamn = System.Uri.UnescapeDataString(
                    GetString(node, "m:mdRef/@xl:href"));
                ReadFileInfo(fil, node.FirstChild);

                // Kontrollera att det är rätt sorts fil.
                string mdType = GetString(node, "m:mdRef/@MDTYPE");
                if (mdType != "PREMIS")
                {
                    XmlErrors.Add($"{fil.Filnamn} har ogiltig MDTYPE '{mdType}'.");
                }
                paket.AddFil(fil);
                paket.FilerIRotmappen.Add(fil);
                // There is no count check here, so with several digiprovMD entries the last one
                // becomes the PREMIS file.
                paket.PremisFil = fil;
            }
        }

        private void ParseDataFiles()
        {
            foreach (XmlNode node in metsDocument.DocumentElement.SelectNodes("m:fileSec/m:fileGrp/m:file", NamespaceManager))
            {
                Fil fil = new Fil();
                // Använd UnescapeDataString() på hela uttrycket.
                string href = System.Uri.UnescapeDataString(
                    GetString(node, "m:FLocat/@xl:href"));
                // Example: "file:data/sub/a.txt" gives the path "file:data\sub" and the filename
                // "a.txt". ReadFileInfo then strips the prefix, leaving "data\sub".
                int slashIndex = href.LastIndexOf('/');
                if (slashIndex >= 0)
                {
                    // A slash at index 0, as in "/a.txt", sets no path and keeps only "a.txt" as
                    // the filename.
                    if (slashIndex > 0)
                    {
                        fil.Sokvag = href.Substring(0, slashIndex).Replace('/', '\\');
                    }
                    fil.Filnamn = href.Substring(slashIndex + 1);
                }
                else
                {
                    // Without a slash, the whole href, such as "file:a.txt", becomes the filename,
                    // and ReadFileInfo removes the prefix from it.
                    fil.Filnamn = href;
                }
                ReadFileInfo(fil, node);
                paket.AddFil(fil);
            }
        }

        /// <summary>
        /// Strips "file:" from the path if the path starts with it, otherwise from the filename,
        /// and records an error if neither does. For metadata files the whole href is the filename.
        /// </summary>
        private void ReadFileInfo(Fil fil, XmlNode node)
        {
            // Ta bort inledande "file:" från sökväg eller filnamn.
            if (fil.Sokvag.StartsWith("file:", System.StringComparison.OrdinalIgnoreCase))
            {
                fil.Sokvag = fil.Sokvag.Substring("file:".Length);
            }
            else if (fil.Filnamn.StartsWith("file:", System.StringComparison.OrdinalIgnoreCase))
            {
                fil.Filnamn = fil.Filnamn.Substring("file:".Length);
            }
            else
            {
                XmlErrors.Add(fil.Filnamn + " har href som inte börjar med 'file:'");
            }

            fil.Checksumma = GetString(node, "@CHECKSUM", Obligatoriskt, fil.FilnamnMedSokvag);
            // Stored in lower case, so "AB12" and "ab12" give the same value. The null check
            // covers GetString returning null.
            if (fil.Checksumma != null) fil.Checksumma = fil.Checksumma.ToLower();

            fil.ChecksummaTyp = GetString(node, "@CHECKSUMTYPE");
            // The match is exact, so "md5" or no value at all is reported as invalid.
            if (fil.ChecksummaTyp != "MD5")
            {
                XmlErrors.Add(fil.Filnamn + " har ogiltig CHECKSUMTYPE " + fil.ChecksummaTyp + ". Ska vara MD5.");
            }
        }

    }
}
