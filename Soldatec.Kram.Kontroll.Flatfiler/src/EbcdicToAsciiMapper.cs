/*
 * Translates bytes between EBCDIC and ASCII through two 256-entry lookup tables. The constructor
 * fills the EBCDIC-to-ASCII table from the file at DefaultTranslationFile and builds the reverse
 * table by inverting it. The conversion methods then map each byte by indexing the matching table.
 */
using Soldatec.Configuration;
using Soldatec.Reflection;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class EbcdicToAsciiMapper : IEbcdicToAsciiMapper
{
    public static string DefaultTranslationFile =>
        Execution.GetFileNameRelativeToExe(
            Reader.SafeConfigString("ConversionSettings", "TranslationFileName", "eastd0.xlt")
        );
    private byte[] EbcdicToAscii = new byte[256];
    private byte[] AsciiToEbcdic = new byte[256];
    private string defaultTranslationFile = DefaultTranslationFile;

    public EbcdicToAsciiMapper()
    {
        // If the file is absent, both tables keep their zero-initialized contents, and every byte
        // converts to zero.
        if (File.Exists(defaultTranslationFile))
        {
            using FileStream f = File.OpenRead(defaultTranslationFile);
            // File byte i becomes the ASCII value for EBCDIC code i, so a 256-byte file fills the
            // whole table.
            f.Read(EbcdicToAscii, 0, (int)f.Length);

            // Create the reverse array
            for (int i = 0; i < EbcdicToAscii.Length; i++)
            {
                // If EbcdicToAscii[5] is 9, then AsciiToEbcdic[9] becomes 5. When two codes map to
                // the same byte, the higher index wins.
                AsciiToEbcdic[EbcdicToAscii[i]] = (byte)i;
            }
        }
    }

    public byte[] ConvertAsciiToEbcdic(byte[] asciiBytes)
    {
        ArgumentNullException.ThrowIfNull(asciiBytes);
        byte[] convertedBytes = new byte[asciiBytes.Length];
        for (int i = 0; i < asciiBytes.Length; i++)
        {
            convertedBytes[i] = AsciiToEbcdic[asciiBytes[i]];
        }
        return convertedBytes;
    }

    public byte[] ConvertEbcdicToAscii(byte[] ebcdicBytes)
    {
        ArgumentNullException.ThrowIfNull(ebcdicBytes);
        byte[] convertedBytes = new byte[ebcdicBytes.Length];
        for (int i = 0; i < ebcdicBytes.Length; i++)
        {
            convertedBytes[i] = EbcdicToAscii[ebcdicBytes[i]];
        }
        return convertedBytes;
    }

    public byte ConvertEbcdicToAscii(byte ebcdicByte) => EbcdicToAscii[ebcdicByte];
}
