using System.Globalization;

namespace Soldatec.Text
{
    public static class Validation
    {
        private static readonly string[] tillatnaDatumformat = { "yyyy-MM-dd", "yyyy-MM", "yyyy" };

        /// <summary>
        /// A batch-ID names a folder and prefixes PREMIS identifiers: it must be non-blank, without
        /// whitespace, path separators or characters that a file name cannot hold.
        /// </summary>
        public static bool IsBatchIDValid(string batchID)
        {
            if (string.IsNullOrWhiteSpace(batchID))
            {
                return false;
            }

            return !batchID.Any(c => char.IsWhiteSpace(c) || c == '/' || c == '\\' || Path.GetInvalidFileNameChars().Contains(c));
        }

        /// <summary>True for a real date written ÅÅÅÅ-MM-DD, ÅÅÅÅ-MM or ÅÅÅÅ.</summary>
        public static bool IsTillatandeDatum(string datum)
        {
            return datum != null && DateTime.TryParseExact(datum.Trim(), tillatnaDatumformat, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }
    }
}
