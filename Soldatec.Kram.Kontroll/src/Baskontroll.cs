/*
 * Abstract base for package checks that share a package, a progress callback and an error flag,
 * and that convert processed bytes into progress steps.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll;

public delegate void ProgressUpdated(int varde);

public abstract class Baskontroll
{
    public Paket Paket { get; set; }

    public ProgressUpdated UpdateProgress { get; set; }

    public abstract bool FinnsFel { get; }

    protected long informationsbrytpunkt { get; set; }
    public int AntalInformationsenheter { get; set; }

    protected void SättBrytpunktFörProgressBar(
        long totalFilstorlek)
    {
        if (totalFilstorlek > 0 && AntalInformationsenheter > 0)
        {
            // Bytes per step. For example, 1000 bytes over 3 units gives 333, and 2 bytes over 5
            // units gives 1 instead of 0. If either input is zero, the previous value stays.
            informationsbrytpunkt = Math.Max(1, totalFilstorlek / AntalInformationsenheter);
        }
    }
}
