/*
 * Holds the result of checking one file: its validity, a message, and the format label it was
 * checked against.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Pdf
{
    public class PdfFilslogg
    {
        public Fil Fil { get; set; } = null!;
        public bool IsValid { get; set; }
        public string Message { get; set; } = null!;
        public string ValidatedAs { get; set; } = null!;
    }
}
