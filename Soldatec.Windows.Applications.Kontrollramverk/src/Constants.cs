/*
 * Exposes configuration settings as static properties, and each property calls Reader again on
 * every get. Paths are built from a base directory plus a per-user subdirectory. Dissemination
 * mode or the MyndighetsKRAM flag decides which base directory is used. Most lookups fall back to
 * an empty string when the setting is missing.
 */
using Soldatec.Configuration;

namespace Soldatec.Windows.Applications.Kontrollramverk;

public static class Constants
{
    public static bool IsMyndighetsKRAM => BusinessClasses.ElArk.LeveransMetadata.Globals.IsMyndighetsKRAM;

    public static bool UseVeraPdf => Reader.SafeConfigBoolean("VeraPdf", "UseVeraPdf", false);

    public static string RootPath
    {
        get
        {
            // Dissemination mode is checked before the MyndighetsKRAM flag. When that flag is set
            // in delivery mode, no user subdirectory is appended, unlike RootShare, which always
            // appends UserPath.
            if (Engine.IsDissemination)
                return Reader.SafeConfigDir("appSettings", "DisseminationPath", "") + UserPath;

            if (IsMyndighetsKRAM)
                return Reader.SafeConfigDir("appSettings", "DeliveryPath", "");

            return Reader.SafeConfigDir("appSettings", "DeliveryPath", "") + UserPath;
        }
    }

    public static string RootShare
    {
        get
        {
            if (Engine.IsDissemination)
                return Reader.SafeConfigDir("appSettings", "DisseminationShare", "") + UserPath;

            return Reader.SafeConfigDir("appSettings", "DeliveryShare", "") + UserPath;
        }
    }

    public static string AppName => IsMyndighetsKRAM ? "RALF" : "KRAM";

    public static string DomainName => Reader.SafeConfigString("appSettings", "DomainName", "");

    /// <summary>
    /// The configuration key is the current login name itself, so each user needs their own
    /// appSettings entry.
    /// </summary>
    public static string UserPath => Reader.SafeConfigDir("appSettings", LoginHelper.UserName, "");

    public static string KlarPath => Reader.SafeConfigDir("appSettings", "KlarPath", "");

    public static string LogPath => Reader.SafeConfigDir("LogSettings", "LogPath", "");

    /// <summary>
    /// Unlike the neighbouring settings, this is read with GetString and has no fallback value.
    /// </summary>
    public static string TraceFileName => Reader.GetString("LogSettings", "TraceFileName");
    /// <summary>
    /// Builds the user part in the same way as UserPath, but reads it directly instead of through
    /// that property.
    /// </summary>
    public static string DisseminationLogPath => Reader.SafeConfigDir("LogSettings", "DisseminationLogPath", "") + Reader.SafeConfigDir("appSettings", LoginHelper.UserName, "");

    public static string IngestPath => Reader.SafeConfigDir("appSettings", "IngestPath", "");
    public static string IngestUrl => Reader.SafeConfigString("appSettings", "IngestUrl", "");

    public static string LeveransDbConnectionString => Reader.SafeConfigString("DatabaseSettings", "LeveransDbConnectionString", "");

    public static string ExternalEditor => Reader.SafeConfigString("appSettings", "externalEditor", "notepad.exe");
    public static string MetadataPath => Reader.SafeConfigDir("appSettings", "MetadataPath", "");

    /// <summary>
    /// Defaults to 10 seconds when the setting is absent.
    /// </summary>
    public static int WaitTimeInSeconds => Reader.SafeConfigNumber("appSettings", "WaitTimeInSeconds", 10);

}
