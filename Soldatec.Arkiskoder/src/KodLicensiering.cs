/*
 * Licence codes 1 to 8 for Creative Commons variants and PDM, with 0 meaning the licence is
 * unclear.
 */
namespace Soldatec.Arkiskoder;

public class KodLicensiering
{
    public const int Oklart = 0;
    public const int CC0 = 1;
    public const int CC_BY= 2;
    public const int CC_BY_SA = 3;
    public const int CC_BY_ND = 4;
    public const int CC_BY_NC = 5;
    public const int CC_BY_NC_SA = 6;
    public const int CC_BY_NC_ND = 7;
    public const int PDM = 8;
}
