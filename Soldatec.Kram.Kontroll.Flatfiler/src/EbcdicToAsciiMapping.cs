using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Configuration;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Kram.Kontroll.Flatfiler
{
    /// <summary>
    ///To conver from Ebcdic to Ascii, we will load this mapping when the
    /// process starts.
    /// This mapping is based on IBM code page EBCDIC-DK-277, and
    /// converts to ISO/IEC 8859-1 Information Technology - 8-bit Single Byte
    /// Coded Graphic Character Sets.
    /// Please note that it will be necessary to create an object of this class since inside the constructor the translationfile will be read.
    /// </summary>
    public class EbcdicToAsciiMapping
    {
        /// <summary>
        ///Hämtar default-filnamnet på översättningsfilen
        /// </summary>
        public static string DefaultTranslationFile
        {
            get
            {
                // The configuration reader resolves the file name from the ConversionSettings
                // section, falling back to eastd0.xlt when the key is absent.
                return Soldatec.Configuration.Reader.SafeRelativeFileName("ConversionSettings", "TranslationFileName", "eastd0.xlt");
            }
        }


        public byte[] EbcdicToAscii = new byte[256];//Contains translation from EBCDIC to ASCII
        public byte[] AsciiToEbcdic = new byte[256];//Contains translation from ASCII to EBCDIC
        /// <summary>
        /// Read once per instance when the field initializer runs, before the constructor body, so
        /// the constructor always sees the configured path.
        /// </summary>
        public string defaultTranslationFile = DefaultTranslationFile;

        public EbcdicToAsciiMapping()
        {
            // When the translation file is missing both tables stay all zero, so every conversion
            // maps each byte to 0 instead of failing.
            if (File.Exists(defaultTranslationFile))
            {
                using (FileStream fs = File.OpenRead(defaultTranslationFile))
                {
                    // Only a single Read call is made and its count is not checked, so the table
                    // is expected to be exactly 256 bytes; a longer file throws because the count
                    // exceeds the buffer.
                    fs.Read(EbcdicToAscii, 0, (int)fs.Length);
                    //Create reverse mapping (will contain duplicates, but allows access from Ascii to Ebcdic if necessary)
                    for (int j = 0; j < EbcdicToAscii.Length; j++)
                    {
                        // Later EBCDIC codes overwrite earlier ones that map to the same ASCII
                        // byte, so the reverse lookup keeps the highest EBCDIC code for each ASCII
                        // value.
                        AsciiToEbcdic[EbcdicToAscii[j]] = (byte)j;
                    }
                }
            }
        }

        /// <summary>
        ///Converts (translates) from ASCII to EBCDIC using the loaded mapping.
        /// </summary>
        /// <param name="asciiBytes"></param>
        /// <returns></returns>
        public byte[] ConvertAsciiToEbcdic(byte[] asciiBytes)
        {
            // Output length always equals input length; the mapping is strictly byte for byte.
            byte[] ebcdicString = new byte[asciiBytes.Length];

            for (int i = 0; i < asciiBytes.Length; i++)
            {
                ebcdicString[i] = AsciiToEbcdic[asciiBytes[i]];
            }

            return ebcdicString;
        }

        /// <summary>
        ///Converts (translates) from EBCDIC to ASCII using the loaded mapping.
        /// </summary>
        public byte[] ConvertEbcdicToAscii(byte[] ebcdicBytes)
        {
            byte[] asciiString = new byte[ebcdicBytes.Length];

            for (int i = 0; i < ebcdicBytes.Length; i++)
            {
                asciiString[i] = EbcdicToAscii[ebcdicBytes[i]];
            }
            return asciiString;
        }

        /// <summary>
        ///Converts (translates) a single character from EBCDIC to ASCII using the loaded mapping.
        /// </summary>
        public byte ConvertEbcdicToAscii(byte ebcdicByte)
        {
            return EbcdicToAscii[ebcdicByte];
        }


        /// <summary>
        /// FileMode.CreateNew throws if outputPath already exists, so an earlier result is never
        /// overwritten.
        /// </summary>
        public void ConvertEbcdicFileToAscii(string inputPath, string outputPath)
        {
            using (FileStream fs = File.OpenRead(inputPath))
            {
                using (FileStream outStream = File.Open(outputPath, FileMode.CreateNew))
                {
                    byte[] ascii = new byte[1000000];
                    while (fs.Position < fs.Length)
                    {
                        // The final chunk gets a buffer of exactly the remaining size, so no stale
                        // bytes from the previous chunk are written; for example, a 2,500,000 byte
                        // file is read as 1,000,000 + 1,000,000 + 500,000.
                        if ((fs.Length - fs.Position) < 1000000)
                        {
                            ascii = new byte[(fs.Length - fs.Position)];
                        }
                        int antal = fs.Read(ascii, 0, ascii.Length);
                        // Reassigning the buffer is harmless because the next iteration either
                        // keeps a translated full-size array or replaces it with the smaller
                        // remainder buffer.
                        ascii = ConvertEbcdicToAscii(ascii);
                        outStream.Write(ascii, 0, antal);
                    }
                }
            }

        }

        /// <summary>
        /// Lines are split by the line ending before translation, so the line ending bytes stay
        /// ASCII and are not passed through the EBCDIC table.
        /// </summary>
        public void ConvertEbcdicFileWithAsciiCRLFToAscii(string inputPath, string outputPath, Radslutstyp radslutstyp)
        {
            using (FlatfilsStreamReader reader = new FlatfilsStreamReader(inputPath, radslutstyp))
            {
                using (FileStream outStream = File.Open(outputPath, FileMode.CreateNew))
                {
                    byte[] crlf = null;
                    // Any ending type other than CRLF is written as a single LF.
                    if (radslutstyp == Radslutstyp.CRLF)
                    {
                        crlf = new byte[] { 13, 10 };
                    }
                    else
                    {
                        crlf = new byte[] { 10 };
                    }
                    while (reader.EndOfFile == false)
                    {
                        byte[] ascii = reader.ReadLine();

                        ascii = ConvertEbcdicToAscii(ascii);

                        outStream.Write(ascii, 0, ascii.Length);
                        outStream.Write(crlf, 0, crlf.Length);

                    }
                }
            }
        }
    }
}
