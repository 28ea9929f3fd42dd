using System.Resources;

namespace Soldatec.Windows.Applications.Kontrollramverk.Properties;

internal static class Resources
{
    private static readonly ResourceManager resourceManager = new("Soldatec.Windows.Applications.Kontrollramverk.Properties.Resources", typeof(Resources).Assembly);

    internal static Bitmap hem => (Bitmap)resourceManager.GetObject("hem");

    internal static Bitmap loggfil => (Bitmap)resourceManager.GetObject("loggfil");
}
