/*
 * Integer codes 1 to 3 for image resolution units, kept together with their table name.
 */
namespace Soldatec.Arkiskoder;

public class KodBildupplosningsenhet
{
    public const string TableName = "tbl_kod_bildupplosningsenhet";
    public const int NoAbsoluteUnitOfMeasurement = 1;
    public const int Inches = 2;
    public const int Centimetres = 3;
}
