/*
 * Media type codes for data carriers, with 200 for disk and 3xx for tape. The last digit of each
 * tape code matches the LTO generation in its name.
 */
namespace Soldatec.Arkiskoder;

public static class KodDatabarareMediatyp
{
    public const string TableName = "tbl_databarare_mediatyp";

    #region Disk
    public const int Disk = 200;
    #endregion

    #region IBM Tapes
    public const int IBM_LTO3 = 303;
    public const int IBM_LTO4 = 304;
    public const int IBM_LTO5 = 305;
    public const int IBM_LTO6 = 306;
    #endregion

    #region HP Tapes
    public const int HP_LTO3 = 313;
    #endregion
}
