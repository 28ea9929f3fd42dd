/*
 * Retrieval type codes: 1 all, 2 pick list, 3 return list.
 */
namespace Soldatec.Arkiskoder;

public class KodFramtagningstyp
{
    public const int Alla = 1;
    public const int Plocklista = 2;
    public const int Aterlamningslista = 3;
}
