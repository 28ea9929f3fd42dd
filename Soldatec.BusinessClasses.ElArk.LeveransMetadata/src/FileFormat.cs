/*
 * Describes one file format by its name and kind, with an optional name it translates to. Two
 * shared instances cover unknown web files and XML metadata files. A static lookup returns a
 * format's kind from a package's format list, giving Other when no format matches.
 */
using System;
using System.Linq;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public class FileFormat
{
    public string Name { get; private set; }
    public FileFormatType Type { get; set; } = FileFormatType.Other;
    public string TranslatesTo { get; private set; }

    /// <summary>
    /// Uses the translated name when one was given and Name otherwise.
    /// </summary>
    public string ApprovedName => TranslatesTo ?? Name;

    public FileFormat(string name, FileFormatType type = FileFormatType.Other, string translatesTo = null)
    {
        Name = name;
        Type = type;
        TranslatesTo = translatesTo;
    }

    public static FileFormat UnknownWebbFile { get; private set; } = new FileFormat("unknownwebfileformat");

    public static FileFormat XmlMetadataFile { get; private set; } = new FileFormat("xml", FileFormatType.Xml);

    /// <summary>
    /// The default value of FileFormatType counts as both a text kind and a register kind,
    /// alongside the kinds listed explicitly.
    /// </summary>
    public bool IsTextType => Type == default(FileFormatType) || Type == FileFormatType.Separated ||
                              Type == FileFormatType.Xml
                              || Type == FileFormatType.XmlRegister || Type == FileFormatType.Text;

    public bool IsRegisterType => Type == default(FileFormatType) || Type == FileFormatType.Separated ||
                                  Type == FileFormatType.XmlRegister;

    public static FileFormatType GetType(Paket paket, string name)
    {
        ArgumentNullException.ThrowIfNull(paket);
        // The match ignores case. A duplicate name makes SingleOrDefault throw, and an unmatched
        // or null name yields Other.
        var format = paket.Formats.Filformat.SingleOrDefault(f =>
            f.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        if (format == null)
        {
            return FileFormatType.Other;
        }

        return format.Type;
    }
}
