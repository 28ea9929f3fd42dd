/*
 * Loan order row origin codes: 1 for the orderer, 2 for the case handler.
 */
namespace Soldatec.Arkiskoder;

public class KodLaneorderradsursprung
{
    public const int Bestallare = 1;
    public const int Handlaggare = 2;
}
