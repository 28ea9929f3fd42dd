/*
 * Film base codes 1 to 5, with separate codes for unknown (4) and unspecified (5).
 */
namespace Soldatec.Arkiskoder;

public class KodFilmbas
{
    public const string TableName = "tbl_kod_filmbas";
    public const int Nitrat = 1;
    public const int Acetat = 2;
    public const int Polyester = 3;
    public const int Okänt = 4;
    public const int Ospecificerat = 5;
}
