/*
 * Builds a METS XML document for a Paket and saves it. WriteMetsToFile stores its arguments in
 * fields, then MakeMets adds the declaration and root, metsHdr, amdSec, fileSec and structMap, in
 * that order. Every element goes into the METS namespace through the two private helpers. The
 * order matters: MakeFile records each file's generated ID in filIdDictionary and MakeStructMap
 * looks those IDs up, and the IDs amdSec001 and techMD001 set in MakeAmdSec are referenced from
 * the structMap divs and the file elements. All state lives in fields, so one instance writes one
 * document at a time.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Soldatec.Xml;
using Soldatec.TextUtilities;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;

public class EardMetsWriter : IEardMetsWriter
{
    /// <summary>
    /// Namespace URIs and prefixes used for the root's xmlns declarations and for the xlink and xsi
    /// attributes.
    /// </summary>
    private const string metsNS = "http://www.loc.gov/METS/";
    private const string metsPrefix = "mets";
    private const string metsSchema = "http://xml.archive.example/METS/METS_eARD.xsd";
    private const string metsProfile = "http://xml.archive.example/METS/METS_eARD.xml";
    private const string xsiNS = "http://www.w3.org/2001/XMLSchema-instance";
    private const string xsiPrefix = "xsi";
    private const string xlinkNS = "http://www.w3.org/1999/xlink";
    private const string xlinkPrefix = "xlink";
    private const string xmlnsNS = "http://www.w3.org/2000/xmlns/";
    private const string xmlnsPrefix = "xmlns";
    /// <summary>
    /// Written with "ORG:" in front as the note of the PRESERVATION agent.
    /// </summary>
    private const string SoldatecsOrganisationsnummer = "202100107401";

    private readonly IMimeMapper mimeMapper;
    private XmlDocument doc;
    private Paket paket;
    private Fil addmlFil;
    private Fil premisFil;
    /// <summary>
    /// Maps each file's FilnamnMedSokvag to the ID written on its file element; Dictionary.Add
    /// throws ArgumentException if two files share a FilnamnMedSokvag.
    /// </summary>
    private Dictionary<string, string> filIdDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Set from isRalfpaket. It changes the SUBMISSIONAGREEMENT fallback and leaves out
    /// INFORMATIONCLASS, PROJECTNAME and POLICYID.
    /// </summary>
    private bool isMyndighetskram;
    private string METS_filnamn;

    public EardMetsWriter(IMimeMapper mimeMapper)
    {
        this.mimeMapper = mimeMapper;
    }

    /// <summary>
    /// addmlfilen may be null, which leaves out the techMD, but premisfilen is dereferenced
    /// unconditionally in MakeAmdSec. doc.Save overwrites any existing file at fileName.
    /// </summary>
    public void WriteMetsToFile(Paket paketet, string fileName, Fil addmlfilen, Fil premisfilen, bool isRalfpaket)
    {
        // Clearing is needed when the instance is reused; otherwise Add in MakeFile throws for
        // files written in an earlier call.
        filIdDictionary.Clear();

        doc = new XmlDocument();
        paket = paketet;
        addmlFil = addmlfilen; 
        premisFil = premisfilen;
        METS_filnamn = fileName;
        isMyndighetskram = isRalfpaket;

        MakeMets();
        doc.Save(fileName);
    }

    private void MakeMets()
    {
        MakeDeclaration();
        MakeHeader();
        MakeAmdSec();
        MakeFileSec();
        // Must equal the ID given to amdSec in MakeAmdSec.
        MakeStructMap("amdSec001");
    }

    private void MakeDeclaration()
    {
        XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        doc.AppendChild(xmldecl);
        XmlElement metsElement = doc.CreateElement(metsPrefix, metsPrefix, metsNS);
        // Declares the mets, xlink and xsi prefixes as xmlns attributes on the root element.
        metsElement.AddAttribute(metsPrefix, metsNS, xmlnsPrefix, xmlnsNS);
        doc.AppendChild(metsElement);
        metsElement.AddAttribute(xlinkPrefix, xlinkNS, xmlnsPrefix, xmlnsNS);
        metsElement.AddAttribute(xsiPrefix, xsiNS, xmlnsPrefix, xmlnsNS);
        metsElement.AddAttribute("schemaLocation", $"{metsNS} {metsSchema}", xsiPrefix, xsiNS);       
        metsElement.AddAttribute("PROFILE", metsProfile);
        // One GUID serves both OBJID (when BatchIDAktuell is empty) and ID; a BatchIDAktuell of
        // "123" gives OBJID "RAID:123". The "ID" prefix keeps the ID valid when the GUID starts
        // with a digit, since XML IDs must start with a letter or underscore.
        string uuid = Guid.NewGuid().ToString();
        if (!string.IsNullOrEmpty(paket.BatchIDAktuell))
            metsElement.AddAttribute("OBJID", "RAID:" + paket.BatchIDAktuell);
        else
            metsElement.AddAttribute("OBJID", "UUID:" + uuid);
        metsElement.AddAttribute("ID", "ID" + uuid);
        metsElement.AddAttribute("LABEL", paket.Beskrivning);
        metsElement.AddAttribute("TYPE", "SIP");
    }

    private void MakeHeader()
    {
        XmlNode metsHdr = AddEmptyElement(doc.DocumentElement, "metsHdr");

        // LocalDateTime has Kind Local, so the "o" format writes local time together with its UTC
        // offset.
        metsHdr.AddAttribute("CREATEDATE", DateTimeOffset.UtcNow.LocalDateTime.ToString("o"));

        // Paketets upphovsman/skapare enligt METS-XML:s m:agent[@ROLE='ARCHIVIST'][@TYPE='ORGANIZATION']
        MakeAgent(metsHdr, "ARCHIVIST", "ORGANIZATION", paket.Arkivbildare, paket.ArkivbildareID, true);

        // Programvaran som producerade METS-XML:s m:agent[@ROLE='ARCHIVIST'][@TYPE='OTHER']
        MakeAgent(metsHdr, "ARCHIVIST", "OTHER", paket.Systemnamn, null, false, "SOFTWARE");

        // Myndigheten som levererar (levererande myndighet) enligt METS-XML:s m:agent[@ROLE='CREATOR'][@TYPE='ORGANIZATION']
        MakeAgent(metsHdr, "CREATOR", "ORGANIZATION", paket.LevererandeMyndighet, paket.LevererandeMyndighetID, true);

        // Programvaran som producerade AddML:en
        MakeAgent(metsHdr, "CREATOR", "OTHER", paket.AddmlGeneratorNamn, paket.AddmlGeneratorVersion, true, "SOFTWARE");

        // Servicebyrå enligt METS-XML:s m:agent[@ROLE='EDITOR'][@TYPE='ORGANIZATION']
        MakeAgent(metsHdr, "EDITOR", "ORGANIZATION", paket.Servicebyra, null, false, null);

        // Leveransmottagare enligt METS-XML:s m:agent[@ROLE='PRESERVATION'][@TYPE='ORGANIZATION']
        MakeAgent(metsHdr, "PRESERVATION", "ORGANIZATION", "Soldatec", SoldatecsOrganisationsnummer.AddPrefix("ORG:"), true);

        // Kontaktperson enligt METS-XML:s m:agent[@ROLE='CREATOR'][@TYPE='INDIVIDUAL']
        // Kontaktuppgifter enligt METS-XML:s m:note inom samma agentelement.
        if (!string.IsNullOrEmpty(paket.Kontaktperson))
        {
            // eARD packages take the already-joined contact text. Other packages join phone and
            // e-mail, so "P" and "E" give "P, E", while a phone number alone leaves a trailing ",
            // ".
            var kontaktuppgifter = "";

            if (paket.IsEard)
                kontaktuppgifter = paket.KontaktuppgifterKontaktperson;
            else
            {
                if (!string.IsNullOrEmpty(paket.TelefonnummerKontaktperson))
                    kontaktuppgifter = paket.TelefonnummerKontaktperson + ", ";
                if (!string.IsNullOrEmpty(paket.EpostKontaktperson))
                    kontaktuppgifter += paket.EpostKontaktperson;
            }

            // An empty result is replaced so the agent's note is not left empty.
            if (string.IsNullOrEmpty(kontaktuppgifter))
                kontaktuppgifter = "Kontaktuppgifter saknas";

            MakeAgent(metsHdr, "CREATOR", "INDIVIDUAL", paket.Kontaktperson, kontaktuppgifter, true);
        }

        // Leveranstyp enligt METS-XML:s m:altRecordID[@TYPE='DELIVERYTYPE']
        MakeAltRecordId(metsHdr, "DELIVERYTYPE", paket.Leveranstyp);

        // Start and end dates are only written when they contain text.
        if (!string.IsNullOrWhiteSpace(paket.Startdatum))
             MakeAltRecordId(metsHdr, "STARTDATE", paket.Startdatum);

        if (!string.IsNullOrWhiteSpace(paket.Slutdatum))
            MakeAltRecordId(metsHdr, "ENDDATE", paket.Slutdatum);

        // Non-eARD types map to fixed specification texts; a type not listed still gets a
        // DELIVERYSPECIFICATION element with empty text.
        if (paket.IsEard)
            MakeAltRecordId(metsHdr, "DELIVERYSPECIFICATION", paket.Leveransspecifikation);
        else
        {
            string leveransspecifikation = "";

            if (paket.Typ == Pakettyp.Adb2012)
                leveransspecifikation = "Leveransspecifikation databaser RADAR 2012";

            else if (paket.Typ == Pakettyp.Xml2012)
                leveransspecifikation = "Leveransspecifikation XML RADAR 2012";

            else if (paket.Typ == Pakettyp.Webb2012)
                leveransspecifikation = "Leveransspecifikation Webb RADAR 2012";

            else if (paket.Typ == Pakettyp.AdbProjekt47)
                leveransspecifikation = "Leveransspecifikation Projekt47 RADAR 2012";

            else if (paket.Typ == Pakettyp.Scb)
                leveransspecifikation = "Teknisk profil för SCB, RA 231-2012/2598, SCB 2012/861";

            MakeAltRecordId(metsHdr, "DELIVERYSPECIFICATION", leveransspecifikation);
        }

        // Only Myndighetskram packages without an agreement number get the Globals.IngetVärde
        // placeholder; all others write the number as it is, even when it is empty.
        if (isMyndighetskram && string.IsNullOrWhiteSpace(paket.DiarienummerLeveransöverenskommelse))
            MakeAltRecordId(metsHdr, "SUBMISSIONAGREEMENT", Globals.IngetVärde);
        else
            MakeAltRecordId(metsHdr, "SUBMISSIONAGREEMENT", paket.DiarienummerLeveransöverenskommelse);

        MakeAltRecordId(metsHdr, "DATASUBMISSIONSESSION", paket.DiarienummerLeverans);


        if (!isMyndighetskram)
        {
            MakeAltRecordId(metsHdr, "INFORMATIONCLASS", "2"); // Alltid 2. Finns inte på RAFL.
            MakeAltRecordId(metsHdr, "PROJECTNAME", paket.Projektkod); // (Projektkod) finns bara på andra paket än RAFL
            MakeAltRecordId(metsHdr, "POLICYID", paket.Projektgruppskod.ToString()); // (Projektgruppskod) finns bara på andra paket än RAFL
        }

        // metsDocumentID is the output file name without folders; see ReturneraFilnamnUtanSokvag.
        AddSimpleElement(metsHdr, "metsDocumentID", ReturneraFilnamnUtanSokvag(METS_filnamn)); 
    }

    /// <summary>
    /// The name element is always added. The note element is added whenever useId is true,
    /// regardless of id, and OTHERTYPE is added only when given.
    /// </summary>
    private static void MakeAgent(XmlNode parentNode, string role, string type, string name, string id, bool useId, string othertype = null)
    {
        XmlNode agent = AddEmptyElement(parentNode, "agent");
        agent.AddAttribute("ROLE", role);
        agent.AddAttribute("TYPE", type);
        if (othertype != null) agent.AddAttribute("OTHERTYPE", othertype);
        AddSimpleElement(agent, "name", name);
        if (useId)
            AddSimpleElement(agent, "note", id);
    }

    private static void MakeAltRecordId(XmlNode parentNode, string type, string value)
    {
        // The altRecordID element is created first, and TYPE is added to the node it returns.
        AddSimpleElement(parentNode, "altRecordID", value).AddAttribute("TYPE", type);
    }

    /// <summary>
    /// amdSec001 is referenced by the structMap divs and techMD001 by each file's ADMID. The techMD
    /// appears only when an AddML file was passed, while the PREMIS digiprovMD is always written.
    /// </summary>
    private void MakeAmdSec()
    {
        XmlNode amdSec = AddEmptyElement(doc.DocumentElement, "amdSec");
        amdSec.AddAttribute("ID", "amdSec001");

        // AddML om (den) finns
        if (addmlFil != null)
        {
            XmlNode techMD = AddEmptyElement(amdSec, "techMD");
            techMD.AddAttribute("ID", "techMD001");
            XmlNode mdRef1 = AddEmptyElement(techMD, "mdRef");
            mdRef1.AddAttribute("ID", "ID" + Guid.NewGuid().ToString());
            mdRef1.AddAttribute("LOCTYPE", "URL");
            mdRef1.AddAttribute("MDTYPE", "OTHER");
            mdRef1.AddAttribute("OTHERMDTYPE", "ADDML");
            mdRef1.AddAttribute("MIMETYPE", "text/xml");
            mdRef1.AddAttribute("type", "simple", xlinkPrefix, xlinkNS);
            // href is "file:" plus the stored path, the form EardMetsParser strips when reading.
            mdRef1.AddAttribute("href", "file:" + addmlFil.PremisFilnamnMedSokvag, xlinkPrefix, xlinkNS);
            mdRef1.AddAttribute("SIZE", addmlFil.Storlek.ToString());   
            mdRef1.AddAttribute("CREATED", DateTimeOffset.UtcNow.LocalDateTime.ToString("o"));  
            mdRef1.AddAttribute("CHECKSUM", addmlFil.Checksumma);  
            mdRef1.AddAttribute("CHECKSUMTYPE", "MD5");       
        }

        // PREMIS
        XmlNode digiprovMD = AddEmptyElement(amdSec, "digiprovMD");
        digiprovMD.AddAttribute("ID", "digiprovMD001");
        XmlNode mdRef2 = AddEmptyElement(digiprovMD, "mdRef");
        mdRef2.AddAttribute("ID", "ID" + Guid.NewGuid().ToString());
        mdRef2.AddAttribute("LOCTYPE", "URL");
        mdRef2.AddAttribute("MDTYPE", "PREMIS");
        mdRef2.AddAttribute("MIMETYPE", "text/xml");
        mdRef2.AddAttribute("type", "simple", xlinkPrefix, xlinkNS);
        mdRef2.AddAttribute("href", "file:" + premisFil.PremisFilnamnMedSokvag, xlinkPrefix, xlinkNS);
        mdRef2.AddAttribute("SIZE", premisFil.Storlek.ToString());
        mdRef2.AddAttribute("CREATED", DateTimeOffset.UtcNow.LocalDateTime.ToString("o"));
        mdRef2.AddAttribute("CHECKSUM", premisFil.Checksumma);
        mdRef2.AddAttribute("CHECKSUMTYPE", "MD5");     
    }

    /// <summary>
    /// All files go into one fileGrp with ID fgrp001 and USE FILES, in paket.AllaFiler order.
    /// </summary>
    private void MakeFileSec()
    {
        XmlNode fileSec = AddEmptyElement(doc.DocumentElement, "fileSec");
        XmlNode fileGrp = AddEmptyElement(fileSec, "fileGrp");
        fileGrp.AddAttribute("ID", "fgrp001");
        fileGrp.AddAttribute("USE", "FILES");

        foreach (Fil fil in paket.AllaFiler)
        {
            MakeFile(fileGrp, fil);
        }
    }

    /// <summary>
    /// Writes one file element with a fresh GUID-based ID and records that ID for MakeStructMap.
    /// </summary>
    private void MakeFile(XmlNode parentNode, Fil fil)
    {
        Guid uuid = Guid.NewGuid();
        string filId = "ID" + uuid.ToString();
        filIdDictionary.Add(fil.FilnamnMedSokvag, filId);

        // USE is format;version, so "xml" and "1.0" give "xml;1.0", the form the parser splits on
        // ';'. A version without a format is dropped.
        var use = "";
        // When Filformat is empty USE falls back to "Datafile".
        if (!string.IsNullOrEmpty(fil.Filformat))
        {
            use = fil.Filformat;
            if (!string.IsNullOrEmpty(fil.Version))
                use = use + ";" + fil.Version;
        }
        if (string.IsNullOrEmpty(use))
            use = "Datafile";

        XmlNode file = AddEmptyElement(parentNode, "file");
        file.AddAttribute("ID", filId);
        file.AddAttribute("MIMETYPE", mimeMapper.GetMimeType(fil));    
        file.AddAttribute("SIZE", fil.Storlek.ToString());
        file.AddAttribute("CREATED", fil.DatumForSenasteUppdatering.ToLocalTime().ToString("o"));
        file.AddAttribute("USE", use);
        
        // The ADMID pointing to techMD001 depends on paket.Metadatatyp, not on whether an AddML
        // file was passed, so the two need to agree for the reference to reach a written techMD.
        if (paket.Metadatatyp != PaketMetadatatyp.MetsEardUtanAddml)
            file.AddAttribute("ADMID", "techMD001");
    
        file.AddAttribute("CHECKSUM", fil.Checksumma);
        file.AddAttribute("CHECKSUMTYPE", "MD5");
        XmlNode flocat = AddEmptyElement(file, "FLocat");
        flocat.AddAttribute("LOCTYPE", "URL");
        flocat.AddAttribute("type", "simple", xlinkPrefix, xlinkNS);
        flocat.AddAttribute("href", "file:" + fil.PremisFilnamnMedSokvag, xlinkPrefix, xlinkNS);
    }

    /// <summary>
    /// Builds a Package div containing an empty Content Description div and a Datafiles div; the
    /// variable is reassigned so that the fptr elements, one per file, go into Datafiles.
    /// </summary>
    private void MakeStructMap(string amdSecID)
    {
        XmlNode structMap = MakeDiv(AddEmptyElement(doc.DocumentElement, "structMap"), "Package", null);
        MakeDiv(structMap, "Content Description", amdSecID);
        structMap = MakeDiv(structMap, "Datafiles", amdSecID);

        foreach (Fil fil in paket.AllaFiler)
        {
            var fptr = AddEmptyElement(structMap, "fptr");
            // The indexer throws KeyNotFoundException for a file that MakeFile did not record, so
            // AllaFiler must yield the same files here as in MakeFileSec.
            string filId = filIdDictionary[fil.FilnamnMedSokvag];
            fptr.AddAttribute("FILEID", filId);
        }
    }

    /// <summary>
    /// ADMID is only added when an ID is given, so the outer Package div gets none.
    /// </summary>
    private static XmlNode MakeDiv(XmlNode parentNode, string label, string id)
    {
        XmlNode div = AddEmptyElement(parentNode, "div");
        div.AddAttribute("LABEL", label);
        if (id != null)
            div.AddAttribute("ADMID", id);
        return div;
    }

    /// <summary>
    /// Both helpers put elements in the METS namespace under the mets prefix.
    /// </summary>
    private static XmlNode AddSimpleElement(XmlNode parent, string nodeName, string value)
    {
        return parent.AddSimpleElement(nodeName, value, metsPrefix, metsNS);
    }

    private static XmlNode AddEmptyElement(XmlNode parent, string nodeName)
    {
        return parent.AddEmptyElement(nodeName, metsPrefix, metsNS);
    }

   /// <summary>
    /// Filnamnet returneras utan sökväg. Om filnamnet börjar med "\" returneras filnamnet utan ändringar
    /// (detta används när vi vill att mets-XML:en skall innehålla hela sökvägen och inte enbart filnamnet (gäller bara nyfl)).
    /// </summary>
    /// <param name="filnamnMedSokvag"></param>
    /// <returns></returns>
    public static string ReturneraFilnamnUtanSokvag(string filnamnMedSokvag)
    {
        // For example, \x\y.xml is returned as is, a\b/c.xml gives "c.xml", and null falls through
        // to the final return of null.
        if (filnamnMedSokvag != null && filnamnMedSokvag.IndexOf('\\') == 0)
            return filnamnMedSokvag;

        // This bound always holds, so any non-null input returns the part after its last
        // backslash or slash, or the whole string when none exists.
        if (filnamnMedSokvag != null && filnamnMedSokvag.LastIndexOfAny(new[] { '\\', '/' }) + 1 <= filnamnMedSokvag.Length)
            return filnamnMedSokvag.Substring(filnamnMedSokvag.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        return null;
    }
}
