/*
 * Links a batch id and an interactive user to a count of access files.
 */
namespace Soldatec.Radar.Arkis.SharedModels
{
    public class SkyddadPasiktInfo
    {
        public string BatchId { get; set; }
        public string InteractiveUser { get; set; }
        public int NumberOfAccessFiles { get; set; }
    }
}
