/*
 * Colour system codes 0 to 8 with 7 unused, so the values cannot serve as a dense index.
 */
namespace Soldatec.Arkiskoder;

public class KodFargsystem
{
    public const string TableName = "tbl_kod_fargsystem";
    public const int WhiteIsZero = 0;
    public const int BlackIsZero = 1;
    public const int Rgb = 2;
    public const int RgbPalette = 3;
    public const int TransparencyMask = 4;
    public const int Cmyk = 5;
    public const int YcbCr = 6;
    public const int CieLab = 8;
}
