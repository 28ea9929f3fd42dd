/*
 * Storage type codes, where disk is 200, the same as KodDatabarareMediatyp.Disk, and tape is 300.
 */
namespace Soldatec.Arkiskoder;

public static class KodLagringstyp
{
    public const string TableName = "tbl_kod_lagringstyp";

    public const int Disk = 200;
    public const int Band = 300;
}
