/*
 * Counts how many rows have a given number of fields, and keeps a capped sample of their row
 * numbers for the file log.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public class FaltPerRadLogg
{
    public int AntalFalt { get; set; }
    public int AntalForekomster { get; set; }
    public Flatfilslogg fillogg { get; set; }
    public List<Radlogg> Radlogg { get; private set; } = [];

    public FaltPerRadLogg(Flatfilslogg fillogg, int antalFalt)
    {
        this.fillogg = fillogg;
        AntalForekomster = 0;
        AntalFalt = antalFalt;
    }

    public void LaggTillRad(int radnr)
    {
        AntalForekomster++;

        // The count always grows, but samples stop at MaxAntalRader. With a maximum of 3 and five
        // calls, AntalForekomster is 5 and Radlogg holds 3 entries.
        if (fillogg.Paketlogg.MaxAntalRader > Radlogg.Count)
        {
            Radlogg radlogg = new Radlogg(radnr);
            Radlogg.Add(radlogg);
        }
    }
}
