/*
 * Video production technique codes 1 to 3, where 3 is film camera.
 */
namespace Soldatec.Arkiskoder;

public class KodFramstteknikVideo
{
    public const int VIDEOPAL = 1;
    public const int VIDEOVCR = 2;
    public const int Filmkamera = 3;
}
