/*
 * Defines the contract for checking a package's PDF files and returning a log.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Pdf
{
    public interface IPdfKontrollService
    {
        PdfKontrollLogg Kontrollera(Paket paket);
    }
}
