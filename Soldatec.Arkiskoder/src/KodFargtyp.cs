/*
 * Colour type codes: 1 black and white, 2 colour, 3 greyscale, 4 unknown.
 */
namespace Soldatec.Arkiskoder;

public class KodFargtyp
{
    public const string TableName = "tbl_kod_fargtyp";
    public const int Svartvitt = 1;
    public const int Färg = 2;
    public const int Gråskala = 3;
    public const int Okänd = 4;
}
