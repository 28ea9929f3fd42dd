/*
 * Signals expected failures in the PDF check, such as a leftover temp folder; Kontrollera catches
 * it and stores its message as the general error.
 */
using System;

namespace Soldatec.Kram.Kontroll.Pdf
{
    public class PdfKontrollException : Exception
    {
        public PdfKontrollException()
        {
        }
        public PdfKontrollException(string message) : base(message)
        {
        }
        public PdfKontrollException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
