using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll.Flatfiler;
using System.Text;

namespace Soldatec.Kram.Kontroll.Flatfiler;

/// <summary>
/// Utför teckenanalys, för att hitta otillåtna tecken i teckenuppsättningarna UTF-8, ISO-8859-1 och EBCDIC
/// </summary>
public class Teckenanalys : ITeckenanalys
{
  private TeckenanalysSettings settings;
  private IEbcdicToAsciiMapper ebcdicToAsciiMapper;

  public Teckenanalys(TeckenanalysSettings settings, IEbcdicToAsciiMapper ebcdicToAsciiMapper)
  {
    this.settings = settings;
    this.ebcdicToAsciiMapper = ebcdicToAsciiMapper;
  }

  /// <summary>
  /// Utför teckenanalys på specifik rad baserat på posttypens teckenuppsättning
  /// </summary>
  /// <param name="data">All data som utlösare, radnr, etc.</param>
  public void TeckenanalyseraRad(TeckenanalysData data)
  {
    ArgumentNullException.ThrowIfNull(data, nameof(data));

    if (data.Fil.Teckenuppsattning == "UTF-8")
    {
      TeckenanalyseraUtf8Rad(data);
    }
    else
    {
      TeckenanalyseraByteRad(data);
    }
  }

  /// <summary>
  /// Only ISO-8859-1 and EBCDIC rows reach here; any other character set throws instead of being
  /// checked against the byte lists.
  /// </summary>
  private void TeckenanalyseraByteRad(TeckenanalysData data)
  {
    if (data.Fil.Teckenuppsattning != "ISO-8859-1"
      && data.Fil.Teckenuppsattning != "EBCDIC")
    {
      throw new ArgumentException("Teckenuppsättningen " + data.Fil.Teckenuppsattning + " kan inte analyseras med denna metod.");
    }

    // kopia av raden, så att packade fält och fillerfält kan blankas utan att originalraden ändras
    byte[] radForAnalys = new byte[data.Rad.Length];
    data.Rad.CopyTo(radForAnalys, 0);
    // Packed and filler fields are blanked only for GammalPosttyp; other record types are analysed
    // byte by byte as delivered.
    if (data.Posttyp is GammalPosttyp gammalPosttyp)
    {
      // blankade fält ska sedan ej analyseras
      if (gammalPosttyp.HarPackadeFalt || gammalPosttyp.HarFillerFalt)
      {
        BlankaPackadeOchFiller(data, radForAnalys);
      }
    }

    // EBCDIC is mapped to ASCII after blanking, so the 0x40 written into blanked fields becomes a
    // space and is judged by the same ISO-8859-1 lists.
    if (data.Fil.Teckenuppsattning == "EBCDIC")
    {
      radForAnalys = ebcdicToAsciiMapper.ConvertEbcdicToAscii(radForAnalys);
    }

    for (int i = 0; i < radForAnalys.Length; i++)
    {
      byte tecken = radForAnalys[i];
      // endast teckenanalys på den del av raden som inte är fältavskiljare (på EBCDIC-raden omvandlad till ASCII, för jämförelse i listan mot korrekt fältavskiljare)
      if (data.Fil.FilFormatInfo.Type != FileFormatType.Separated ||
        tecken != data.Fil.SeparationsteckenAsChar)
      {
        if (!settings.Iso88591TeckenSomÄrGodkända.Contains(tecken))
        {
          // det ursprungliga tecknet rapporteras i loggtexten
          byte origTecken = data.Rad[i];
          Avvikelsetyp avvikelsetyp = Avvikelsetyp.Fel;
          if (settings.Iso88591TeckenSomGerVarning.Contains(tecken))
          {
            avvikelsetyp = Avvikelsetyp.Varning;
          }
          // i är av naturliga skäl 0-indexerat, rapportera alltid teckenposition 1-indexerat
          data.Logg.AddTeckenAvvikelse(avvikelsetyp, origTecken, data.Radnummer, i + 1, data.Posttyp.Namn);
        }
      }
    }
  }

  private void TeckenanalyseraUtf8Rad(TeckenanalysData data)
  {
    // varje rad ska vara korrekt UTF-8, avkoda raden och börja med teckenanalys
    string utf8Rad = Encoding.UTF8.GetString(data.Rad);
    int teckenposition = 0;
    // teckenposition counts code points, not UTF-16 units, so a surrogate pair advances it once
    // while i advances twice.
    for (int i = 0; i < utf8Rad.Length; i++)
    {
      teckenposition++;
      char tecken = utf8Rad[i];
      // endast teckenanalys på den del av raden som inte är fältavskiljare
      if (data.Fil.FilFormatInfo.Type != FileFormatType.Separated ||
        tecken != data.Fil.SeparationsteckenAsChar)
      {
        int utf32Tecken = tecken;
        if (char.IsHighSurrogate(tecken))
        {
          // Assumes a high surrogate is followed by its low surrogate; a lone high surrogate at
          // the end of the string would index past it.
          utf32Tecken = char.ConvertToUtf32(tecken, utf8Rad[i + 1]);
          i++;
        }

        if (!settings.UnicodeTeckenSomÄrGodkända.Contains(utf32Tecken))
        {
          Avvikelsetyp avvikelsetyp = Avvikelsetyp.Fel;
          if (settings.UnicodeTeckenSomGerVarning.Contains(utf32Tecken))
          {
            avvikelsetyp = Avvikelsetyp.Varning;
          }
          data.Logg.AddTeckenAvvikelse(avvikelsetyp, utf32Tecken, data.Radnummer, teckenposition, data.Posttyp.Namn);
        }
      }
    }
  }

  private void BlankaPackadeOchFiller(TeckenanalysData data, byte[] radForAnalys)
  {
    foreach (GammaltFalt ettFält in (data.Posttyp as GammalPosttyp).GamlaFalt)
    {
      if (ettFält is RepeterandeGrupp repGrupp)
      {
        int antalRepetitioner = repGrupp.AntalRepetitioner.Value;
        if (repGrupp.HarVariabeltAntalRepetitioner)
        {
          int ingaendeFaltlangder = repGrupp.AdderaIngaendeFaltlangder(repGrupp.Niva.Value);
          // Variable repetitions are derived from the row length, e.g. a 100-byte row, group start
          // 21, unit length 16 gives (100-21+1)/16 = 5; any remainder is ignored.
          antalRepetitioner = (data.Rad.Length - (int)repGrupp.Start + 1) / ingaendeFaltlangder;
        }
        if (repGrupp.HarPackadeFalt || repGrupp.HarFillerFalt)
        {
          foreach (GammaltFalt packatEllerFillerFält in repGrupp.IngaendeFalt)
          {
            if (packatEllerFillerFält.IsPackatFalt || packatEllerFillerFält.IsFillerFalt)
            {
              for (int rep = 0; rep < antalRepetitioner; rep++)
              {
                // Both Start values are 1-based, hence the two -1; e.g. group start 21, repetition
                // 2, unit 16, field start 3 gives 20+32+2 = 54.
                int startPosition = (int)repGrupp.Start - 1 + rep * repGrupp.IngaendeFaltLangd + (int)packatEllerFillerFält.Start - 1;
                byte[] packatFalt = new byte[packatEllerFillerFält.Langd.Value];
                // Fields are copied from the original row, not radForAnalys, so earlier blanking
                // never affects the packed check.
                Array.Copy(data.Rad, startPosition, packatFalt, 0, packatEllerFillerFält.Langd.Value);
                if (packatEllerFillerFält.IsPackatFalt)
                {
                  KontrolleraPackatFalt(data, packatEllerFillerFält.Datatyp, packatFalt, startPosition + 1);
                }
                BlankaDelAvArray(radForAnalys, startPosition, packatEllerFillerFält.Langd.Value, data.Fil.Teckenuppsattning);
              }
            }
          }
        }
      }
      else if (ettFält.IsPackatFalt || ettFält.IsFillerFalt)
      {
        byte[] packatFalt = new byte[ettFält.Langd.Value];
        Array.Copy(data.Rad, (int)ettFält.Start - 1, packatFalt, 0, ettFält.Langd.Value);
        if (ettFält.IsPackatFalt)
        {
          // Here the 1-based Start is passed as offset, as the repeating branch passes its 0-based
          // position plus one.
          KontrolleraPackatFalt(data, ettFält.Datatyp, packatFalt, (int)ettFält.Start);
        }
        BlankaDelAvArray(radForAnalys, (int)ettFält.Start - 1, ettFält.Langd.Value, data.Fil.Teckenuppsattning);
      }
    }
  }

  /// <summary>
  /// Any datatype other than packed_dec is treated as zoned decimal.
  /// </summary>
  private void KontrolleraPackatFalt(TeckenanalysData data, string datatyp, byte[] packatFalt, int offset)
  {
    if (datatyp.Equals("packed_dec", StringComparison.CurrentCultureIgnoreCase))
    {
      if (data.Fil.Teckenuppsattning == "EBCDIC")
      {
        KontrolleraPackedDecimal(data, packatFalt, offset);
      }
      else
      {
        // konvertera till EBCDIC innan anrop till kontrollmetoden
        KontrolleraPackedDecimal(data, ebcdicToAsciiMapper.ConvertAsciiToEbcdic(packatFalt), offset);
      }
    }
    else  // zoned dec
    {
      if (data.Fil.Teckenuppsattning == "EBCDIC")
      {
        KontrolleraZonedDecimal(data, packatFalt, offset);
      }
      else
      {
        // konvertera till EBCDIC innan anrop till kontrollmetoden
        KontrolleraZonedDecimal(data, ebcdicToAsciiMapper.ConvertAsciiToEbcdic(packatFalt), offset);
      }
    }
  }

  private void KontrolleraPackedDecimal(TeckenanalysData data, byte[] packatFalt, int offset)
  {
    if (PackatFaltKontroll.IsGiltigtPackedDecimal(packatFalt, out var felPositioner)) return;

    // Every invalid position is logged separately; the blank test does not depend on i and gives
    // the same answer each time.
    for (int i = 0; i < felPositioner.Length; i++)
    {
      bool ärBlankt = PackatFaltKontroll.IsBlankPackedDecimal(packatFalt);
      LoggaTeckenAvvikelseFörPackatFält(data, packatFalt, felPositioner[i], offset, "packed decimal", ärBlankt);
    }
  }

  private void KontrolleraZonedDecimal(TeckenanalysData data, byte[] packatFalt, int offset)
  {
    if (PackatFaltKontroll.IsGiltigtZonedDecimal(packatFalt, out var felPosition)) return;

    LoggaTeckenAvvikelseFörPackatFält(data, packatFalt, felPosition, offset, "zoned decimal");
  }

  /// <summary>
  /// langd is in bytes from 0-based start; a field reaching past the row end throws.
  /// </summary>
  private static void BlankaDelAvArray(byte[] bytearray, int start, int langd, string teckenuppsattning)
  {
    for (int i = 0; i < langd; i++)
    {
      if (teckenuppsattning == "EBCDIC")
      {
        // blanktecken i EBCDIC (0x40)
        bytearray[start + i] = 0x40;
      }
      else
      {
        // blanktecken i ASCII/ISO-8859-1 (0x20)
        bytearray[start + i] = 0x20;
      }
    }
  }

  private void LoggaTeckenAvvikelseFörPackatFält(TeckenanalysData data, byte[] packatFalt, int felPos, int offset,
    string typAvPackatFält, bool ärBlank = false)
  {
    // fel i packade fält i ett system S-paket ger varning
    Avvikelsetyp avvikelsetyp = Avvikelsetyp.Fel;
    // The package flag alone decides error versus warning; the character lists play no part for
    // packed fields.
    if (data.Paket.IsSystemS)
    {
      avvikelsetyp = Avvikelsetyp.Varning;
    }

    string teckenproblem = "Otillåtet tecken i " + typAvPackatFält + ". ";
    if (ärBlank)
    {
      teckenproblem = "Blankt (otillåtet) tecken i " + typAvPackatFält + ". ";
    }
    if (avvikelsetyp == Avvikelsetyp.Varning)
    {
      teckenproblem += "Fältet kommer att nollas vid konvertering.";
    }

    // omvandla det felande tecknet till ASCII för felrapporten
    byte felandeByteValue = ebcdicToAsciiMapper.ConvertEbcdicToAscii(packatFalt[felPos]);
    data.Logg.AddTeckenAvvikelse(avvikelsetyp, felandeByteValue, data.Radnummer, offset + felPos, data.Posttyp.Namn, teckenproblem);
  }
}
