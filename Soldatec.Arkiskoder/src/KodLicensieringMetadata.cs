namespace Soldatec.Arkiskoder;

/// <summary>
/// Licences for metadata only, numbered on their own and not the same as KodLicensiering.
/// </summary>
public class KodLicensieringMetadata
{
    public const int CC0 = 1;
    public const int Copyright = 2;
}
