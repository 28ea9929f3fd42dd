/*
 * Carries two Arkispaket versions together with reference codes, an agent Guid, and the
 * application name and version.
 */
using System;

namespace Soldatec.Radar.Arkis.SharedModels
{
    public class ImportBundle
    {
        public Arkispaket Originalpaket { get; set; }
        public Arkispaket Normaliseratpaket { get; set; }
        public string ReferenskodSystem { get; set; }
        public string ReferenskodAccession { get; set; }
        public Guid AgentId { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// Joins ReferenskodSystem and the argument with a slash. "A" and "7" give "A/7", and a
        /// null ReferenskodSystem gives "/7".
        /// </summary>
        public string GetPaketReferenskod(string löpnummer) => ReferenskodSystem + '/' + löpnummer;
    }
}
