/*
 * Sound production technique codes: 1 mono, 2 stereo, 3 phonograph.
 */
namespace Soldatec.Arkiskoder;

public class KodFramstteknikLjud
{
    public const int MonoInspelning = 1;
    public const int StereoInspelning = 2;
    public const int FonografInspelning = 3;
}
