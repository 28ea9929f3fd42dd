/*
 * Loads the accepted versions for each file format from FilTypsVersionSettings.json in the given
 * directory by deserialising a JSON array into a list of format and version entries.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

public class FilTypsVersionSettings
{
    public static FilTypsVersionSettings LoadFromConfigurationFiles(string baseDir)
    {
        var settings = new FilTypsVersionSettings();

        using (var r = new StreamReader(Path.Combine(baseDir, "FilTypsVersionSettings.json")))
        {
            var json = r.ReadToEnd();
            // If the file holds the JSON literal null, the deserialiser returns null and that
            // replaces the empty default list.
            settings.GodkändaVersionerFörFilformaten = JsonConvert.DeserializeObject<List<GodkändaVersionerFörFilformat>>(json);
        }

        return settings;
    }

    public List<GodkändaVersionerFörFilformat> GodkändaVersionerFörFilformaten { get; private set; } = new List<GodkändaVersionerFörFilformat>();
}

public class GodkändaVersionerFörFilformat
{
    public string Filformat { get; set; }
    public List<string> Versioner { get; private set; } = new List<string>();
}
