/*
 * Holds one shared sv-SE culture and can make it the default culture and UI culture for threads
 * that have no culture set explicitly.
 */
using System.Globalization;

namespace Soldatec.Windows.Applications.Kontrollramverk
{
    public static class CultureHelper
    {
        public static CultureInfo SwedishCulture { get; private set; } = new CultureInfo("sv-SE");

        public static void SetSwedishCultureAsDefault()
        {
            CultureInfo.DefaultThreadCurrentCulture = SwedishCulture;
            CultureInfo.DefaultThreadCurrentUICulture = SwedishCulture;
        }


    }

}
