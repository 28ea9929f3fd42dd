/*
 * Pairs a batch id with an error text.
 */
namespace Soldatec.Radar.Arkis.SharedModels
{
    public class ErrorInfo
    {
        public string BatchId { get; set; }

        public string ErrorText { get; set; }
    }
}
