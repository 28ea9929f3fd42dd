/*
 * Shared string constants and enums for the delivery metadata model: PREMIS relationship, digest,
 * role, agent and event values, ADDML data type and format names, record-end markers, character
 * sets and delivery types. Paket compares delivery-type strings against Leveranstyper and
 * character sets against Teckenuppsattningar. RepeterandeGrupp tests its data type against
 * REP_GRUPP_VAR.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

#pragma warning disable 1591

public static class RelationshipTypes
{
    public const string Derivation = "derivation";
    public const string Structural = "structural";
}

public static class RelationshipSubTypes
{
    public const string HasSource = "has source";
    public const string IsPartOf = "is part of";
}

public static class MessageDigestAlgorithms
{
    public const string MD5 = "MD5";
}

public static class MessageDigestOriginators
{
    public const string Kontrollramverket = "Kontrollramverket";
}

public static class LinkingObjectRoles
{
    public const string Source = "source";
    public const string Result = "result";
}

/// <summary>
/// PREMIS-event types
/// </summary>
public static class PremisEvents
{
    public const string Posttypsuppdelning = "Posttypsuppdelning";
    public const string UppdelningAvRepeterandeGrupp = "Uppdelning av repeterande grupper";
    public const string UppackningAvPackatFalt = "Uppackning av packat fält";
    public const string Tjansteanteckningar = "Tjänsteanteckningar";
    public const string Ebcdickonvertering = "EBCDICkonvertering";
    public const string Checksumma = "Generering av checksumma";
    public const string BlankningAvFillerFalt = "Blankning av Filler-fält";
    public const string KontrollEvent = "Kontroll av leverans";
}

/// <summary>
/// Leveranstyper
/// </summary>
public static class Leveranstyper
{
    /// <summary>
    /// Paket.Leveranstyp returns these values for each Typ. GetPakettypFromLeveranstyp matches the
    /// last four back ignoring case, but the RA ones only as exact strings.
    /// </summary>
    public const string RaDb = "RA DB";
    public const string RaProjekt47 = "RA Projekt47";
    public const string RaXml = "RA XML";
    public const string RaWebb = "RA Webb";
    public const string RaScb = "RA SCB";
    public const string Erms = "ERMS";
    public const string Personnel = "Personnel";
    public const string Database = "Database";
    public const string Warc = "WARC";
}

/// <summary>
/// Paket.Typ — definierar vilken Leveranstyp (se <see cref="Leveranstyper"/>) som Paketet ska klassificeras som.
/// </summary>
public enum Pakettyp
{
    /// <summary>
    /// Unknown is member 0, so a new Paket starts with Typ Unknown.
    /// </summary>
    Unknown, AdbProjekt47, Adb2012, Xml2012, Webb2012, Scb,
    Erms, Personnel, Database, Warc
}

public enum PaketMetadatatyp
{
    /// <summary>
    /// Unknown is the default here too. Paket.IsEard and IsMets are derived from this value.
    /// </summary>
    Unknown, Excel, GammelMets, Konverterat, MetsEardUtanAddml, MetsEardMedAddml
}

public enum FileFormatType
{
    /// <summary>
    /// Paket uses Pdf to detect PDF files, and Posttyp uses Separated to set IsDelimited.
    /// </summary>
    Fixed, Separated, Xml, XmlRegister, Xsd, Xsl, Text, AudioVideo, Pdf, Other
}

/// <summary>Datatypsnamn i ADDML</summary>
public static class Datatyper
{
    /// <summary>
    /// RepeterandeGrupp treats only REP_GRUPP_VAR as a variable repetition count. REP_GRUPP_FIXED
    /// or any other value leaves the count fixed.
    /// </summary>
    public const string PACKED_DEC = "packed_dec";
    public const string ZONED_DEC = "zoned_dec";
    public const string REP_GRUPP_FIXED = "rep_grupp_fixed";
    public const string REP_GRUPP_VAR = "rep_grupp_var";
    public const string String = "string";
    public const string Integer = "integer";
    public const string Float = "float";
    public const string Date = "date";
    public const string FILLER = "filler";
}

public static class ContentLocationTypes
{
    public const string AIP = "AIP";
    public const string SIP = "SIP";
}

public static class AgentTypes
{
    public const string Person = "person";
}

public static class PreservationLevelValues
{
    public const string Full = "full";
}

public static class StorageMediums
{
    public const string Bevarandesystemet = "bevarandesystemet";
}

/// <summary>Formatnamn i ADDML</summary>
public static class FormatNames
{
    public const string Tar = "tar";
    public const string Fixed = "fixed";
}

/// <summary>Markörer av radslut</summary>
public static class Postslutsmarkorer
{
    public const string CRLF = "CR+LF";
    public const string LF = "LF";
}

/// <summary>Teckenuppsättning-värden</summary>
public static class Teckenuppsattningar
{
    /// <summary>
    /// Paket.DeriveMembers matches EBCDIC ignoring case to decide whether EBCDIC conversion is
    /// needed.
    /// </summary>
    public const string EBCDIC = "EBCDIC";
    public const string ISO8859_1 = "ISO-8859-1";
    public const string UTF_8 = "UTF-8";
}

#pragma warning restore 1591
