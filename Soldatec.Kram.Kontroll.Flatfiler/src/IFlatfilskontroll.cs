using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public interface IFlatfilskontroll
{
  /// <summary>
  /// True when the checked files use only the line ending given in metadata.
  /// </summary>
  bool EndastRadslutSomAngesIMetadata { get; }
  bool FinnsFel { get; }
  bool FinnsVarningar { get; }
  Flatfilspaketlogg Flatfilspaketlogg { get; set; }
  /// <summary>
  /// Kontrollerar paketets flatfiler
  /// </summary>
  /// <param name="paket">Paketet som kontrolleras</param>
  /// <param name="inputpath">Sökväg till paketets filer</param>
  /// <param name="isForkonverteringskontroll">Om kontrollen görs inför konvertering</param>
  void Kontrollera(Paket paket, string inputpath, bool isForkonverteringskontroll = false);
  ProgressUpdated UpdateProgress { get; set; }
  /// <summary>
  /// Totalt antal informationsenheter i flatfilen
  /// </summary>
  int AntalInformationsenheter { get; set; }
  /// <summary>
  /// Lista med filnamn som ska exkluderas från körningarna i filkontrollmodulen
  /// </summary>
  List<string> FilerSomIgnorerasVidFilkontroll { get; }
  /// <summary>
  /// Read-only; callers get the log but cannot replace it.
  /// </summary>
  Paketlogg Paketlogg { get; }
}
