/*
 * Maps an LDM delivery package onto the shared Arkispaket model by copying its batch, project,
 * date and type fields and counting its files. The conversion is a single static call with no
 * state.
 */
using System;
using Soldatec.Radar.Arkis.SharedModels;
using PaketLDM = Soldatec.BusinessClasses.ElArk.LeveransMetadata.Paket;

namespace Soldatec.Radar.Arkis.Client
{

  public static class PaketConverter
  {

    /// <summary>
    /// Metoden skapar ett Arkispaket från ett Paket som innehåller information från LDM.
    /// </summary>
    public static Arkispaket CreateArkispaket(PaketLDM paket)
    {
      // Rejects a null package before any field is read.
      ArgumentNullException.ThrowIfNull(paket);

      // AllaFiler must be non-null, because its Count is read. The file count is fixed at the
      // moment of conversion.
      return new Arkispaket
      {
        BatchID = paket.BatchIDAktuell,
        Beskrivning = paket.Beskrivning,
        Kommentar = paket.Kommentar,
        Projektkod = paket.Projektkod,
        ProjektkodID = paket.ProjektkodID,
        Projektgruppskod = paket.Projektgruppskod,
        Startdatum = paket.Startdatum,
        Slutdatum = paket.Slutdatum,
        AntalFiler = paket.AllaFiler.Count,
        Leveranstyp = paket.Leveranstyp
      };
    }


  }
}
