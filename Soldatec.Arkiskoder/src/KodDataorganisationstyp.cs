/*
 * Data organisation type codes for data carriers, where the ESSArch codes run from 100 for beta to
 * 103.
 */
namespace Soldatec.Arkiskoder;

public static class KodDataorganisationstyp
{
    public const string TableName = "tbl_databarare_dataorganisationstyp";

    #region ESSArch
    public const int EssArchBeta = 100;
    public const int EssArch1 = 101;
    public const int EssArch2 = 102;
    public const int EssArch3 = 103;
    #endregion
}
