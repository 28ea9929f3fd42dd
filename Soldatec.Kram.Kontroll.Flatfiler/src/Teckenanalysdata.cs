/*
 * Bundles one raw row with its package, file, log, record type and row number for per-row
 * character analysis.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class TeckenanalysData
{
  public Paket Paket { get; set; }
  public Flatfil Fil { get; set; }
  public Flatfilslogg Logg { get; set; }
  public Posttyp Posttyp { get; set; }
  public int Radnummer { get; set; }
  public byte[] Rad { get; set; }
}
