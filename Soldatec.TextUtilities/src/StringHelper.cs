using Soldatec.Text;

namespace Soldatec.TextUtilities
{
    public static class StringHelper
    {
        /// <summary>URL-encodes each part of a '/'-separated path and joins the parts with '/' again.</summary>
        public static string UrlEscapePathParts(string path)
        {
            if (path == null)
            {
                return null;
            }

            return string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
        }

        /// <summary>See <see cref="StringFormatter.AddPrefix"/>.</summary>
        public static string AddPrefix(this string value, string prefix)
        {
            return StringFormatter.AddPrefix(value, prefix);
        }
    }
}
