/*
 * Info type codes for the unit of a count: exposures, bytes or minutes, with 0 meaning none.
 */
namespace Soldatec.Arkiskoder;

public class KodInfoTyp
{
    public const string TableName = "tbl_kod_info_typ";
    public const int Inget = 0;
    public const int Exponeringar = 1;
    public const int Bytes = 2;
    public const int Minuter = 3;
}
