namespace Soldatec.Arkiskoder;

/// <summary>
/// Relation types between terms.
/// </summary>
public class KodTermReltyp
{
    /// <summary>
    /// Relation mellan överordnad och underordnad term
    /// </summary>
    public const int OverordnadUnderordnad = 1;

    /// <summary>
    /// Relation mellan föregångare och efterföljare
    /// </summary>
    public const int ForegangareEfterfoljare = 2;

    public const int SeAven = 3;

    public const int Overordnad1950Underordnad1950 = 4;
}
