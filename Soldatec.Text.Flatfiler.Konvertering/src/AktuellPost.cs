/*
 * Carries a record type's latest row, its key bytes and a running number used to generate keys.
 */
using System.Diagnostics.CodeAnalysis;

namespace Soldatec.Text.Flatfiler.Konvertering;

[ExcludeFromCodeCoverage]
public class AktuellPost
{
    internal byte[] Data { get; set; }

    internal byte[] Primarnyckel { get; set; }

    public int Lopnummer { get; set; }

    public AktuellPost() { }
}
