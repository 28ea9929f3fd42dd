/*
 * Holds one character code in decimal form, a row error count and per-row log entries, all tied to
 * one file log.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

/// <summary>
/// Loggar avvikelser på teckennivå
/// </summary>
public class Teckenlogg
{
  public int TeckenIDecimalform { get; set; }
  public int AntalRadfel { get; set; }
  /// <summary>
  /// Starts empty, and the list instance cannot be replaced from outside the class.
  /// </summary>
  public List<Radlogg> Radlogg { get; private set; } = new List<Radlogg>();
  public Flatfilslogg Fillogg { get; set; }

  public Teckenlogg(Flatfilslogg fillogg, int teckenIDecimalform)
  {
    Fillogg = fillogg;
    AntalRadfel = 0;
    TeckenIDecimalform = teckenIDecimalform;
  }
}
