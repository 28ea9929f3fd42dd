/*
 * Decodes a byte array as ISO-8859-1 (code page 28591), one character per byte.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public static class Extensions
{
    public static string GetIso88591String(this byte[] bytes) => System.Text.Encoding.GetEncoding(28591).GetString(bytes);
}
