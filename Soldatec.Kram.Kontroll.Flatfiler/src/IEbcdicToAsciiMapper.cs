/*
 * Converts single bytes or whole byte arrays between EBCDIC and ASCII encodings.
 */
namespace Soldatec.Kram.Kontroll.Flatfiler;

public interface IEbcdicToAsciiMapper
{
  byte ConvertEbcdicToAscii(byte ebcdicByte);
  byte[] ConvertEbcdicToAscii(byte[] ebcdicBytes);
  byte[] ConvertAsciiToEbcdic(byte[] asciiBytes);
}
