/*
 * Outcome record holding a numeric code and a message.
 */
namespace Soldatec.Radar.Arkis.SharedModels
{
    public class EventResult
    {
        /// <summary>
        /// Starts at -1, so an unset result differs from a code of 0.
        /// </summary>
        public int Code { get; set; } = -1;
        public string Message { get; set; }
    }
}
