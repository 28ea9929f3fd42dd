/*
 * Declares three flow kinds, with underlying values 0 to 2 in declaration order.
 */
namespace Soldatec.Windows.Applications.Kontrollramverk;

public enum Flodestyp
{
 KontrollKonverteringArkivering,
 EndastArkivering,
 Dissemination
}
