/*
 * Log entry for one field that links a Falt to its file log, with a settable count and a list of
 * row entries.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class Faltlogg
{
    public Falt Falt { get; set; }
    public Flatfilslogg fillogg { get; set; }
    public int Antal { get; set; }
    public List<Radlogg> Radlogg { get; private set; } = [];

    public Faltlogg(Flatfilslogg fillogg, Falt falt)
    {
        this.fillogg = fillogg;
        Falt = falt;
    }
}
