namespace Soldatec.Kram.Kontroll.Flatfiler;

/// <summary>
/// Används för att skapa en TeckenanalysSettings-instans med innehåll från konfigurationsfiler bestående av texttabeller
/// </summary>
public class TeckenanalysSettings
{
  // attribut för tecken i ISO 8859-1
  public List<byte> Iso88591TeckenSomÄrGodkända { get; } = new List<byte>();
  public List<byte> Iso88591TeckenSomGerVarning { get; } = new List<byte>();

  // attribut för tecken i Unicode
  public List<int> UnicodeTeckenSomÄrGodkända { get; } = new List<int>();
  public List<int> UnicodeTeckenSomGerVarning { get; } = new List<int>();

  /// <summary>
  /// Laddar en instans av TeckenanalysSettings med tecken lästa från dito konfigurationsfiler av viss struktur
  /// </summary>
  /// <param name="baseDir">Bas för kataloglokalisering</param>
  /// <returns>En inläst TeckenanalysSettings</returns>
  public static TeckenanalysSettings LoadFromConfigurationFiles(string baseDir)
  {
    TeckenanalysSettings settings = new TeckenanalysSettings();
    LaddaTecken<byte>(Path.Combine(baseDir, "Iso88591TeckenSomÄrGodkända.txt"), settings.Iso88591TeckenSomÄrGodkända);
    LaddaTecken<byte>(Path.Combine(baseDir, "Iso88591TeckenSomGerVarning.txt"), settings.Iso88591TeckenSomGerVarning);
    LaddaTecken<int>(Path.Combine(baseDir, "UnicodeTeckenSomÄrGodkända.txt"), settings.UnicodeTeckenSomÄrGodkända);
    LaddaTecken<int>(Path.Combine(baseDir, "UnicodeTeckenSomGerVarning.txt"), settings.UnicodeTeckenSomGerVarning);
    return settings;
  }


  /// <summary>
  /// Tecken läses in från angiven fil och läggs till i angiven lista
  /// </summary>
  /// <param name="fileName">Namnet på aktuell inläsningsfil</param>
  /// <param name="teckenList">Lista för insamlade dekodade tecken </param>
  /// <exception cref="ArgumentException"></exception>
  /// <exception cref="FileNotFoundException"></exception>
  static void LaddaTecken<T>(string fileName, List<T> teckenList)
  {
    // T is restricted at runtime to int or byte because the two parsers differ in range and
    // overflow handling.
    if (!(teckenList is List<int>) && !(teckenList is List<byte>))
    {
      throw new ArgumentException("Invalid type for teckenlist.");
    }
    // All four files are mandatory; a missing one stops loading with FileNotFoundException.
    if (!File.Exists(fileName))
    {
      throw new FileNotFoundException("Kan inte hitta obligatorisk konfigurationsfil " + fileName + ".");
    }

    using (var sr = new StreamReader(fileName))
    {
      while (!sr.EndOfStream)
      {
        var line = sr.ReadLine();
        if (!string.IsNullOrWhiteSpace(line))
        {
          // Only the first space-separated token is parsed; the rest of the line is a free
          // comment, and a leading space makes the token empty and fails parsing.
          string[] row_and_comment = line.Split(' ');

          // tecknet eller teckenintervallet står först på raden
          string config = row_and_comment[0];

          // Duplicates across lines or ranges are added again; lookups use Contains, so they are
          // harmless.
          if (teckenList is List<int>)
            ParseIntRowToList(config, teckenList as List<int>);
          else if (teckenList is List<byte>)
            ParseByteRowToList(config, teckenList as List<byte>);
        }
      }
    }
  }
  private static void ParseIntRowToList(string config, List<int> teckenList)
  {
    // tolkar en rad ur en konfigurationsfil, ex UnicodeTeckenSomÄrGodkända.txt
    if (config.Contains('-'))
    {
      // en rad kan definiera ett intervall teckenkoder, ex 09-0D
      var teckenIntervall = config.Split('-');

      // konvertera från HEX till int
      int firstTecknet = Int32.Parse(teckenIntervall[0], System.Globalization.NumberStyles.AllowHexSpecifier);
      // A range with last below first adds nothing.
      int lastTecknet = Int32.Parse(teckenIntervall[1], System.Globalization.NumberStyles.AllowHexSpecifier);

      // add all Unicode chars from and including first character up to and including last character
      for (int i = firstTecknet; i <= lastTecknet; i++)
      {
        teckenList.Add(i);
      }
    }
    else
    {
      // config innehåller endast ett tecken, add
      teckenList.Add(Int32.Parse(config, System.Globalization.NumberStyles.AllowHexSpecifier));
    }
  }

  private static void ParseByteRowToList(string config, List<byte> teckenList)
  {
    // tolkar en rad ur en konfigurationsfil, ex Iso88591TeckenSomÄrGodkända.txt
    if (config.Contains('-'))
    {
      // en rad kan definiera ett intervall teckenkoder, ex 09-0D
      var teckenIntervall = config.Split('-');

      // konvertera från HEX till byte
      byte firstTecknet = Byte.Parse(teckenIntervall[0], System.Globalization.NumberStyles.AllowHexSpecifier);
      // Values must be hex within 00-FF or Byte.Parse throws.
      byte lastTecknet = Byte.Parse(teckenIntervall[1], System.Globalization.NumberStyles.AllowHexSpecifier);

      // add from firstCharacter up to and including last character
      for (byte i = firstTecknet; i <= lastTecknet; i++)
      {
        teckenList.Add(i);
        // Without this break a range ending at FF would wrap i to 0 and loop forever.
        if (i == Byte.MaxValue)
        {
          break;
        }
      }
    }
    else
    {
      // config innehåller endast ett tecken, add
      teckenList.Add(Byte.Parse(config, System.Globalization.NumberStyles.AllowHexSpecifier));
    }
  }
}
