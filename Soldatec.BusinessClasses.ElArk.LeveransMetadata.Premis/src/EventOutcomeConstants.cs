/*
 * Holds two fixed status texts, "Status: OK" and "Status: Error", that share one prefix.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis {
    public static class EventOutcomeConstants {
        public const string OK = "Status: OK";
        public const string Error = "Status: Error";
    }
}
