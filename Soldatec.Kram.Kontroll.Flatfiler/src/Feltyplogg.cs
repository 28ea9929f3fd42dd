/*
 * Log entry grouping rows under one error-type text; its file log is set only through the
 * constructor.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public class Feltyplogg
{
    public string Feltyp { get; set; }
    public Flatfilslogg Fillogg { get; private set; }
    public int Antal { get; set; }
    public List<Radlogg> Radlogg { get; private set; } = [];

    public Feltyplogg(Flatfilslogg fillogg, string feltyp)
    {
        Fillogg = fillogg;
        Feltyp = feltyp;
    }
}
