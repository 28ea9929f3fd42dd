/*
 * Coordinate codes 1 to 4, running from high through medium and low to missing.
 */
namespace Soldatec.Arkiskoder;

public class KodKoordinatkod
{
    public const int Hog = 1;
    public const int Medel = 2;
    public const int Lag = 3;
    public const int Saknas = 4;
}
