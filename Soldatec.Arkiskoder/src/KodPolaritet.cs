/*
 * Polarity codes: 0 none, 1 positive, 2 negative.
 */
namespace Soldatec.Arkiskoder;

public class KodPolaritet
{
    public const string TableName = "tbl_kod_polaritet";
    public const int Inget = 0;
    public const int Positiv = 1;
    public const int Negativ = 2;
}
