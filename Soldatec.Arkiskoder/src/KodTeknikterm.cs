/*
 * Technical term codes for care and map topics, where the values are sparse and jump from 9 to 13.
 */
namespace Soldatec.Arkiskoder;

public class KodTeknikterm
{
    public const int Vardbehov = 5;
    public const int Vardatgarder = 6;
    public const int Vardmateriel = 7;
    public const int MaterialKartor = 8;
    public const int FramstallningsteknikKartor = 9;

    public const int VardAldre = 13;
}
