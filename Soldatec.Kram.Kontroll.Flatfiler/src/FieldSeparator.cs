/*
 * Decodes one raw row and splits it into field values with a single lazily created FileHelpers
 * engine, whose delimiter is reset on each call.
 */
using FileHelpers;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public static class FieldSeparator
{
    private static DelimitedFileEngine<DelimitedRowNoQuotes> noQuoteEngine;

    public static string[] SeparateValues(byte[] row, char separatorChar, string teckenuppsattning = "ISO-8859-1")
    {
        string rowToRead;
        // Only the exact, case-sensitive name "UTF-8" selects UTF-8. Any other name, including the
        // default, decodes as code page 1252.
        if (teckenuppsattning == "UTF-8")
        {
            rowToRead = System.Text.Encoding.UTF8.GetString(row);
        }
        else
        {
            rowToRead = System.Text.Encoding.GetEncoding(1252).GetString(row);
        }

        // The engine is static and shared, so this delimiter setting applies to every caller until
        // the next call changes it.
        NoQuoteEngine.Options.Delimiter = separatorChar.ToString();

        // Only the first record parsed from the string is returned.
        return NoQuoteEngine.ReadString(rowToRead).First().values;
    }

    private static DelimitedFileEngine<DelimitedRowNoQuotes> NoQuoteEngine
    {
        get
        {
            noQuoteEngine ??= new DelimitedFileEngine<DelimitedRowNoQuotes>();
            return noQuoteEngine;
        }
    }
}
