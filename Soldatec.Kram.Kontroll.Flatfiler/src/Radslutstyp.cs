/*
 * Line-ending kinds: LF on its own, or CR followed by LF.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public enum Radslutstyp
{
  LF,
  CRLF
}
