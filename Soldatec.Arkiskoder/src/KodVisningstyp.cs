/*
 * Names a table and two codes, 1 and 2.
 */
namespace Soldatec.Arkiskoder
{
    public class KodVisningstyp
    {
        public const string TableName = "tbl_kod_visningstyp";
        public const int VisaVolymer = 1;
        public const int DoljVolymer = 2;
    }
}
