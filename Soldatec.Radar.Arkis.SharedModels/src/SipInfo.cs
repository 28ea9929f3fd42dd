/*
 * Batch summary holding a result, a file count, a directory size and a user.
 */
namespace Soldatec.Radar.Arkis.SharedModels
{
    public class SipInfo
    {
        public string BatchId { get; set; }
        /// <summary>
        /// Unlike AipInfo, Result is not pre-initialized and starts null.
        /// </summary>
        public EventResult Result { get; set; }
        public int NumberOfFiles { get; set; }
        /// <summary>
        /// A long, so sizes beyond int range fit.
        /// </summary>
        public long SizeOfDirectory { get; set; }
        public string InteractiveUser { get; set; }
    }
}
