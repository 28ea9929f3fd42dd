/*
 * Exposes application settings as static properties, and every property calls Configuration.Reader
 * again on each access, so this class stores none of the values. The conversion switches in the
 * ConversionSettings section are read as strings. Each of them is on for any value except a
 * case-insensitive "false", and it is also on when the key is absent. The other switches use
 * SafeConfigBoolean and default to false. The parameterless constructor of Konverteringsflaggor
 * copies the conversion switches from here.
 */
using System;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public static class Globals
{
    public const string IngetVärde = "inget värde";
    public static bool IsMyndighetsKRAM =>
        Configuration.Reader.SafeConfigBoolean("appSettings", "IsMyndighetsKRAM", false);

    public static bool UseVeraPdf =>
        Configuration.Reader.SafeConfigBoolean("VeraPdf", "UseVeraPdf", false);

    public static bool EndastImportTillLeveransdatabas =>
        Configuration.Reader.SafeConfigBoolean("appSettings", "EndastImportTillLeveransdatabas", false);

    /// <summary>
    /// Only the word false turns a switch off, in any letter case, so "FALSE" disables it. Values
    /// such as "0" or "no" still leave it on.
    /// </summary>
    public static bool Posttypsuppdelning =>
        !(Configuration.Reader.SafeConfigString("ConversionSettings", "Posttypsuppdelning", "true")
            .Equals("false", StringComparison.OrdinalIgnoreCase));

    public static bool RepeterandeGrupper =>
        !(Configuration.Reader.SafeConfigString("ConversionSettings", "RepeterandeGrupper", "true")
            .Equals("false", StringComparison.OrdinalIgnoreCase));

    public static bool PackadeFalt =>
        !(Configuration.Reader.SafeConfigString("ConversionSettings", "PackadeFalt", "true")
            .Equals("false", StringComparison.OrdinalIgnoreCase));

    public static bool Nyckelgenerering =>
        !(Configuration.Reader.SafeConfigString("ConversionSettings", "Nyckelgenerering", "true")
            .Equals("false", StringComparison.OrdinalIgnoreCase));

    public static bool Ebcdic2Ascii =>
        !(Configuration.Reader.SafeConfigString("ConversionSettings", "Ebcdic2Ascii", "true")
            .Equals("false", StringComparison.OrdinalIgnoreCase));

    public static bool
        Metadatakonvertering => !(Configuration.Reader.SafeConfigString("ConversionSettings", "Metadatakonvertering",
                "true")
            .Equals("false", StringComparison.OrdinalIgnoreCase));

    public static string
        Applikationsnamn => Configuration.Reader.SafeConfigString("appSettings", "Applikationsnamn", "KRAM");

    public static bool FulhackForTvattningAvFilePrefixInnanValidering =>
        Configuration.Reader.SafeConfigBoolean("appSettings", "FulhackForTvattningAvFilePrefixInnanValidering", false);

    public static string Version => Configuration.ApplicationSettings.AppVersion;
}
