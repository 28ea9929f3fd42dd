/*
 * Holds two optional ids, each null when unset.
 */
namespace Soldatec.Radar.Arkis.SharedModels
{
    public class ProjektInfo
    {
        public int? ProjektkodId { get; set; }

        public int? ProjektgruppId { get; set; }
    }
}
