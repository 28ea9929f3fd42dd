/*
 * Reads a file line by line as raw bytes through one 1,000,000-byte buffer, splitting on either LF
 * or CRLF as chosen at construction. ReadLine searches the buffered bytes for the next terminator
 * of that kind. When none is left, it moves the unread tail to the front, refills from the stream
 * and searches once more. It also counts the LF and CRLF endings it passes, so callers can see
 * mixed line endings after each call.
 */
using System;
using System.IO;

namespace Soldatec.Kram.Kontroll.Flatfiler;

public class FlatfilsStreamReader : IDisposable
{
	/// <summary>
	/// A line, terminator included, must fit in this buffer; if it does not, ReadLine finds no
	/// terminator and throws.
	/// </summary>
	private byte[] buffer = new byte[1000000];

	private int positionInBuffer;

	private int bytesInBuffer;

	private int antalLFVidSenasteReadLine;

	private int antalCRLFVidSenasteReadLine;

	private Radslutstyp radslutstyp = Radslutstyp.CRLF;

	private FileStream fileStream;

	/// <summary>
	/// Terminator bytes for the chosen type; ReadLine subtracts its length so returned lines leave
	/// out the terminator.
	/// </summary>
	public byte[] Radslut;

	public int AntalLFVidSenasteReadLine
	{
		get
		{
			return antalLFVidSenasteReadLine;
		}
	}

	public int AntalCRLFVidSenasteReadLine
	{
		get
		{
			return antalCRLFVidSenasteReadLine;
		}
	}

	public FlatfilsStreamReader(string path, Radslutstyp radslutstyp)
	{
		fileStream = File.OpenRead(path);
		this.radslutstyp = radslutstyp;
		if (radslutstyp == Radslutstyp.LF)
		{
			Radslut = new byte[1] { 10 };
		}
		else
		{
			Radslut = new byte[2] { 13, 10 };
		}
	}

	public byte[] ReadLine()
	{
		if (EndOfFile)
		{
			throw new EndOfStreamException("End of file reached");
		}
		// The counters cover only the bytes scanned during this call.
		antalCRLFVidSenasteReadLine = 0;
		antalLFVidSenasteReadLine = 0;
		int lineEndPos = FindLineEndInBuffer();
		if (lineEndPos == -1 && fileStream.Position < fileStream.Length)
		{
			if (fileStream.Position == 0L)
			{
				bytesInBuffer = fileStream.Read(buffer, 0, buffer.Length);
			}
			else
			{
				int remainingBytesInBuffer = buffer.Length - positionInBuffer;
				Array.Copy(buffer, positionInBuffer, buffer, 0, remainingBytesInBuffer);
				bytesInBuffer = fileStream.Read(buffer, remainingBytesInBuffer, buffer.Length - remainingBytesInBuffer) + remainingBytesInBuffer;
			}
			positionInBuffer = 0;
			// Reset again because the rescan starts at index 0 and passes the carried-over bytes a
			// second time, which would otherwise count them twice.
			antalCRLFVidSenasteReadLine = 0;
			antalLFVidSenasteReadLine = 0;
			lineEndPos = FindLineEndInBuffer();
		}
		if (lineEndPos == -1)
		{
			// Reached when the rest of the file has no terminator of the chosen kind, which
			// includes a last line that has none.
			throw new System.IO.IOException("Kunde inte hitta radslut i fil");
		}
		// Example: in CRLF mode with positionInBuffer 10 and the LF of "abc\r\n" at 14, the length
		// is 14 - 10 + 1 - 2 = 3.
		int contentLength = lineEndPos - positionInBuffer + 1 - Radslut.Length;
		if (contentLength < 0)
		{
			contentLength = 0;
		}
		byte[] content = new byte[contentLength];
		if (contentLength > 0)
		{
			Array.Copy(buffer, positionInBuffer, content, 0, contentLength);
		}
		// The next call resumes just past the LF.
		positionInBuffer = lineEndPos + 1;
		return content;
	}

	private int FindLineEndInBuffer()
	{
		for (int i = positionInBuffer; i < bytesInBuffer; i++)
		{
			if (buffer[i] != 10)
			{
				continue;
			}
			// The i > 0 test means an LF at buffer index 0 is counted as a bare LF.
			if (i > 0 && buffer[i - 1] == 13)
			{
				antalCRLFVidSenasteReadLine++;
				// In LF mode this ending is only counted and the scan goes on, so it stays inside
				// the returned line. Example: with LF chosen, "a\r\nb\n" gives CRLF count 1, LF
				// count 1 and content "a\r\nb".
				if (radslutstyp == Radslutstyp.CRLF)
				{
					return i;
				}
			}
			else
			{
				antalLFVidSenasteReadLine++;
				if (radslutstyp == Radslutstyp.LF)
				{
					return i;
				}
			}
		}
		return -1;
	}

	public bool EndOfFile
	{
		get
		{
			// True only when the stream is fully read and every buffered byte has been handed out.
			return fileStream.Position >= fileStream.Length && positionInBuffer >= bytesInBuffer;
		}
	}

	public long HamtaFilstorlek()
	{
		long fileSize = 0L;
		if (fileStream != null)
		{
			fileSize = fileStream.Length;
		}
		return fileSize;
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing && fileStream != null)
		{
			fileStream.Dispose();
			// Setting the field to null makes a second Dispose do nothing, and HamtaFilstorlek
			// then returns 0.
			fileStream = null;
		}
	}
}
