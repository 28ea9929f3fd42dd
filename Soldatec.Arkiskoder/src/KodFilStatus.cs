/*
 * Names the file status table and codes 1 to 9. Most name a kind of reference or metadata that has
 * been loaded. The other codes are EjGodkand (3), UnderArbete (4) and FinnsIHSM (5).
 */
namespace Soldatec.Arkiskoder
{
    public class KodFilStatus
    {
        public const string TableName = "tbl_kod_status_fil";
        public const int PasiktsbildsReferenserInlasta = 1;
        public const int AddmlMetadataInlasta = 2;
        public const int EjGodkand = 3;
        public const int UnderArbete = 4;
        public const int FinnsIHSM = 5;
        public const int OppnaPasiktsljudsReferenserInlasta = 6;
        public const int OppnaPasiktsvideoReferenserInlasta = 7;
        public const int SkyddadePasiktsljudsReferenserInlasta = 8;
        public const int SkyddadePasiktsvideoReferenserInlasta = 9;
    }
}
