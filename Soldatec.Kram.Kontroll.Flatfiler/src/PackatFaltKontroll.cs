/*
 * Checks the bytes of packed and zoned decimal fields. Packed decimal holds two BCD digits per
 * byte, and the low nibble of the last byte is the sign. Zoned decimal stores one digit per byte,
 * with the zone of the last byte giving the sign. Each validator returns whether the field is
 * valid and where it fails.
 */
using System;
using System.Linq;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public static class PackatFaltKontroll
{
	public static bool IsGiltigtPackedDecimal(byte[] packatFalt, out int[] felPos)
	{
		ArgumentNullException.ThrowIfNull(packatFalt, "packatFalt");
		bool ret = true;
		int felCounter = 0;
		// Sized for two faults per byte; a byte with two bad nibbles appears twice. The array is
		// trimmed to the real count at the end.
		felPos = new int[packatFalt.Length * 2];
		for (int i = 0; i < packatFalt.Length; i++)
		{
			byte firstNibble = (byte)((packatFalt[i] & 0xF0) >> 4);
			byte secondNibble = (byte)(packatFalt[i] & 0xF);
			if (firstNibble > 9)
			{
				ret = false;
				felPos[felCounter] = i;
				felCounter++;
			}
			// Digit nibbles must be 0–9, but the last low nibble is the sign and must be 10–15.
			// Example: {0x12, 0x3C} is valid, while {0x1A, 0x3C} gives felPos {0}.
			if (i < packatFalt.Length - 1)
			{
				if (secondNibble > 9)
				{
					ret = false;
					felPos[felCounter] = i;
					felCounter++;
				}
			}
			else if (secondNibble < 10)
			{
				ret = false;
				felPos[felCounter] = i;
				felCounter++;
			}
		}
		int[] trimmedFelPos = new int[felCounter];
		Array.Copy(felPos, trimmedFelPos, felCounter);
		felPos = trimmedFelPos;
		return ret;
	}

	public static bool IsBlankPackedDecimal(byte[] packatFalt)
	{
		// A field is blank when every byte is 0x00 or every byte is 0x40, the EBCDIC space. An
		// empty array counts as blank.
		if (!packatFalt.All((byte b) => b == 0))
		{
			return packatFalt.All((byte b) => b == 64);
		}
		return true;
	}

	public static bool IsGiltigtZonedDecimal(byte[] packatFalt, out int felPos)
	{
		ArgumentNullException.ThrowIfNull(packatFalt, "packatFalt");
		bool ret = true;
		felPos = 0;
		// Digit bytes must be 0xF0–0xF9. felPos keeps only the last bad index, and the last-byte
		// check runs last so its index wins. At least one byte is expected.
		for (int i = 0; i < packatFalt.Length - 1; i++)
		{
			byte decimalDigit = packatFalt[i];
			if (decimalDigit < 240 || decimalDigit > 249)
			{
				ret = false;
				felPos = i;
			}
		}
		int indexOfLastByte = packatFalt.Length - 1;
		byte lastDecimalDigit = packatFalt[indexOfLastByte];
		// The last byte may carry zone C, D or F (0xC0–0xC9, 0xD0–0xD9, 0xF0–0xF9).
		if ((lastDecimalDigit < 192 || lastDecimalDigit > 201) && (lastDecimalDigit < 208 || lastDecimalDigit > 217) && (lastDecimalDigit < 240 || lastDecimalDigit > 249))
		{
			ret = false;
			felPos = indexOfLastByte;
		}
		return ret;
	}
}
