/*
 * Thesaurus codes 1 to 9 naming the vocabularies that terms can belong to, from Topografi up to
 * SNI, kept together with their table name.
 */
namespace Soldatec.Arkiskoder;

public static class KodTesaurus
{
    public const string TableName = "tbl_tesaurus";

    public const int Topografi = 1;
    public const int Kategori = 2;
    public const int AmnesordSakord = 3;
    public const int Handlingstyp = 4;
    public const int Verksamhet = 5;
    public const int SvenskaAmnesord = 6;
    public const int SvenskaOutline = 7;
    public const int JamtliOutline = 8;
    public const int SNI = 9;
}
