using System;
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata
{
    /// <summary>
    /// Logik för att duplicera flatfiler.
    /// </summary>
    public class FilDuplicering
    {
        /// <summary>
        /// Dupilcera EN flatfil till flera flatfiler, med bibehållen metadata.
        /// </summary>
        /// <param name="paket">Paket med (endast) EN flatfil.</param>
        /// <param name="filLista">Lista med flatfiler.</param>
        public Paket dupliceraFiler(Paket paket, List<Flatfil> filLista)
        {
            // Exactly one original description is required, because every new entry is built from
            // it; a package with zero or several descriptions is rejected before anything changes.
            if (paket.GamlaFlatfiler.Count != 1)
            {
                throw new ApplicationException("Vid filduplicering får paketet endast innehålla EN flatfil.");
            }

            // If filLista is empty, this list stays empty and the package ends up with no flat
            // files at all.
            List<GammalFlatfil> flatfiler = new List<GammalFlatfil>();
            GammalFlatfil lokFlatfil;

            //-- Foreach resulterar i att paketets ordningsnummer bibehålls.
            foreach (Flatfil annanFil in filLista)
            {
                // Each entry starts from the same original description, so all shared metadata is
                // carried over.
                lokFlatfil = ObjektKlonare.Clone<GammalFlatfil>(paket.GamlaFlatfiler[0]);
                lokFlatfil.Filnamn = annanFil.Filnamn;
                lokFlatfil.Storlek = annanFil.Storlek;
                lokFlatfil.AntalPoster = annanFil.AntalPoster;

                //-- Lägg till flatfilen i listan.
                flatfiler.Add(lokFlatfil);

                //-- Notera beroenden.
                lokFlatfil.DeriveMembers();
            }

            //-- Ersätt original med alla klonade flatfiler.
            paket.GamlaFlatfiler = flatfiler;

            // The passed-in package is modified and returned as the same instance.
            return paket;
        }
    }
}
