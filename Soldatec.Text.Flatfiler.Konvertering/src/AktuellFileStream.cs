using System;
using System.IO;

namespace Soldatec.Text.Flatfiler.Konvertering
{
    /// <summary>
    /// Definierar filströmmen och "box" för filströmsrelaterad information
    /// </summary>
    public class AktuellFileStream
    {

        /// <summary>
        /// Aktuell Filström.
        /// </summary>
        public System.IO.FileStream FileStream;
        /// <summary>
        /// Filnamn inkl sökväg
        /// </summary>
        public string Filnamn;
        /// <summary>
        /// Antalet rader/poster i filen
        /// </summary>
        public int AntalPoster;
        /// <summary>
        /// Aktuell filstorlek
        /// </summary>
        public int Filstorlek;

        /// <summary>
        /// Default konstruktor.
        /// </summary>
        public AktuellFileStream()
        {

        }

        /// <summary>
        /// Konstruktor med aktuell sökväg in.
        /// </summary>
        /// <param name="filnamn">Filnamn inkl sökväg.</param>
        public AktuellFileStream(System.String filnamn)
        {
            // Only the name is set here. FileStream stays null and AntalPoster and Filstorlek stay
            // zero until the caller fills them in.
            this.Filnamn = filnamn;
        }

    }
}
