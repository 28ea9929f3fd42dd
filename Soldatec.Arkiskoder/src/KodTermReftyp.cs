/*
 * Reference type codes 1 to 6 for a term's external sources, such as Wikidata and Wikipedia.
 */
namespace Soldatec.Arkiskoder;

public class KodTermReftyp
{
    public const int Koordinatkalla = 1;
    public const int OrtnamnskodIsof = 2;
    public const int SockenkodLantmateriet = 3;
    public const int Wikidata = 4;
    public const int Wikipedia = 5;
    public const int WikimediaCommons = 6;
}
