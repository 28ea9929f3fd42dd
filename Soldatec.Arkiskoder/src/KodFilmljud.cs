/*
 * Film sound codes 1 to 7, where unknown (6) and unspecified (7) are kept as distinct values.
 */
namespace Soldatec.Arkiskoder;

public class KodFilmljud
{
    public const string TableName = "tbl_kod_filmljud";
    public const int Stum = 1;
    public const int OptisktSpår = 2;
    public const int SeparatOptiskt = 3;
    public const int SeparatMagnetiskt = 4;
    public const int Magnetspår = 5;
    public const int Okänt = 6;
    public const int Ospecificerat = 7;
}
