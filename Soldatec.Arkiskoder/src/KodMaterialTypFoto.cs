/*
 * Photo material codes: 1 paper, 2 glass plate, 3 film.
 */
namespace Soldatec.Arkiskoder;

public class KodMaterialTypFoto
{
    public const int Papper = 1;
    public const int Glasplat = 2;
    public const int Film = 3;
}
