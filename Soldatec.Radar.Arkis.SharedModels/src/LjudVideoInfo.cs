/*
 * Flat record for one item keyed by a Guid. Every other field is a string, so values such as
 * Startdatum, Speltid and Hastighet are stored as given text.
 */
using System;

namespace Soldatec.Radar.Arkis.SharedModels
{
    public class LjudVideoInfo
    {
        public Guid Id { get; set; }

        public string Referenskod { get; set; }

        public string Titel { get; set; }

        public string ArkivetsTitel { get; set; }

        public string ArkivinstitutionNamn { get; set; }

        public string ArkivenhettypNamn { get; set; }

        /// <summary>
        /// No conversion or validation happens here, so malformed or empty dates pass through
        /// unchanged.
        /// </summary>
        public string Startdatum { get; set; }

        public string Slutdatum { get; set; }

        public string Syfte { get; set; }

        public string Villkor { get; set; }

        public string Sekretess { get; set; }

        public string Pul { get; set; }

        public string Upphovsratt { get; set; }

        public string Formatgrupp { get; set; }

        public string Mediaformat { get; set; }

        public string Medieterm { get; set; }

        public string Speltid { get; set; }

        public string Langd { get; set; }

        public string Hastighet { get; set; }
    }
}
