/*
 * Named integer constants 1 to 3, one per kind of control error.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public static class Kontrollfeltyper
{
  public const int Teckenanalys = 1;
  public const int Halsokontroll = 2;
  public const int Faltavskiljarkontroll = 3;
}
