/*
 * Mutable input for each Faltkontroll check. The checks may rewrite Startpos and Värde here, and
 * the field's bounds.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class FaltkontrollData
{
    public Falt Falt { get; set; }
    public Flatfilslogg Logg { get; set; }
    public Posttyp Posttyp { get; set; }
    public int Radnummer { get; set; }
    public int Startpos { get; set; }
    public string Värde { get; set; }
}
