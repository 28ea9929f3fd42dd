/*
 * Checks single flat-file values against field metadata and writes findings to the log carried in
 * each FaltkontrollData. KontrolleraTomtVärde and KontrolleraFältlängd check presence and length.
 * HalsokontrolleraDatatyper dispatches on the declared type to a string, integer or float check,
 * and TilldelaVerkligLangd records the longest value seen. The checks also change shared state:
 * integer and float checks widen the field's observed min and max, and the two instance flags turn
 * false on the first failing value.
 */
using System.Text.RegularExpressions;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class Faltkontroll : IFaltkontroll
{
    /// <summary>
    /// Swedish culture used for every Int64 conversion of values and stored bounds.
    /// </summary>
    private static readonly System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("sv-SE");

    /// <summary>
    /// Both flags start true, are only ever set to false, and never reset for the life of the
    /// instance.
    /// </summary>
    public bool AllaTestadeIntegerFältÄrOk { get; set; } = true;
    public bool IngaSträngarBörjarMedBlanktecken { get; set; } = true;

    public bool KontrolleraTomtVärde(FaltkontrollData data)
    {
        ArgumentNullException.ThrowIfNull(data);
        // Only an empty value for a field declared with length 0 counts as missing. The same flag
        // is logged and returned.
        bool valueIsMissingAndIsNotAllowed = data.Värde.Length == 0 && data.Falt.Langd == 0;

        if (valueIsMissingAndIsNotAllowed)
        {
            // The logged position is Startpos plus one. HalsokontrolleraDatatyper increments
            // Startpos in place, so if it runs first on the same data, this position ends up two
            // past the original.
            data.Logg.AddHalsokontrollRadfel(
                Feltyper.FelaktigFaltlangd(data.Falt.Namn),
                data.Radnummer,
                data.Startpos + 1,
                data.Posttyp.Namn,
                "Fältlängden får inte vara 0"
            );
        }

        return valueIsMissingAndIsNotAllowed;
    }

    public void KontrolleraFältlängd(FaltkontrollData data)
    {
        ArgumentNullException.ThrowIfNull(data);
        // Counts Unicode scalar values, not UTF-16 chars, so a character outside the BMP counts as
        // 1, not 2.
        int actualLength = data.Värde.EnumerateRunes().Count();

        // With Langd 5, "abcdefg" (7) takes this branch. A declared length of 0 gets its own
        // message below, since any non-empty value exceeds it.
        if (actualLength > data.Falt.Langd && data.Falt.Langd != 0)
        {
            data.Logg.AddHalsokontrollRadfel(
                Feltyper.FelaktigFaltlangd(data.Falt.Namn),
                data.Radnummer,
                data.Startpos + 1,
                data.Posttyp.Namn,
                $"Fältlängden för '{data.Värde}' är {actualLength} men det ska vara max {data.Falt.Langd} enligt metadata."
            );
        }
        else if (actualLength > data.Falt.Langd && data.Falt.Langd == 0)
        {
            data.Logg.AddHalsokontrollRadfel(
                                Feltyper.FelaktigFaltlangd(data.Falt.Namn), 
                                data.Radnummer,
                                data.Startpos + 1,
                                data.Posttyp.Namn,
                                $"Fältlängden för '{data.Värde}' är {actualLength} men enligt metadata ska vara {data.Falt.Langd}. Fältlängden får inte vara {data.Falt.Langd}"
                            ); 
        }
    }

    public void HalsokontrolleraDatatyper(FaltkontrollData data)
    {
        ArgumentNullException.ThrowIfNull(data);
        // Startpos is advanced in place, so the sub-checks log it as-is instead of adding one.
        data.Startpos++;

        // Type names match case-insensitively. Other types, and blank float values, are not
        // checked.
        if (data.Falt.Datatyp.Equals("string", StringComparison.OrdinalIgnoreCase))
        {
            HalsokontrolleraString(data);
        }
        else if (data.Falt.Datatyp.Equals("integer", StringComparison.OrdinalIgnoreCase))
        {
            HalsokontrolleraInteger(data);
        }
        else if (data.Falt.Datatyp.Equals("float", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(data.Värde))
        {
            HalsokontrolleraFloat(data);
        }
    }

    private string HalsokontrolleraString(FaltkontrollData data)
    {
        // Triggers only on a literal leading space in a value that is not all whitespace; a
        // leading tab does not trigger it.
        if (!string.IsNullOrWhiteSpace(data.Värde) && data.Värde.Substring(0, 1) == " ")
        {
            // Control characters 0x00–0x1F are replaced in data.Värde itself, so the cleaned value
            // persists for later readers of the same data object.
            data.Värde = Regex.Replace(data.Värde, "[\0-\u001F]", " "); // Convert \t (0x09) to blanktecken (0x20)
            data.Logg.AddHalsokontrollRadvarning(Feltyper.StrangBorjarMedBlanktecken, data.Radnummer, data.Startpos, data.Posttyp.Namn, "Värdet är '" + data.Värde + "'");
            IngaSträngarBörjarMedBlanktecken = false;
        }

        return data.Värde;
    }

    private void HalsokontrolleraInteger(FaltkontrollData data)
    {
        // Send the translated value to the log
        if (!NumericHelper.VerifyInteger(data.Värde))
        {
            // Cleans only a local copy for the message; data.Värde is left unchanged. The early
            // return keeps invalid values out of min/max.
            string value = Regex.Replace(data.Värde, "[\0-\u001F]", " "); // Convert \t (0x09) to blanktecken (0x20)
            data.Logg.AddHalsokontrollRadfel(Feltyper.FelaktigDatatypInteger, data.Radnummer, data.Startpos, data.Posttyp.Namn, "Värdet är '" + value + "'");
            AllaTestadeIntegerFältÄrOk = false;
            return;
        }

        // Bounds are kept as trimmed strings on the field, and an empty bound is seeded by the
        // first value. For the values "7", "3", "9", the minimum ends as "3" and the maximum as
        // "9".
        if (string.IsNullOrWhiteSpace(data.Falt.MinvardeFil) ||
                (!string.IsNullOrWhiteSpace(data.Värde) && Convert.ToInt64(data.Värde, culture)
                    < Convert.ToInt64(data.Falt.MinvardeFil, culture)))
        {
            data.Falt.MinvardeFil = data.Värde.Trim();
        }

        if (string.IsNullOrWhiteSpace(data.Falt.MaxvardeFil) ||
                (!string.IsNullOrWhiteSpace(data.Värde) && Convert.ToInt64(data.Värde, culture)
                    > Convert.ToInt64(data.Falt.MaxvardeFil, culture)))
        {
            data.Falt.MaxvardeFil = data.Värde.Trim();
        }
    }

    private static void HalsokontrolleraFloat(FaltkontrollData data)
    {
        float? floatVarde = NumericHelper.ConvertToFloat(data.Värde);

        if (floatVarde == null)
        {
            data.Logg.AddHalsokontrollRadfel(Feltyper.FelaktigDatatypFloat, data.Radnummer, data.Startpos, data.Posttyp.Namn, data.Falt.Namn + " - Värdet är '" + data.Värde + "'");
        }
        else
        {
            // A comparison with a null float? is false, so the whitespace test is what seeds an
            // empty bound.
            if (floatVarde < NumericHelper.ConvertToFloat(data.Falt.MinvardeFil) || string.IsNullOrWhiteSpace(data.Falt.MinvardeFil))
            {
                data.Falt.MinvardeFil = data.Värde.Trim();
            }

            if (floatVarde > NumericHelper.ConvertToFloat(data.Falt.MaxvardeFil) || string.IsNullOrWhiteSpace(data.Falt.MaxvardeFil))
            {
                data.Falt.MaxvardeFil = data.Värde.Trim();
            }
        }
    }

    public void TilldelaVerkligLangd(FaltkontrollData data)
    {
        ArgumentNullException.ThrowIfNull(data);

        int actualLength = data.Värde.EnumerateRunes().Count();

        // Keeps the longest rune length seen. For lengths 3, 8 and 5, VerkligLangd ends as 8.
        if (!data.Falt.VerkligLangd.HasValue || actualLength > data.Falt.VerkligLangd)
        {
            data.Falt.VerkligLangd = actualLength;
        }
    }
}
