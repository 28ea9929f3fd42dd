/*
 * Rewrites a delimited text file into a new sibling file, swapping one field separator character
 * for another while leaving separators inside quoted text untouched. Ersatt checks the source,
 * asks CreateNewDestinationFile for an unused name, then streams the source line by line through
 * ErsattaTecken and writes each result to the destination. The separator and quote settings passed
 * to Ersatt are stored in public fields that ErsattaTecken reads. The in-quote flag lives on the
 * instance, so it carries over from one line to the next and from one call to the next.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Soldatec.Text.Flatfiler.Konvertering
{
    #region Faltavskiljarersattning

/// <summary>
    /// Ersätter fältavskiljare i fil med angiven nedan.
    /// </summary>
    public class Faltavskiljarersattning
    {

        /// <summary>
        /// Aktuell textavgränsare i filen. Defaultvärde nsättes till null.
        /// </summary>
        public char? AktuellTextavgransare = null;
        /// <summary>
        /// Den fältavskiljare som skall ersättas. Defaultvärde nsättes till null.
        /// </summary>
        public char? Faltavskiljare_original = null;
        /// <summary>
        /// Den fältavskiljare som filen skall innehålla. Defaultvärde nsättes till null.
        /// </summary>
        public char? Faltavskiljare_ny = null;
        public char[] Raden;

        /// <summary>
        /// True between an opening and a closing text-delimiter character; ErsattaTecken flips it
        /// on each delimiter it meets and nothing resets it.
        /// </summary>
        private bool ArInomTextavgransare = false;

        /// <summary>
        /// Efter denna klass skapas upp ny fil med ersatt(e)värde.
        /// </summary>
        /// <param name="filnamnSource">Källfil med valfri sökväg.</param>
        /// <param name="textavgransare">Aktuell textavgränsare för filen.</param>
        /// <param name="faltavskiljare_original">Fältavskiljaren som skall ersättas.</param>
        /// <param name="faltavskiljare_ny">Den fältavskiljare som filen skall innehålla.</param>
        /// <returns>Den skapade filen med ersatt(e) värde.</returns>
        public string Ersatt(string filnamnSource, char? textavgransare, char? faltavskiljare_original, char? faltavskiljare_ny)
        {
            System.IO.StreamReader file = null;
            System.IO.StreamWriter wrfile = null;
            string filnamnDestnation = "";
            Faltavskiljare_original = faltavskiljare_original;
            Faltavskiljare_ny = faltavskiljare_ny;
            AktuellTextavgransare = textavgransare;
            string rad = null;
            // A null or missing source yields null, and no destination file is created.
            if (filnamnSource == null)
            {
                return null;
            }
            else if (System.IO.File.Exists(filnamnSource))
            {
                filnamnDestnation = CreateNewDestinationFile(filnamnSource);
            }
            else
            {
                return null;
            }
            try
            {
                // Reading falls back to Windows-1252, as on Swedish Windows. A byte order mark in the source
                // takes precedence.
                file = new System.IO.StreamReader(filnamnSource, System.Text.Encoding.GetEncoding(1252), true);
                // The destination is opened for append and written as UTF-8; with a fresh name
                // from CreateNewDestinationFile it starts empty.
                wrfile = new System.IO.StreamWriter(filnamnDestnation, true, System.Text.Encoding.UTF8);
                int radlangd = 0;
                // ReadLine strips the line ending and WriteLine adds the platform's newline, so
                // line endings in the output follow the running system.
                while (file.Peek() >= 0)
                {
                    rad = file.ReadLine();
                    radlangd = rad.Length;
                    Raden = new char[radlangd + 10];
                    string omvandladrad = ErsattaTecken(rad);
                    wrfile.WriteLine(omvandladrad);
                }
            }
            finally
            {
                // Both streams are closed even if reading or writing throws; the exception still
                // propagates to the caller.
                if (file != null)
                    file.Close();

                if (wrfile != null)
                    wrfile.Close();

            }
            return filnamnDestnation;
        }

        private string CreateNewDestinationFile(string filnamnSource)
        {
            string filnamnDestnation = "";
            string tmpNo = "";
            int i = 0;
            // Tries suffixes .kon00 to .kon998 in turn, padding single digits to two; for example,
            // with data.txt.kon00 present the result is data.txt.kon01. If every name exists, the
            // last one tried, .kon998, is returned.
            while (i < 999)
            {
                if (i < 10)
                {
                    tmpNo = "0" + i.ToString();
                }
                else
                {
                    tmpNo = i.ToString();
                }
                filnamnDestnation = filnamnSource + ".kon" + tmpNo;
                if (System.IO.File.Exists(filnamnDestnation))
                {
                    i++;
                }
                else
                {
                    return filnamnDestnation;
                }
            }
            return filnamnDestnation;
        }

        private string ErsattaTecken(string rad)
        {
            List<string> listan = new List<string>();
            string strFilInnehall = "";

            Raden = rad.ToCharArray();
            char tmpTegn;
            char[] tecken = rad.ToCharArray();
            for (int j = 0; j < tecken.Length; j++)
            {
                tmpTegn = Raden[j];
                if (AktuellTextavgransare != null) 
                {
                    // Outside quotes, a character equal to the original separator is replaced in
                    // the output copy, and then a quote character toggles the in-quote state; for
                    // a,"b,c",d with comma to semicolon this gives a;"b,c";d.
                    if (tmpTegn == Faltavskiljare_original && ArInomTextavgransare == false && (j >= 0)) {
                        tecken[j] = Convert.ToChar(tmpTegn.ToString().Replace(Faltavskiljare_original.ToString(), Faltavskiljare_ny.ToString()));
                    }
                    if (tmpTegn == AktuellTextavgransare && ArInomTextavgransare == false)
                    {
                        ArInomTextavgransare = true;
                    }
                    else if (tmpTegn == AktuellTextavgransare && ArInomTextavgransare == true)
                    {
                        ArInomTextavgransare = false;
                    }
                }
                else
                {
                    // Without a text delimiter, every occurrence of the original separator is
                    // replaced across the whole line at once.
                    strFilInnehall = rad.Replace(Faltavskiljare_original.ToString(), Faltavskiljare_ny.ToString());
                    return strFilInnehall;
                }
            }
            // The characters, some possibly replaced, are joined back into the returned line.
            foreach (char letter in tecken)
             {
                strFilInnehall = strFilInnehall + letter;
             }
            return strFilInnehall;
        }

    }
    #endregion
}
