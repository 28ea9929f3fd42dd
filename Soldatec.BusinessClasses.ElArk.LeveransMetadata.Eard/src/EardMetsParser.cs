/*
 * Turns a METS document into a Paket. ParseMets loads and validates the stream and binds prefixes
 * "m" (root namespace) and "xl" (XLink). ParsePaket then reads the header, the amdSec metadata
 * files and the fileSec data files, in that order. The document, the Paket and the
 * NamespaceManager are held in instance state shared by every private method, so they are only
 * meaningful during a ParseMets call. Most problems are appended to XmlErrors and parsing goes on;
 * only failed validation returns null.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Soldatec.Xml;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;

/// <summary>
/// Used to parse XML to get information about a package that is influenced by eARD's requirements.
/// </summary>
public class EardMetsParser : XmlParser
{
    /// <summary>
    /// Readable names for the boolean flag passed to GetString and SlåIhopNodInfo.
    /// </summary>
    private const bool Obligatoriskt = true;
    private const bool Frivilligt = false;
    /// <summary>
    /// Set by ParseMets and read by every Parse method below; calling those before ParseMets finds
    /// these fields null.
    /// </summary>
    private XmlDocument metsDocument;

    private Paket paket;

    /// <summary>
    /// Returns null if validation reports any error. Otherwise it returns a Paket even when later
    /// steps added entries to XmlErrors, so callers need to check XmlErrors as well.
    /// </summary>
    public Paket ParseMets(Stream metsStream)
    {
        ArgumentNullException.ThrowIfNull(metsStream); 
        metsDocument = LoadAndValidate(metsStream, null, Globals.FulhackForTvattningAvFilePrefixInnanValidering);

        if (XmlErrors.Count > 0)
            return null;

        // When the global flag is set, the validated document is discarded and the raw stream is
        // parsed again. Position is reset because validation already read the stream, which
        // therefore has to be seekable.
        if (Globals.FulhackForTvattningAvFilePrefixInnanValidering)
        {
            metsStream.Position = 0;
            metsDocument = new XmlDocument();

            try
            {
                metsDocument.Load(metsStream);
            }
            catch (XmlException exc)
            {
                XmlErrors.Add(exc.Message);
            }
        }

        // "xl" is the XLink namespace, needed for the href attributes on mdRef and FLocat.
        NamespaceManager = new XmlNamespaceManager(metsDocument.NameTable);
        NamespaceManager.AddNamespace("m", metsDocument.DocumentElement.NamespaceURI);
        NamespaceManager.AddNamespace("xl", "http://www.w3.org/1999/xlink");

        // Starts as the no-AddML kind; ParseMetadataFiles switches it to MetsEardMedAddml when an
        // ADDML techMD is found.
        paket = new Paket(PaketMetadatatyp.MetsEardUtanAddml);

        ParsePaket();

        return paket;
    }

    /// <summary>
    /// ParseMetadata must run first because it sets paket.Typ, which decides whether files are read
    /// at all and, in ParseDataFiles, which Fil subclass flat files get.
    /// </summary>
    private void ParsePaket()
    {
        ParseMetadata();

        // An unknown delivery type stops parsing after the header, so the Paket is returned
        // without any files.
        if (paket.Typ == Pakettyp.Unknown)
        {
            XmlErrors.Add("Leveranstypen '" + paket.Leveranstyp + "' är okänd.");
            return;
        }

        ParseMetadataFiles();
        ParseDataFiles();
    }

    private void ParseMetadata()
    {
        // XmlElement.GetAttribute returns an empty string, not null, when LABEL is absent.
        paket.Beskrivning = metsDocument.DocumentElement.GetAttribute("LABEL");
        // Only direct metsHdr children of the root are read. With several, later headers overwrite
        // earlier values; with none, every header field stays unset.
        XmlNodeList nodes = metsDocument.DocumentElement.SelectNodes("m:metsHdr", NamespaceManager);

        foreach (XmlNode nod in nodes)
        {
            paket.Arkivbildare = GetString(nod, "m:agent[@ROLE='ARCHIVIST'][@TYPE='ORGANIZATION']/m:name", Obligatoriskt);
            paket.ArkivbildareID = GetString(nod, "m:agent[@ROLE='ARCHIVIST'][@TYPE='ORGANIZATION']/m:note", Obligatoriskt);
            paket.Systemnamn = GetString(nod, "m:agent[@ROLE='ARCHIVIST'][@TYPE='OTHER'][@OTHERTYPE='SOFTWARE']/m:name", Obligatoriskt);
            paket.LevererandeMyndighet = GetString(nod, "m:agent[@ROLE='CREATOR'][@TYPE='ORGANIZATION']/m:name", Obligatoriskt);
            paket.LevererandeMyndighetID = GetString(nod, "m:agent[@ROLE='CREATOR'][@TYPE='ORGANIZATION']/m:note", Frivilligt);
            // The leading "//" makes this search the whole document rather than this header,
            // unlike the relative paths around it; the same holds for the CREATOR INDIVIDUAL query
            // below.
            XmlNodeList editorNodList = nod.SelectNodes("//m:agent[@ROLE='EDITOR'][@TYPE='ORGANIZATION']", NamespaceManager);
            paket.Servicebyra = SlåIhopNodInfo(editorNodList, "m:name", Frivilligt);
            paket.AddmlGeneratorNamn = GetString(nod, "m:agent[@ROLE='CREATOR'][@TYPE='OTHER'][@OTHERTYPE='SOFTWARE']/m:name", Frivilligt);
            paket.AddmlGeneratorVersion = GetString(nod, "m:agent[@ROLE='CREATOR'][@TYPE='OTHER'][@OTHERTYPE='SOFTWARE']/m:note", Frivilligt);
            XmlNodeList creatorNodList = nod.SelectNodes("//m:agent[@ROLE='CREATOR'][@TYPE='INDIVIDUAL']", NamespaceManager);
            paket.Kontaktperson = SlåIhopNodInfo(creatorNodList, "m:name", Frivilligt);
            paket.KontaktuppgifterKontaktperson = SlåIhopNodInfo(creatorNodList, "m:note", Frivilligt);
            paket.Leveransmottagare = GetString(nod, "m:agent[@ROLE='PRESERVATION'][@TYPE='ORGANIZATION']/m:name", Frivilligt);
            paket.LeveransmottagareID = GetString(nod, "m:agent[@ROLE='PRESERVATION'][@TYPE='ORGANIZATION']/m:note", Frivilligt);
            // paket.Typ is derived from this value on the next line, so the declared delivery type
            // steers the rest of parsing.
            paket.AngivenLeveranstyp = GetString(nod, "m:altRecordID[@TYPE='DELIVERYTYPE']");
            paket.Typ = Paket.GetPakettypFromLeveranstyp(paket.AngivenLeveranstyp);
            paket.Leveransspecifikation = GetString(nod, "m:altRecordID[@TYPE='DELIVERYSPECIFICATION']", Obligatoriskt);
            paket.DiarienummerLeveransöverenskommelse = GetString(nod, "m:altRecordID[@TYPE='SUBMISSIONAGREEMENT']", Obligatoriskt);
            paket.Projektkod = GetString(nod, "m:altRecordID[@TYPE='PROJECTNAME']", Frivilligt);
            paket.DiarienummerLeverans = GetString(nod, "m:altRecordID[@TYPE='DATASUBMISSIONSESSION']", Frivilligt);
            paket.Startdatum = GetString(nod, "m:altRecordID[@TYPE='STARTDATE']", Frivilligt);
            paket.Slutdatum = GetString(nod, "m:altRecordID[@TYPE='ENDDATE']", Frivilligt);
        }
    }

    /// <summary>
    /// Joins one value per node with ", " and then trims trailing commas and spaces. Values "A" and
    /// null give "A, , " and then "A"; an empty node list gives an empty string.
    /// </summary>
    private string SlåIhopNodInfo(XmlNodeList nodes, string xquery, bool isMandatory)
    {
        var resultat = "";

        foreach (XmlNode nod in nodes)
        {
            resultat += GetString(nod, xquery, isMandatory) + ", ";
        }

        return resultat.TrimEnd(',', ' ');
    }

    private void ParseMetadataFiles()
    {
        // "m:*" takes every child element of amdSec, such as techMD and digiprovMD, each
        // describing one metadata file.
        XmlNodeList nodes = metsDocument.DocumentElement.SelectNodes("m:amdSec/m:*", NamespaceManager);

        foreach (XmlNode amdNod in nodes)
        {
            Fil metadataFil = new Fil();
            metadataFil.IsMetadatafil = true;

            metadataFil.FilId = GetString(amdNod, "@ID");

            string filnamnMedSokvag = GetString(amdNod, "m:mdRef/@xl:href");
            // Without an href the entry is reported and skipped, so it is never added to the
            // Paket.
            if (string.IsNullOrWhiteSpace(filnamnMedSokvag))
            {
                XmlErrors.Add($"Metadatafil-referens med id {metadataFil.FilId} saknar sökväg till metadatafilen. Kanske är metadata-XML infogat? Det tillåter inte KRAM.");
                continue;
            }

            filnamnMedSokvag = Uri.UnescapeDataString(filnamnMedSokvag); // This is essential if the file contains escaped characters, for example '%' becomes '%25'
            // FirstChild is taken as the mdRef element, so SIZE, CREATED and the checksum
            // attributes are read from it.
            ReadFileInfo(metadataFil, amdNod.FirstChild, filnamnMedSokvag);

            AddSokvagToListOfFolders(metadataFil);

            paket.AddFil(metadataFil);
            metadataFil.Paket = paket;
            metadataFil.Filformat = "xml";
            // Overwrites the size that ReadFileInfo already set, this time reading it through the
            // explicit mdRef path.
            metadataFil.Storlek = GetLong(amdNod, "m:mdRef/@SIZE");
            string mdType = GetString(amdNod, "m:mdRef/@MDTYPE", Frivilligt);
            string othermdType = GetString(amdNod, "m:mdRef/@OTHERMDTYPE", Frivilligt);

            // A techMD with MDTYPE OTHER and OTHERMDTYPE ADDML becomes the AddML file and switches
            // the package metadata type; a digiprovMD with MDTYPE PREMIS becomes the PREMIS file.
            // If several entries match, the last one wins.
            if (amdNod.LocalName == "techMD" && mdType == "OTHER" && othermdType == "ADDML")
            {
                paket.AddmlFil = metadataFil;
                paket.Metadatatyp = PaketMetadatatyp.MetsEardMedAddml;
            }

            else if (amdNod.LocalName == "digiprovMD" && mdType == "PREMIS")
                paket.PremisFil = metadataFil;
        }
    }

    private void ParseDataFiles()
    {
        // Every file element in every fileGrp is a candidate data file.
        XmlNodeList nodes = metsDocument.DocumentElement.SelectNodes("m:fileSec/m:fileGrp/m:file", NamespaceManager);

        foreach (XmlNode nod in nodes)
        {
            string filnamnMedSokvag = Uri.UnescapeDataString(GetString(nod, "m:FLocat/@xl:href"));
            string use = GetString(nod, "@USE", Obligatoriskt, filnamnMedSokvag);
            Fil fil = null;

            // File elements without USE are skipped and never added to the Paket.
            if (use != null)
            {
                string[] formatAndVersion = null;
                if (use != null)
                {
                    // USE holds the format and an optional version separated by ';'. For example,
                    // "xml;1.0" gives format "xml" and version "1.0"; any parts after the second
                    // are ignored.
                    formatAndVersion = GetString(nod, "@USE").Split(';');
                }

                // The detected format type chooses the Fil subclass built below.
                var fileFormatType = FileFormat.GetType(paket, formatAndVersion[0]);

                // Flat files get a different class for the AdbProjekt47 package type than for all other
                // types.
                if (fileFormatType == FileFormatType.Fixed || fileFormatType == FileFormatType.Separated)
                {
                    if (paket.Typ == Pakettyp.AdbProjekt47)
                        fil = new GammalFlatfil();
                    else
                        fil = new NyFlatfil();
                }
                else if (fileFormatType == FileFormatType.Xml || fileFormatType == FileFormatType.XmlRegister)
                    fil = new XmlFil();
                else if (fileFormatType == FileFormatType.AudioVideo)
                    fil = new AudioVisuellFil();
                else
                    fil = new Fil();

                fil.FilId = GetString(nod, "@ID");
                fil.Filformat = formatAndVersion[0];

                if (fil.Filformat == null)
                    AddMissingError(fil.Filnamn, "Filformat");

                if (formatAndVersion.Length > 1)
                    fil.Version = formatAndVersion[1];

                ReadFileInfo(fil, nod, filnamnMedSokvag);
                // The file is added to the Paket before its back-reference is set, and its top
                // folder is recorded afterwards.
                paket.AddFil(fil);
                fil.Paket = paket;

                AddSokvagToListOfFolders(fil);
            }
        }
    }

    private void ReadFileInfo(Fil fil, XmlNode node, string filnamnMedSokvag)
    {
        ArgumentNullException.ThrowIfNull(fil);
        ArgumentNullException.ThrowIfNull(node);

        // Split filePath at last '/'
        int lastIndexOfSlash = filnamnMedSokvag.LastIndexOf('/');
        if (lastIndexOfSlash >= 0)
        {
            if (lastIndexOfSlash > 0)
            {
                fil.Sokvag = filnamnMedSokvag.Substring(0, lastIndexOfSlash).Replace('/', '\\');
                fil.Filnamn = filnamnMedSokvag.Substring(lastIndexOfSlash + 1);
            }
        }
        else
        {
            fil.Filnamn = filnamnMedSokvag;
        }

        // Remove "file://", "file:///", or "file:" prefix
        if (fil.Sokvag.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
        {
            fil.Sokvag = RemoveFileScheme(fil.Sokvag);
        }
        else if (fil.Filnamn.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
        {
            fil.Filnamn = RemoveFileScheme(fil.Filnamn);
        }
        else
        {
            // A path without the file: scheme is reported, but the file is still kept.
            XmlErrors.Add(fil.Filnamn + " har href som inte börjar med 'file:'");
        }

        fil.Storlek = GetLong(node, "@SIZE");
        // Convert.ToDateTime gives DateTime.MinValue for a missing CREATED. For unparsable text it
        // throws FormatException, which is not collected in XmlErrors.
        fil.DatumForSenasteUppdatering = Convert.ToDateTime(GetString(node, "@CREATED"));
        fil.Checksumma = GetString(node, "@CHECKSUM", Frivilligt);
        // Lower-cased, so "ABC1" and "abc1" are stored the same way.
        if (fil.Checksumma != null)
            fil.Checksumma = fil.Checksumma.ToLower();

        fil.ChecksummaTyp = GetString(node, "@CHECKSUMTYPE", Frivilligt);
        // A missing CHECKSUMTYPE is accepted; any present value other than exactly "MD5"
        // (case-sensitive) is reported.
        if (fil.ChecksummaTyp != null && fil.ChecksummaTyp != "MD5")
            XmlErrors.Add(fil.Filnamn + " har ogiltig CHECKSUMTYPE " + fil.ChecksummaTyp + ". Ska vara MD5.");
    }

    private static string RemoveFileScheme(string path)
    {
        // Sokvag already has '\' for '/', so the prefix is compared in the '/' form.
        if (path.Replace('\\', '/').StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
            return path.Substring("file:///".Length);
        if (path.Replace('\\', '/').StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            return path.Substring("file://".Length);
        return path.Substring("file:".Length);
    }

    /// <summary>
    /// Records each file's top folder once in paket.Mappar, compared case-insensitively. A Sokvag
    /// of data\sub records "data"; a Sokvag starting with '\' is recorded whole, because the cut
    /// needs a backslash after index 0.
    /// </summary>
    private void AddSokvagToListOfFolders(Fil fil)
    {
        if (!string.IsNullOrEmpty(fil.Sokvag))
        {
            string grundmapp = fil.Sokvag;

            // Ta bort "\" i ev. inledande sökväg
            int indexAvForstaBakatstreck = fil.Sokvag.IndexOf('\\');

            if (indexAvForstaBakatstreck > 0)
                grundmapp = fil.Sokvag.Substring(0, indexAvForstaBakatstreck);

            if (!paket.Mappar.Any((string x) => x.Equals(grundmapp, StringComparison.OrdinalIgnoreCase)))
                paket.Mappar.Add(grundmapp);
        }
    }
}
