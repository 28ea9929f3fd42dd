/*
 * Unit type codes for measuring or counting archive material, from 0 meaning none up to 21 for
 * unspecified material, kept together with their table name.
 */
namespace Soldatec.Arkiskoder;

public class KodEnhettyp
{
    public const string TableName = "tbl_kod_enhettyp";
    /// <summary>
    /// Zero is a real code here meaning no unit, so an int field left at its default value reads as
    /// Inget rather than as unset.
    /// </summary>
    public const int Inget = 0;
    public const int Hyllmeter = 1;
    public const int Volymer = 2;
    public const int InbundnaPappershandlingar = 3;
    public const int BuntadeEllerParmlagdaEllerKartonglagdaPappershandlingar = 4;
    public const int Kartor = 5;
    public const int Ritningar = 6;
    public const int Mikrofilmrullar = 7;
    public const int Mikrofichekort = 8;
    public const int Spelfilmsrullar = 9;
    public const int Fotografier = 10;
    public const int Ljudupptagningar = 11;
    public const int Videoupptagningar = 12;
    public const int ADB_Upptagningar = 13;
    public const int Foremal = 14;
    public const int fasc = 15;
    public const int blad = 16;
    public const int sid = 17;
    public const int Teckningar_Malningar = 18;
    public const int Tryck = 19;
    public const int Affischer = 20;
    public const int IckeSpecifieratMaterial = 21;
}
