namespace Soldatec.Text
{
    public static class StringExtensions
    {
        /// <summary>
        /// Trims the string; null stays null.
        /// </summary>
        public static string SafeTrim(this string value)
        {
            return value?.Trim();
        }
    }
}
