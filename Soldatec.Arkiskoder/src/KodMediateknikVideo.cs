/*
 * Names a video media table and three codes, 1 to 3.
 */
namespace Soldatec.Arkiskoder
{
    public class KodMediateknikVideo
    {
        public const string TableName = "tbl_kod_mediateknik_video";
        public const int VHS = 1;
        public const int DV_MiniDV = 2;
        public const int DVCam = 3;
    }
}
