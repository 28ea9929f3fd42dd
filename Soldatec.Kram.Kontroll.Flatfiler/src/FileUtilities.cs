using System.Text;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public static class FileUtilities
{
    /// <summary>
    /// Returns the encoding a text file was written in: a byte order mark decides; without one,
    /// content that is valid UTF-8 gives UTF-8 and anything else Windows-1252. Opening the file
    /// throws an IOException when another program holds it.
    /// </summary>
    public static Encoding GetFileEncoding(string path)
    {
        using var stream = File.OpenRead(path);
        var buffer = new byte[65536];
        int antal = stream.Read(buffer, 0, 4);
        if (antal >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF)
            return Encoding.UTF8;
        if (antal >= 4 && buffer[0] == 0xFF && buffer[1] == 0xFE && buffer[2] == 0 && buffer[3] == 0)
            return Encoding.UTF32;
        if (antal >= 2 && buffer[0] == 0xFF && buffer[1] == 0xFE)
            return Encoding.Unicode;
        if (antal >= 2 && buffer[0] == 0xFE && buffer[1] == 0xFF)
            return Encoding.BigEndianUnicode;

        stream.Position = 0;
        var decoder = new UTF8Encoding(false, true).GetDecoder();
        var chars = new char[buffer.Length + 4];
        try
        {
            while ((antal = stream.Read(buffer, 0, buffer.Length)) > 0)
                decoder.GetChars(buffer, 0, antal, chars, 0, false);
            decoder.GetChars(buffer, 0, 0, chars, 0, true);
        }
        catch (DecoderFallbackException)
        {
            return Encoding.GetEncoding(1252);
        }
        return Encoding.UTF8;
    }
}
