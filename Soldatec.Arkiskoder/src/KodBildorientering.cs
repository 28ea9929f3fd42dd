/*
 * Integer codes 1 to 9 for image orientation, kept together with the name of their lookup table.
 */
namespace Soldatec.Arkiskoder;

public class KodBildorientering
{
    public const string TableName = "tbl_kod_bildorientering";
    /// <summary>
    /// Codes 1 to 8 name combinations of flipping and rotation, and 9 marks an orientation that is
    /// not known.
    /// </summary>
    public const int Normal = 1;
    public const int NormalImageFlipped = 2;
    public const int NormalRotated180 = 3;
    public const int NormalImageFlippedRotated = 4;
    public const int NormalImageFlippedRotatedCw90 = 5;
    public const int NormalRotatedCcw90 = 6;
    public const int NormalImageFlippedRotatedCcw90 = 7;
    public const int NormalRotatedCw90 = 8;
    public const int Unknown = 9;
}
