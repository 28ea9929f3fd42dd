/*
 * Position of one logged finding: the row number, an optional column, the record type name and a
 * description.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public class Radlogg
{
    public int Radnr
    {
        get;
        set;
    }

    public int? Kolumn
    {
        get;
        set;
    }

    public string Posttypsnamn
    {
        get;
        set;
    }

    public string Beskrivning
    {
        get;
        set;
    }

    public Radlogg(int radnr, int? kolumn, string posttypsnamn, string beskrivning)
    {
        Radnr = radnr;
        Kolumn = kolumn;
        Posttypsnamn = posttypsnamn;
        Beskrivning = beskrivning;
    }

    /// <summary>
    /// This form sets the column to -1 rather than null and leaves the two text fields null.
    /// </summary>
    public Radlogg(int radnr)
    {
        Radnr = radnr;
        Kolumn = -1;
    }
}
