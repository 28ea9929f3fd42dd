/*
 * Mutable record of one package's fields. All of them are strings except two nullable ints and a
 * file count.
 */
namespace Soldatec.Radar.Arkis.SharedModels
{
    public class Arkispaket
    {
        public string BatchID { get; set; }
        public string Beskrivning { get; set; }
        public string Kommentar { get; set; }
        /// <summary>
        /// Dates are kept as raw strings, and nothing here parses or checks them.
        /// </summary>
        public string Startdatum { get; set; }
        public string Slutdatum { get; set; }
        public string Projektkod { get; set; }
        /// <summary>
        /// Nullable, so it stays null when unset. AntalFiler is not nullable and defaults to 0.
        /// </summary>
        public int? ProjektkodID { get; set; }
        public int? Projektgruppskod  { get; set; }
        public string Leveranstyp { get; set; }
        public int AntalFiler { get; set; }
    }
}
