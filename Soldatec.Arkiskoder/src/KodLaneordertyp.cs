namespace Soldatec.Arkiskoder;

/// <summary>
/// Loan-order types; see the summaries for local and internal.
/// </summary>
public class KodLaneordertyp
{
    public const int Distans = 1;
        
    /// <summary>
    /// Lånebeställningar som beställts lokalt på ML (t.ex. i expedition,
    /// mikrofilmsläsesal eller i annat arbetsrum) av kundansvarig personal
    /// </summary>
    public const int Lokal = 2;

    /// <summary>
    /// Lånebeställningar som beställts inom ML i administrativt syfte (omlån,
    /// utlån framtagningsplatser)
    /// </summary>
    public const int Intern  = 3;
}
