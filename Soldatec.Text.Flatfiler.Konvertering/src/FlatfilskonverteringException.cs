/*
 * Reports a failed flat-file conversion; the converter wraps any error from a file in one that
 * names the row number and file.
 */
using System.Diagnostics.CodeAnalysis;

namespace Soldatec.Text.Flatfiler.Konvertering;

[ExcludeFromCodeCoverage]
public class FlatfilskonverteringException : Exception
{
    public FlatfilskonverteringException()
    {
    }

    public FlatfilskonverteringException(string message)
        : base(message)
    {
    }

    public FlatfilskonverteringException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
