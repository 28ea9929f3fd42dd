using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

/// <summary>
/// Interface för klass för giltighetskontroll av tecken. Förutsätter att teckenuppsättning är konfigurerad på fil-nivå.
/// </summary>
public interface ITeckenanalys
{
  /// <summary>
  /// Utför teckenanalys på specifik rad baserat på posttypens teckenuppsättning
  /// </summary>
  /// <param name="data">All data som utlösare, radnr, etc.</param>
  void TeckenanalyseraRad(TeckenanalysData data);
}
