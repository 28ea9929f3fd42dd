/*
 * Collects the outcome of one package check: a log per file, a general error, the tool version,
 * and the raw veraPDF output of each run.
 */
using System.Collections.Generic;
using System.Linq;

namespace Soldatec.Kram.Kontroll.Pdf
{
    public class PdfKontrollLogg
    {
        public List<PdfFilslogg> Filloggar { get; } = new List<PdfFilslogg>();
        public string? GenerelltFel { get; set; }
        /// <summary>
        /// True when a general error is set or any file log is invalid.
        /// </summary>
        public bool FinnsFel {
            get {
                return !string.IsNullOrEmpty(GenerelltFel) || Filloggar.Any(l => !l.IsValid);
            }
        }

        public string? PdfToolVersion { get; set; }

        public List<(string testedRule, string rawVeraOutput)> VeraPdfLoggar { get; } = new List<(string rule, string log)>();
    }
}
