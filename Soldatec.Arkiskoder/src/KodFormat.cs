/*
 * Format codes for the physical size of archive material, from 0 meaning none up to 9 for another
 * format, kept together with their table name.
 */
namespace Soldatec.Arkiskoder;

public class KodFormat
{
    public const string TableName = "tbl_kod_format";
    /// <summary>
    /// Zero is also the default value of an int.
    /// </summary>
    public const int Inget = 0;
    public const int A4 = 1;
    public const int Folio = 2;
    public const int Storfolio = 3;
    public const int SuperA = 4;
    public const int SuperB = 5;
    public const int OvrigtStortFormat = 6;
    public const int FormatSomInteRymsPaHylla = 7;
    public const int SuperA_MedA4_PaHojden = 8;
    public const int AnnatFormat = 9;
}
