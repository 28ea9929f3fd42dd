/*
 * Provides fixed catalogues of the character encodings, file formats and data types that each kind
 * of delivery allows. Each catalogue is a static FormatSet instance built once in the static
 * constructor. The private Format helper turns each format name into a FileFormat, and its type
 * drives IsTextType and IsRegisterType. FileFormat.GetType later searches a set's Filformat array
 * by name, ignoring case, so each name must appear only once per set.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public class FormatSet
{
    public string[] Teckenuppsattningar { get; private set; }
    public FileFormat[] Filformat { get; private set; }
    public string[] Datatyper { get; private set; }

    /// <summary>
    /// The sets are assigned once, in the static constructor below.
    /// </summary>
    public static FormatSet AdbProjekt47 { get; private set; }

    public static FormatSet Adb2010 { get; private set; }

    public static FormatSet Xml2010 { get; private set; }

    public static FormatSet Webb2010 { get; private set; }

    public static FormatSet Database { get; private set; }

    public static FormatSet AdbXmlWarc2010 { get; private set; }

    /// <summary>
    /// Every set except AdbProjekt47 holds this very array, while AdbProjekt47 gets a new one with
    /// five legacy types appended.
    /// </summary>
    private static readonly string[] grundDatatyper = { "string", "integer", "float", "date" };

    /// <summary>
    /// Names without a case become Other with no translation. "jpg" becomes Other translating to
    /// "jpeg", so its ApprovedName is "jpeg", and "pdf/a" shares the Pdf type with "pdf".
    /// </summary>
    private static FileFormat[] Format(params string[] namn) => namn.Select(n => n switch
    {
        "fixed" => new FileFormat(n, FileFormatType.Fixed),
        "separated" => new FileFormat(n, FileFormatType.Separated),
        "xml" => new FileFormat(n, FileFormatType.Xml),
        "xml-register" => new FileFormat(n, FileFormatType.XmlRegister),
        "xsd" => new FileFormat(n, FileFormatType.Xsd),
        "xsl" => new FileFormat(n, FileFormatType.Xsl),
        "text" => new FileFormat(n, FileFormatType.Text),
        "pdf" or "pdf/a" => new FileFormat(n, FileFormatType.Pdf),
        "mpeg" or "mp3" or "mp4" or "wav" => new FileFormat(n, FileFormatType.AudioVideo),
        "jpg" => new FileFormat(n, FileFormatType.Other, "jpeg"),
        "tif" => new FileFormat(n, FileFormatType.Other, "tiff"),
        _ => new FileFormat(n)
    }).ToArray();

    static FormatSet()
    {
        // Shared by all sets but AdbProjekt47, which adds ebcdic.
        var teckenuppsattningar = new[] { "iso-8859-1", "utf-8" };
        AdbProjekt47 = new FormatSet
        {
            Teckenuppsattningar = new[] { "iso-8859-1", "utf-8", "ebcdic" },
            Filformat = Format("fixed", "separated"),
            Datatyper = grundDatatyper.Concat(new[] { "filler", "packed_dec", "zoned_dec", "rep_grupp_fixed", "rep_grupp_var" }).ToArray()
        };
        Adb2010 = new FormatSet { Teckenuppsattningar = teckenuppsattningar, Filformat = Format("fixed", "separated", "xml", "xsd", "text", "pdf", "pdf/a"), Datatyper = grundDatatyper };
        Xml2010 = new FormatSet { Teckenuppsattningar = teckenuppsattningar, Filformat = Format("xml", "xml-register", "xsd", "xsl", "text", "pdf", "pdf/a"), Datatyper = grundDatatyper };
        // Lists both spellings of jpeg and tiff, so either name in a package reports the long name
        // as its ApprovedName.
        Webb2010 = new FormatSet { Teckenuppsattningar = teckenuppsattningar, Filformat = Format("html", "css", "xml", "xsd", "xsl", "text", "pdf", "pdf/a", "jpeg", "jpg", "png", "gif", "tiff", "tif", "mpeg", "mp3", "mp4", "wav"), Datatyper = grundDatatyper };
        Database = new FormatSet { Teckenuppsattningar = teckenuppsattningar, Filformat = Format("fixed", "separated", "xml", "xsd", "text", "pdf", "pdf/a"), Datatyper = grundDatatyper };
        // Only this set allows warc, which gets type Other.
        AdbXmlWarc2010 = new FormatSet { Teckenuppsattningar = teckenuppsattningar, Filformat = Format("fixed", "separated", "xml", "xml-register", "xsd", "xsl", "text", "pdf", "pdf/a", "jpeg", "jpg", "png", "tiff", "tif", "warc"), Datatyper = grundDatatyper };
    }
}
