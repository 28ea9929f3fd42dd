/*
 * Parses numbers from text fields and checks integers. A float is accepted with '.' (invariant
 * culture) or ',' (sv-SE) as the decimal separator, with a sign and with whitespace on one side
 * only. Exponents and thousands separators are not allowed.
 */
using System;
using System.Globalization;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public static class NumericHelper
{
    private static readonly CultureInfo culture = CultureInfo.CreateSpecificCulture("sv-SE");

    public static float? ConvertToFloat(string varde)
    {
        if (!string.IsNullOrWhiteSpace(varde))
        {
            string text = varde.Trim();
            // Rejects a number with no digit before the separator, such as ".5", ",5" or "-.5",
            // before any parse is tried.
            if (text[0] == '.' || text[0] == ',' || (text.Length > 1 && (text[0] == '+' || text[0] == '-') && (text[1] == '.' || text[1] == ',')))
            {
                return null;
            }

            // The attempts go invariant then sv-SE, each with leading and then trailing whitespace
            // allowed. Example: "1.5" passes the first attempt, and "1,5" first passes on the
            // third.
            if (float.TryParse(varde, NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            if (float.TryParse(varde, NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            if (float.TryParse(varde, NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, culture, out result))
            {
                return result;
            }

            if (float.TryParse(varde, NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, culture, out result))
            {
                return result;
            }
        }

        return null;
    }
    public static bool VerifyInteger(string varde)
    {
        // Null, empty or whitespace-only input counts as valid. Otherwise the text must parse as a
        // long with a sign, so "4.2" or a value beyond the long range gives false.
        bool result = true;
        if (!string.IsNullOrWhiteSpace(varde) && !long.TryParse(varde, NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign, culture, out var _) && !long.TryParse(varde, NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, culture, out var _))
        {
            result = false;
        }

        return result;
    }
}
