using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

/// <summary>
/// Kontroll av givet fält på given rad
/// </summary>
public interface IFaltkontroll
{
  /// <summary>
  /// Kontrollerar om fältet saknar värde
  /// </summary>
  bool KontrolleraTomtVärde(FaltkontrollData data);

  /// <summary>
  /// Kontrollerar fältets längd
  /// </summary>
  void KontrolleraFältlängd(FaltkontrollData data);

  /// <summary>
  /// Kontrollera faktiskt innehåll i fältet, t ex tal/int/bin etc.
  /// </summary>
  void HalsokontrolleraDatatyper(FaltkontrollData data);
  /// <summary>
  /// Aggregate results from HalsokontrolleraDatatyper over the fields tested so far.
  /// </summary>
  bool AllaTestadeIntegerFältÄrOk { get; set; }
  bool IngaSträngarBörjarMedBlanktecken { get; set; }

  /// <summary>
  /// Tilldelar fältets verkliga längd
  /// </summary>
  void TilldelaVerkligLangd(FaltkontrollData data);
}
