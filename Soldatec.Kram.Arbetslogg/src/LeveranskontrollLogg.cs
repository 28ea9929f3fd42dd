/*
 * Holds up to three check results, one per kind, in a mutable container whose properties stay null
 * until a caller assigns them.
 */
using System.Xml.Serialization;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;
using Soldatec.Kram.Kontroll;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Kram.Kontroll.Pdf;

namespace Soldatec.Kram.Arbetslogg
{
    public class LeveranskontrollLogg
    {
        /// <summary>
        /// Null means no result of this kind was recorded.
        /// </summary>
        public Flatfilspaketlogg? Flatfilspaketlogg { get; set; }
        public XmlKontroll? XmlKontroll { get; set; }
        public PdfKontrollLogg? PdfKontrollLogg { get; set; }
    }
}
