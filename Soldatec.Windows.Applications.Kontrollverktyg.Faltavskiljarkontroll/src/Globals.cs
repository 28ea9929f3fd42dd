/*
 * Process-wide static state for the separator check: a fixed table of offered field separators,
 * mutable logging defaults, the current Paketlogg, and two values read from appSettings with
 * fallbacks. Everything is shared through public static members, so whatever sets Rotmappnamn or
 * Leveranskontroll is seen by every later reader.
 */
using System.Collections.Generic;
using Soldatec.Kram.Kontroll.Flatfiler;
using Soldatec.Kram.Kontroll;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll
{
    public class Globals
    {

        /// <summary>
        /// A new dictionary is built on every read, so changes to one result never reach another.
        /// The tab key is shown as the word Tab because the character itself is invisible.
        /// </summary>
        public static Dictionary<char, string> FastFaltavskiljarLista
        {
            get
            {
                Dictionary<char, string> list = new Dictionary<char, string>();
                list.Add('£', "£"); list.Add('¤', "¤"); list.Add('#', "#"); list.Add('|', "|");
                list.Add('µ', "µ"); list.Add('\t', "Tab");
                list.Add(';', ";"); list.Add(',', ",");
                return list;
            }
        }
        public static string Rotmappnamn = null;
        //Default värden
        public static bool DetaljeradArbetslogg = true;
        public static string ArbetsloggEncoding = "utf-8";
        public static Paketlogg Leveranskontroll = null;
        /// <summary>
        /// Read from configuration on each access, with 3 passed as the fallback value.
        /// </summary>
        public static int MaxAntalLoggRader
        {
            get
            {
                return Soldatec.Configuration.Reader.SafeConfigNumber("appSettings", "MaxAntalExempelLoggRader", 3);
            }
        }
        public static string ExternalEditor
        {
            get
            {
                return Soldatec.Configuration.Reader.SafeConfigString("appSettings", "externalEditor", "notepad.exe");
            }
        }

        /// <summary>
        /// Returns a separator's position in the order FastFaltavskiljarLista adds them, for the
        /// first seven entries (';' gives 6). Any other character, including null, yields 0, the
        /// same as '£'.
        /// </summary>
        public static int GetIndexNrtillCboxFastaFaltavskiljare(char? tecknet)
        {
            int returnInt = 0;
            if (tecknet == '£')
                returnInt = 0;
            if (tecknet == '¤')
                returnInt = 1;
            if (tecknet == '#')
                returnInt = 2;
            if (tecknet == '|')
                returnInt = 3;
            if (tecknet == 'µ')
                returnInt = 4;
            if (tecknet == '\t')
                returnInt = 5;
            if (tecknet == ';')
                returnInt = 6;

            return returnInt;
        }
    }

}
