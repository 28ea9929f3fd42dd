namespace Soldatec.Text
{
    public static class StringFormatter
    {
        /// <summary>
        /// Puts prefix before value (e.g. "ORG:" before an organisation number). A blank value is
        /// returned unchanged, and a value that already starts with the prefix is not prefixed again.
        /// </summary>
        public static string AddPrefix(string value, string prefix)
        {
            if (string.IsNullOrWhiteSpace(value) || string.IsNullOrEmpty(prefix) || value.StartsWith(prefix, StringComparison.Ordinal))
            {
                return value;
            }

            return prefix + value;
        }

        /// <summary>The date as ÅÅÅÅ-MM-DD, culture-invariant.</summary>
        public static string NormalDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
