// Supplies System.Text.Rune and string.EnumerateRunes, which net48 lacks (the Polyfill package has
// them only for newer targets); only the members the callers use.
namespace System.Text
{
    public readonly struct Rune
    {
        public Rune(int value)
        {
            if (value < 0 || value > 0x10FFFF || (value >= 0xD800 && value <= 0xDFFF))
                throw new ArgumentOutOfRangeException(nameof(value));
            Value = value;
        }

        public int Value { get; }

        public int Utf8SequenceLength => Value < 0x80 ? 1 : Value < 0x800 ? 2 : Value < 0x10000 ? 3 : 4;

        public int EncodeToUtf8(byte[] destination)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(char.ConvertFromUtf32(Value));
            bytes.CopyTo(destination, 0);
            return bytes.Length;
        }
    }
}

namespace System
{
    internal static class RuneStringExtensions
    {
        /// <summary>
        /// A surrogate pair gives one rune; a lone surrogate gives U+FFFD.
        /// </summary>
        public static IEnumerable<Text.Rune> EnumerateRunes(this string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                {
                    yield return new Text.Rune(char.ConvertToUtf32(s[i], s[i + 1]));
                    i++;
                }
                else
                    yield return new Text.Rune(char.IsSurrogate(s[i]) ? 0xFFFD : s[i]);
            }
        }
    }
}
