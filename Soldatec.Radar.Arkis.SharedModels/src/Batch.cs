/*
 * Record for a batch that holds a Guid key alongside a string BatchId, plus paired code and name
 * fields.
 */
using System;

namespace Soldatec.Radar.Arkis.SharedModels
{
    public class Batch
    {
        public Guid Id { get; set; }

        public string BatchId { get; set; }

        public string Referenskod { get; set; }

        /// <summary>
        /// Codes are nullable ints, so an absent value stays null rather than 0. ArkivenhetTyp is
        /// not nullable and defaults to 0.
        /// </summary>
        public int? InformationsklassKod { get; set; }

        public string InformationsklassNamn { get; set; }

        public int? AktivitetKod { get; set; }

        public string ProjektkodNamn { get; set; }

        public int? ProjektgruppId  { get; set; }

        public string ProjektgruppNamn { get; set; }

        public int ArkivenhetTyp { get; set; }

        public int? ProcessStatus { get; set; }
    }
}
