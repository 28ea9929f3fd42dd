/*
 * Converts the fixed-width flat files of a package into new files, optionally mapping EBCDIC to
 * ASCII, generating keys, unpacking packed and zoned decimal fields, blanking filler fields and
 * splitting repeating groups into files of their own. Konvertera loops over the input files,
 * KonverteraFil reads one file row by row, and KonverteraRad runs the steps on each row in a fixed
 * order. All steps share state held in fields: the current file, record type, row number, latest
 * row per record type and the open output streams. Output files are opened on first write and
 * closed when their input file ends; with metadata conversion on, their record counts and sizes
 * are then copied into the pre-converted package. A log records what was changed, and a delegate
 * reports progress from the bytes read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll.Flatfiler;

namespace Soldatec.Text.Flatfiler.Konvertering
{
    /// <summary>
    /// Holds the options, paths and per-run state of one conversion, so a single instance can't run
    /// two conversions at the same time. Paket, InputPath and OutputPath must be set before
    /// Konvertera is called.
    /// </summary>
    public class Konvertering
    {
        #region Konstruktorer

        /// <summary>
        /// Leaves Paket and both paths null, so the caller must assign them before calling
        /// Konvertera.
        /// </summary>
        public Konvertering()
        {
        }

        /// <summary>
        /// Takes the package to convert, the folder that holds its files, the folder for the new
        /// files and the flags that choose which steps run.
        /// </summary>
        public Konvertering(Paket paket, string inputPath, string outputPath, Konverteringsflaggor konverteringsflaggor)
        {
            Paket = paket;
            InputPath = inputPath;
            OutputPath = outputPath;
            Konverteringsflaggor = konverteringsflaggor;
        }

        #endregion

        #region Flaggor, Properties och Delegates

        /// <summary>
        /// Starts with a default flag set, which the four-argument constructor replaces.
        /// </summary>
        public Konverteringsflaggor Konverteringsflaggor = new Konverteringsflaggor();
        
        public Paket Paket;

        public string InputPath;
        public string OutputPath;

        /// <summary>
        /// Number of progress steps; at 0 or below no progress is reported.
        /// </summary>
        public int antalInformationsenheter;

        /// <summary>
        /// Receives a step from 1 up to antalInformationsenheter, since rapporteraUtveckling caps
        /// the value and calls only once the running count has reached one breakpoint.
        /// </summary>
        public delegate void UtvecklingsinformatorDelegate(int varde);
        
        public UtvecklingsinformatorDelegate Utvecklingsinformator;

        public Konverteringslogg Konverteringslogg = new Konverteringslogg();

        #endregion

        #region Privata variabler

        /// <summary>
        /// Result of the metadata pre-conversion, or null when that flag is off; output files
        /// update it on close.
        /// </summary>
        private Paket konverteratPaket;

        /// <summary>
        /// Line-end bytes of the current input file, also written after every output row.
        /// </summary>
        private byte[] aktuelltRadslut;

        private AktuellPost aktuellPost;

        private GammalFlatfil aktuellFil;
        private GammalPosttyp aktuellPosttyp;

        private EbcdicToAsciiMapping ebcdicToAscii = new EbcdicToAsciiMapping();

        /// <summary>
        /// Character set of the row bytes as they now stand: ISO-8859-1 after EBCDIC conversion,
        /// otherwise the file's own set.
        /// </summary>
        private string radensTeckenuppsattning;

        private int aktuelltRadnr;
        /// <summary>
        /// Bytes that key generation appended to the end of the current row;
        /// DelaUppRepeterandeGrupper leaves them out when it measures a group.
        /// </summary>
        private int antalGenTeckenIAktuellRad;

        /// <summary>
        /// Latest row per record type within the current input file, carrying its key and running
        /// number for child rows.
        /// </summary>
        private Dictionary<Posttyp, AktuellPost> aktuellaPoster = new Dictionary<Posttyp, AktuellPost>();
        /// <summary>
        /// Output streams of the current input file, keyed by output file name.
        /// </summary>
        private Dictionary<string, AktuellFileStream> outputStreams = new Dictionary<string, AktuellFileStream>();

        /// <summary>
        /// Bytes between progress reports.
        /// </summary>
        private long informationsbrytpunkt;
        /// <summary>
        /// Bytes read over all files so far, line ends included.
        /// </summary>
        private long teckenraknare;
        /// <summary>
        /// Bytes read since the last progress report.
        /// </summary>
        private long relativTeckenraknare;

        #endregion

        #region Metoder

        public Paket Konvertera()
        {
            if (InputPath.Trim().LastIndexOf(@"\") != InputPath.Trim().Length)
            {
                InputPath += @"\";
            }

            try
            {
                // Creates the folder and any missing parents; a failure is rethrown with the
                // folder name in the message.
                Directory.CreateDirectory(OutputPath);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(String.Format("Det gick inte att skapa mappen :'{0}'. {1}", OutputPath, ex.Message));
            }

            if (Konverteringsflaggor.Metadatakonvertering)
            {
                // The returned package is this pre-converted copy, which the output files later
                // update.
                konverteratPaket = Metadatakonvertering.ForkonverteraPaket(Paket, Konverteringsflaggor);
            }
            else
            {
                konverteratPaket = null;
            }

            // Example: 50000 bytes in all and 100 steps give a breakpoint of 500 bytes. Without a
            // delegate or steps the breakpoint stays 0, and rapporteraUtveckling checks the same
            // conditions before it divides.
            if (Utvecklingsinformator != null && antalInformationsenheter > 0)
            {
                // Integer division, at least 1 so that rapporteraUtveckling never divides by 0.
                informationsbrytpunkt = Math.Max(1, Paket.SammanlagdFlatfilsstorlek / antalInformationsenheter);
            }
            
            foreach (GammalFlatfil fil in Paket.GamlaFlatfiler)
            {
                aktuellFil = fil;
                aktuelltRadnr = 0;
                // A fresh map per file means parent rows, keys and running numbers never carry
                // over from one file to the next.
                aktuellaPoster = new Dictionary<Posttyp,AktuellPost>();
                KonverteraFil();
            }

            return konverteratPaket;
        }

        private void KonverteraFil() 
        {
            
            Radslutstyp radslutstyp;
            // Only the exact marker "LF" reads with LF; any other value reads with CRLF.
            if (aktuellFil.Postslutsmarkor == "LF") 
            {
                radslutstyp = Radslutstyp.LF;
            } 
            else 
            {
                radslutstyp = Radslutstyp.CRLF;
            }

            radensTeckenuppsattning = aktuellFil.Teckenuppsattning;

            // The file is logged once, and the row set becomes ISO-8859-1 so that packed fields
            // are mapped back to EBCDIC before they are checked and unpacked.
            if (aktuellFil.Teckenuppsattning.ToUpper() == "EBCDIC" && Konverteringsflaggor.Ebcdic2Ascii)
            {
                this.Konverteringslogg.Ebcdickonvertering.Add(aktuellFil);
                radensTeckenuppsattning = "ISO-8859-1";
            }
            
            // The path is the input folder joined directly to the file name.
            FlatfilsStreamReader inputStreamReader = new FlatfilsStreamReader(InputPath + aktuellFil.Filnamn, radslutstyp);
            aktuelltRadslut = inputStreamReader.Radslut;

            try
            {
                while (!inputStreamReader.EndOfFile)
                {
                    byte[] rad = inputStreamReader.ReadLine();
                    aktuelltRadnr++;
                    
                    int radslutlangd;
                    
                    // Only the exact marker "CR+LF" counts two line-end bytes; any other value
                    // counts one.
                    if (aktuellFil.Postslutsmarkor == "CR+LF")
                    {
                        radslutlangd = 2;
                    }
                    else
                    {
                        radslutlangd = 1;
                    }

                    // The counts use the raw row before conversion; teckenraknare keeps growing
                    // across files so progress spans the whole package.
                    teckenraknare += rad.Length + radslutlangd;
                    relativTeckenraknare += rad.Length + radslutlangd;
                    rapporteraUtveckling();
    
                    // Rows are mapped to ASCII before record-type extraction, so type values are
                    // compared in ASCII.
                    if (aktuellFil.Teckenuppsattning.ToUpper() == "EBCDIC" && Konverteringsflaggor.Ebcdic2Ascii)
                    {
                        rad = ebcdicToAscii.ConvertEbcdicToAscii(rad);
                    }

                    // Empty rows still count toward progress and row numbers, but produce no
                    // output.
                    if (rad.Length > 0)
                    {
                        KonverteraRad(rad);
                    }
                }
            }
            catch (ApplicationException ex)
            {
                // Messages that already name file, row and column pass through unchanged; any
                // other error is wrapped below with the row number.
                throw ex;
            }
            catch (Exception ex)
            {
                string msg = string.Format("Det gick inte att konvertera rad {0} i filen {1}", aktuelltRadnr, aktuellFil.Filnamn);
                throw new ApplicationException(msg, ex);
            }
            finally
            {
                // Runs on success and on failure, so every output stream of this file is closed
                // either way.
                inputStreamReader.Dispose();
                foreach (AktuellFileStream aktuellFileStream in outputStreams.Values)
                {
                    if (Konverteringsflaggor.Metadatakonvertering)
                    {
                        // konverteratPaket is set whenever this flag is on, so the lookup has a
                        // package to search.
                        TilldelaRattAntalPosterOchPostlangd(aktuellFileStream);
                    }

                    aktuellFileStream.FileStream.Close();
                }
                // A new map makes the next input file open its outputs again.
                outputStreams = new Dictionary<string, AktuellFileStream>();
            }
        }

        /// <summary>
        /// Copies what was actually written into the matching output file of the pre-converted
        /// package; Storlek is the stream length and so includes line ends, unlike Filstorlek.
        /// </summary>
        private void TilldelaRattAntalPosterOchPostlangd(AktuellFileStream aktuellFileStream)
        {
            Flatfil nyFlatfil = konverteratPaket.FindFlatfilByFilnamn(aktuellFileStream.Filnamn);
            nyFlatfil.AntalPoster = aktuellFileStream.AntalPoster;
            nyFlatfil.Storlek = aktuellFileStream.FileStream.Length;
        }

        /// <summary>
        /// Finds the row's record type and makes the row the latest one of that type; an unknown
        /// type value stops the conversion with the file, row and type column.
        /// </summary>
        private GammalPosttyp HamtaPosttypOchLaddaAktuellPost(byte[] rad)
        {
            string posttypNamn = ExtraheraPosttyp(aktuellFil, rad);
            GammalPosttyp outputPosttyp = aktuellFil.GetPosttyp(posttypNamn);
            if (outputPosttyp == null)
            {
                string msg = string.Format("{0}. Fil: {1} Radnr: {2}, Kolumn: {3}", Feltyper.PosttypSaknas(posttypNamn), aktuellFil.Filnamn, aktuelltRadnr, aktuellFil.PosttypStart.Value);
                throw new ApplicationException(msg);
            }

            // One entry per record type is reused, so its running number keeps counting over all
            // rows of that type in the file while Data is replaced each row.
            if (aktuellaPoster.ContainsKey(outputPosttyp))
            {
                aktuellPost = aktuellaPoster[outputPosttyp];
            }
            else
            {
                aktuellPost = new AktuellPost();
                aktuellaPoster[outputPosttyp] = aktuellPost;
            }
            aktuellPost.Data = rad;

            return outputPosttyp;
        }

        /// <summary>
        /// Appends a row and the input line end to an output file, opening it on first use. The
        /// first write to each name also logs the file once, as a repeating-group file when
        /// repGrupp is given, or else as a record-type split.
        /// </summary>
        private void SkrivUtRad(byte[] rad, string filnamn, RepeterandeGrupp repGrupp)
        {
            AktuellFileStream fileStream = null;

            if (!outputStreams.ContainsKey(filnamn))
            {
                string filePath = string.Format(@"{0}\{1}", OutputPath, filnamn);
                fileStream = new AktuellFileStream(filnamn);
                // FileMode.Create empties a file of the same name that already exists.
                fileStream.FileStream = File.Open(filePath, FileMode.Create);
                outputStreams.Add(filnamn, fileStream);
                
                if (repGrupp != null)
                {
                    this.Konverteringslogg.RepeterandeGrupper.Add(new KonvLoggRepeterandeGrupp(){ RepGrupp = repGrupp, NyttFilnamn = filnamn });
                }
                else
                {
                    this.Konverteringslogg.Posttypsuppdelningar.Add(new KonvLoggPosttypsuppdelning(){ Posttyp = aktuellPosttyp, NyttFilnamn = filnamn });
                }
            }
            else
            {
                fileStream = outputStreams[filnamn];
            }

            // The record count and Filstorlek grow per row; Filstorlek leaves out line ends.
            fileStream.AntalPoster++;
            fileStream.Filstorlek += rad.Length;
            fileStream.FileStream.Write(rad, 0, rad.Length);
            fileStream.FileStream.Write(aktuelltRadslut, 0, aktuelltRadslut.Length);
        }

        /// <summary>
        /// Keys are generated first and appended at the row end, so field positions used by
        /// unpacking stay valid and the appended bytes are carried along by the final tail copy.
        /// Splitting repeating groups comes last, because it shifts positions by the growth from
        /// unpacking.
        /// </summary>
        private void KonverteraRad(byte[] rad)
        {
            aktuellPosttyp = HamtaPosttypOchLaddaAktuellPost(rad);
            
            if (aktuellPosttyp == null) return;

            if (Konverteringsflaggor.Nyckelgenerering)
            {
                rad = GenereraNycklar(rad);
            }

            // && binds tighter than ||, so filler fields are blanked even when the PackadeFalt
            // flag is off; packed fields then stay packed and the row keeps its length.
            if (Konverteringsflaggor.PackadeFalt && aktuellPosttyp.GamlaFalt.Count > 0 && aktuellPosttyp.HarPackadeFalt || aktuellPosttyp.HarFillerFalt)
            {
                // Without the PackadeFalt flag only filler fields change, and blanking keeps their
                // length, so the row length stays the same.
                rad = PackaUppFaltOchBlankaFiller(aktuellPosttyp.GamlaFalt, rad, Konverteringsflaggor.PackadeFalt ? aktuellPosttyp.BeraknaNyRadlangd(rad.Length) : rad.Length, 0);
            }

            if (Konverteringsflaggor.RepeterandeGrupper)
            {
                rad = DelaUppRepeterandeGrupper(rad);
            }

            // The output name depends on whether record types are split and whether EBCDIC was
            // converted.
            string outputFilname = aktuellPosttyp.FilnamnEfterKonverteringar(Konverteringsflaggor.Posttypsuppdelning, Konverteringsflaggor.Ebcdic2Ascii);
            SkrivUtRad(rad, outputFilname, null);
        }

        /// <summary>
        /// Returns the record-type value of a row, or the first record type's name when the file
        /// has no type column.
        /// </summary>
        private string ExtraheraPosttyp(GammalFlatfil fil, byte[] rad)
        {
            MemoryStream radStream = new MemoryStream(rad);
            StreamReader radReader = new StreamReader(radStream, Encoding.ASCII);

            if (!fil.HarPosttyp)
            {
                return fil.GamlaPosttyper[0].Namn;
            }

            int posttypLangd = (int)fil.PosttypLangd;
            char[] posttypTeckenArray = new char[posttypLangd];
            // PosttypStart is 1-based; with start 3 and length 2, bytes at indexes 2 and 3 become
            // the type string, one char per byte.
            Array.Copy(rad, fil.PosttypStart.Value - 1, posttypTeckenArray, 0, posttypLangd);
            return new string(posttypTeckenArray);
        }

        /// <summary>
        /// Appends generated keys to the row and records the row's key for its children. A type
        /// with child types or repeating groups gets a key from its key fields, or else a running
        /// number appended to the row; a child type then gets its parent's current key appended.
        /// </summary>
        private byte[] GenereraNycklar(byte[] rad)
        {

            if (aktuellPosttyp.HarUnderliggandePosttyp || aktuellPosttyp.HarRepeterandeGrupp)
            {
                antalGenTeckenIAktuellRad = 0;
                if (aktuellPosttyp.HarPrimarnyckel)
                {
                    // The key must be exactly as long as the key fields together, or the copy
                    // below overruns it.
                    aktuellPost.Primarnyckel = new byte[aktuellPosttyp.PrimarnyckelFaltLangd];
                    // The key fields are copied one after another into the key.
                    int nyckelPos = 0;
                    foreach (Falt faltet in aktuellPosttyp.PrimarnyckelFalt)
                    {
                        Array.Copy(rad, faltet.Start.Value - 1, aktuellPost.Primarnyckel, nyckelPos, (int)faltet.Langd);
                        nyckelPos += (int)faltet.Langd;
                    }
                }
                else
                {
                    // Example: a file with 1500 records gives a width of 4, so the seventh row of
                    // this type gets "   7" appended.
                    aktuellPost.Lopnummer++;
                    int antalPosterLangd = Convert.ToString(aktuellPosttyp.Flatfil.AntalPoster).Length;
                    string lopnummerAsStringFormat = string.Format("{0,"+antalPosterLangd+"}", aktuellPost.Lopnummer);
                    aktuellPost.Primarnyckel = Encoding.ASCII.GetBytes(lopnummerAsStringFormat);

                    byte[] tempRad = new byte[rad.Length + aktuellPost.Primarnyckel.Length];
                    rad.CopyTo(tempRad, 0);
                    aktuellPost.Primarnyckel.CopyTo(tempRad, rad.Length);
                    rad = tempRad;
                    antalGenTeckenIAktuellRad = antalPosterLangd;
                }
            }

            // The parent must have appeared earlier in the same file, since its key comes from its
            // latest row there.
            if (aktuellPosttyp.Parent != null)
            {
                if (!aktuellaPoster.ContainsKey(aktuellPosttyp.Parent))
                {
                    string msg = string.Format("Posttyp på rad {0} saknar förälder i sekventiella filen {1}", aktuelltRadnr, aktuellFil.Filnamn);
                    throw new ApplicationException(msg);
                }
                byte[] ytterPost = aktuellaPoster[aktuellPosttyp.Parent].Primarnyckel;
                byte[] tempRad = new byte[rad.Length + ytterPost.Length];
                rad.CopyTo(tempRad, 0);
                ytterPost.CopyTo(tempRad, rad.Length);
                rad = tempRad;
                // Added to the count so the repeating-group split can measure groups without the
                // appended keys.
                antalGenTeckenIAktuellRad += ytterPost.Length;
            }
            return rad;
        }

        /// <summary>
        /// Copies the row and swaps each packed (only with the PackadeFalt flag) or filler field
        /// for its unpacked or blanked form.
        /// Start is 1-based and Slut is 1-based and inclusive, so after a field sourceIndex = Slut
        /// is the 0-based index just past it. Fields must come in rising Start order without
        /// overlap, or the negative gap length makes Array.Copy throw. nyRadLangd must equal the
        /// final length, or the copy overruns or leaves zero bytes at the end.
        /// </summary>
        private byte[] PackaUppFaltOchBlankaFiller(IEnumerable<GammaltFalt> faltLista, byte[] packadRad, int nyRadLangd, int radstartpos)
        {
            byte[] output = new byte[nyRadLangd];
            int sourceIndex = 0;
            int destinationIndex = 0;
            int lengthOfAreaToCopy;

            foreach (GammaltFalt falt in faltLista)
            {
                if ((falt.IsPackatFalt && Konverteringsflaggor.PackadeFalt) || falt.IsFillerFalt)
                {
                    // Example: a field with Start 5, Langd 3 and Slut 7 first copies bytes 0 to 3
                    // unchanged; an unpacked result of 6 bytes then goes to index 4, and the
                    // indexes become 7 and 10.
                    lengthOfAreaToCopy = falt.Start.Value - 1 - sourceIndex;
                    Array.Copy(packadRad, sourceIndex, output, destinationIndex, lengthOfAreaToCopy);
                    sourceIndex += lengthOfAreaToCopy;
                    destinationIndex += lengthOfAreaToCopy;
                    byte[] uppackatFalt;

                    if (falt.IsPackatFalt)
                    {
                        uppackatFalt = PackaUppFaltOchLogga(packadRad, radstartpos, falt);
                    }
                    else
                    {
                        uppackatFalt = BlankaFillerFaltOchLogga(falt);
                    }
                    Array.Copy(uppackatFalt, 0, output, destinationIndex, uppackatFalt.Length);
                    sourceIndex = falt.Slut.Value;
                    destinationIndex += uppackatFalt.Length;
                }
            }
            // The tail after the last changed field, including any appended keys, is copied
            // unchanged.
            lengthOfAreaToCopy = packadRad.Length - sourceIndex;
            Array.Copy(packadRad, sourceIndex, output, destinationIndex, lengthOfAreaToCopy);
            
            return output;
        }

        /// <summary>
        /// Cuts the field out of the row and unpacks it, or replaces it with a zero value when a
        /// System S check finds it invalid. Each outcome is counted in the field's log entry.
        /// </summary>
        private byte[] PackaUppFaltOchLogga(byte[] packadRad, int radstartpos, GammaltFalt falt)
        {
            byte[] packatFalt = new byte[(int)falt.Langd];
            Array.Copy(packadRad, falt.Start.Value - 1, packatFalt, 0, (int)falt.Langd);

            bool giltigtPackatFalt = true;
            
            // Only System S packages check fields; other packages treat each field as valid and
            // unpack it directly, where bad digits throw.
            if (Paket.IsSystemS)
            {
                int[] blankaPositioner;
                int positionerMedPluspadding;

                if (falt.Datatyp.ToLower() == "packed_dec")
                {
                    giltigtPackatFalt = PackatFaltKontroll.IsGiltigtPackedDecimal(KonverteraTillEbcdicOmDetBehovs(packatFalt, radensTeckenuppsattning), out blankaPositioner);
                }
                else
                {
                    giltigtPackatFalt = PackatFaltKontroll.IsGiltigtZonedDecimal(KonverteraTillEbcdicOmDetBehovs(packatFalt, radensTeckenuppsattning), out positionerMedPluspadding);
                }
            }

            byte[] uppackatFalt;

            // Log entries are matched by field reference, and one is added only when none exists,
            // so there is one entry per field.
            KonvLoggPackatFalt konvLoggPackatFalt = this.Konverteringslogg.PackadeFält.SingleOrDefault(l => l.PackatFalt == falt);

            if (konvLoggPackatFalt == null)
            {
                konvLoggPackatFalt = new KonvLoggPackatFalt() { PackatFalt = falt };
                this.Konverteringslogg.PackadeFält.Add(konvLoggPackatFalt);
            }

            if (giltigtPackatFalt)
            {
                // The column in error messages is the field start plus the offset passed in, which
                // for groups is the repetition's position.
                uppackatFalt = PackaUppEnskiltFalt(falt.Datatyp, packatFalt, radensTeckenuppsattning, radstartpos + falt.Start.Value);
                konvLoggPackatFalt.AntalUppackade += 1;
            }
            else
            {
                // The zero value has the same width an unpacked field would have, so the row
                // length still matches nyRadLangd.
                uppackatFalt = NollaPackatFält(falt.Datatyp, packatFalt);

                // Invalid fields are counted as blank or as other corrupt content.
                if (PackatFaltKontroll.IsBlankPackedDecimal(KonverteraTillEbcdicOmDetBehovs(packatFalt, radensTeckenuppsattning)))
                {
                    konvLoggPackatFalt.AntalKorruptaBlanka += 1;
                }
                else
                {
                    konvLoggPackatFalt.AntalKorruptaÖvriga += 1;
                }
            }

            return uppackatFalt;
        }

        /// <summary>
        /// Returns a blank value as long as the field and logs the field once.
        /// </summary>
        private byte[] BlankaFillerFaltOchLogga(GammaltFalt falt)
        {
            byte[] fillerFalt = new byte[(int)falt.Langd];
            Blanka(fillerFalt);

            if (!this.Konverteringslogg.FillerFalt.Contains(falt))
            {
                this.Konverteringslogg.FillerFalt.Add(falt);
            }

            return fillerFalt;
        }

        /// <summary>
        /// Fills the array with ASCII spaces.
        /// </summary>
        private void Blanka(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = 32;
            }
        }

        /// <summary>
        /// Gives an ASCII zero right-aligned in the unpacked width: 2 bytes per packed byte, or 1
        /// more than the zoned length for the sign. Example: a 3-byte packed field becomes five
        /// spaces and '0'.
        /// </summary>
        private byte[] NollaPackatFält(string datatyp, byte[] packatFalt)
        {
            byte[] nolladUppackatFalt; 
            if (datatyp.ToLower() == "packed_dec") 
            {
                nolladUppackatFalt = new byte[packatFalt.Length * 2];
            }
            else
            {
                nolladUppackatFalt = new byte[packatFalt.Length + 1];
            }

            Blanka(nolladUppackatFalt);
            nolladUppackatFalt[nolladUppackatFalt.Length - 1] = 48; // '0' ASCII decimal

            return nolladUppackatFalt;
        }

        /// <summary>
        /// Checks and unpacking expect EBCDIC bytes, so a field is mapped back from ASCII unless
        /// the row is still EBCDIC.
        /// </summary>
        private byte[] KonverteraTillEbcdicOmDetBehovs(byte[] packatFalt, string teckenuppsattning)
        {
            if (teckenuppsattning.ToUpper() == "EBCDIC")
            {
                return packatFalt;
            }
            return ebcdicToAscii.ConvertAsciiToEbcdic(packatFalt);
        }

        private byte[] PackaUppEnskiltFalt(string datatyp, byte[] packatFalt, string teckenuppsattning, int offset)
        {
            byte[] ebcdicPackatFalt = KonverteraTillEbcdicOmDetBehovs(packatFalt, teckenuppsattning);

            if (datatyp.ToLower() == "packed_dec")
            {
                return PackaUppPackedDecimal(ebcdicPackatFalt, offset);
            }
            return PackaUppZonedDecimal(ebcdicPackatFalt, offset);
        }

        /// <summary>
        /// Reads two digits per byte, skipping leading zeros, and takes the low half of the last
        /// byte as the sign. Example: 0x12 0x3D gives digits 1, 2, 3 and sign D, so "-123" in width
        /// 4; 0x00 0x5C gives "   5".
        /// </summary>
        private byte[] PackaUppPackedDecimal(byte[] ebcdicPackatFalt, int offset)
        {
            string packatAsString = "";
            byte tempValue;
            byte tempHalfByte;
            for (int i = 0; i < ebcdicPackatFalt.Length; i++)
            {
                tempValue = (byte)(ebcdicPackatFalt[i] & 0xF0);
                tempValue >>= 4;
                
                tempHalfByte = (byte)(ebcdicPackatFalt[i] & 0x0F);
                
                // A high half above 9 isn't a digit in any byte, the last included.
                if (tempValue > 9)
                {
                    throw new ApplicationException(String.Format("Otillåtet tecken i packat fält. Fil: {0} Radnr: {1} Kolumn: {2}", aktuellFil.Filnamn, aktuelltRadnr, offset));
                }
                else if (tempValue > 0 || packatAsString != "")
                {
                    packatAsString += tempValue;
                }

                // Every byte but the last holds two digits; the last byte's low half is the sign.
                if (i < ebcdicPackatFalt.Length - 1)
                {
                    if (tempHalfByte > 9)
                    {
                        throw new ApplicationException(String.Format("Otillåtet tecken i packat fält. Fil: {0} Radnr: {1} Kolumn: {2}", aktuellFil.Filnamn, aktuelltRadnr, offset));
                    }
                    if (packatAsString != "" || tempHalfByte > 0)
                    {
                        packatAsString += tempHalfByte;
                    }
                }
                else
                {
                    // The sign half must be 10 to 15; B and D mean minus and the others plus.
                    if (tempHalfByte < 10)
                    {
                        throw new ApplicationException(String.Format("Otillåtet tecken i packat fält. Fil: {0} Radnr: {1} Kolumn: {2}", aktuellFil.Filnamn, aktuelltRadnr, offset));
                    }
                    bool tempAsByteIsMinus = (tempHalfByte == 11 || tempHalfByte == 13);
                    
                    if (tempAsByteIsMinus)
                    {
                        packatAsString = "-" + packatAsString;
                    }
                }
            }

            // An all-zero value keeps one digit so the result is never empty.
            if (packatAsString == "")
            {
                packatAsString = "0";
            }
            
            // Right-aligns the digits, with any minus, in twice the packed length.
            string uppackatAsString = string.Format("{0,"+ebcdicPackatFalt.Length*2 +"}", packatAsString);
            return Encoding.ASCII.GetBytes(uppackatAsString);
        }

        /// <summary>
        /// Unpacks a zoned field whose last byte carries the sign in its high half. The result is
        /// one byte longer: a leading '-' or space, then the digits mapped to ASCII. Example:
        /// EBCDIC F1 F2 D3 becomes "-123".
        /// </summary>
        private byte[] PackaUppZonedDecimal(byte[] ebcdicPackatFalt, int offset)
        {
            bool minus = false;
            int zoneSign = ebcdicPackatFalt.Length - 1;
            byte tempValue = ebcdicPackatFalt[zoneSign];

            // C0 to C9 is plus and D0 to D9 minus; adding 48 or 32 turns them into the plain
            // digits F0 to F9, and F0 to F9 is kept as is without a sign.
            if (tempValue >= 192 && tempValue <= 201)
            {
                minus = false;
                tempValue += 48;
            }
            else if (tempValue >= 240 && tempValue <= 249)
            {
                minus = false;
            }
            else if (tempValue >= 208 && tempValue <= 217)
            {
                minus = true;
                tempValue += 32;
            }
            else
            {
                throw new ApplicationException(String.Format("Otillåtet tecken i packat fält. Fil: {0} Radnr: {1} Kolumn: {2}", aktuellFil.Filnamn, aktuelltRadnr, (zoneSign + offset)));
            }


            // The digits move one place right, leaving index 0 for the sign, and the last position
            // gets the plain digit.
            byte[] zonedField = new byte[ebcdicPackatFalt.Length + 1];
            Array.Copy(ebcdicPackatFalt, 0, zonedField, 1, ebcdicPackatFalt.Length - 1);
            
            zonedField[ebcdicPackatFalt.Length] = tempValue;
            zonedField = ebcdicToAscii.ConvertEbcdicToAscii(zonedField);

            if (minus)
            {
                zonedField[0] = Convert.ToByte('-');
            }
            else 
            {
                zonedField[0] = Convert.ToByte(' ');
            }

            return zonedField;
        }

        /// <summary>
        /// Right-aligns a value in twice its length behind spaces; for example, [A, B] becomes [32,
        /// 32, A, B].
        /// </summary>
        private byte[] OriginalvardePadLeftMedBlankaDubbelLangd(byte[] originalvarde)
        {
            byte[] paddadOriginalvarde = new byte[originalvarde.Length * 2];
            for (int i = 0; i < originalvarde.Length; i++)
            {
                paddadOriginalvarde[i] = 32;
            }

            Array.Copy(originalvarde, 0, paddadOriginalvarde, originalvarde.Length, originalvarde.Length);
            return paddadOriginalvarde;
        }

        /// <summary>
        /// Puts one space before the value, making it one byte longer.
        /// </summary>
        private byte[] OriginalvardePadLeftMedBlankaLangdPlusEtt(byte[] originalvarde)
        {
            byte[] paddadOriginalvarde = new byte[originalvarde.Length + 1];

            paddadOriginalvarde[0] = 32;
            Array.Copy(originalvarde, 0, paddadOriginalvarde, 1, originalvarde.Length);
            
            return paddadOriginalvarde;
        }

        /// <summary>
        /// Blank means space, which is 64 in EBCDIC and 32 in ASCII, chosen by the row's current
        /// character set.
        /// </summary>
        private bool IsArrayFylldMedBlankaTecken(byte[] enArray)
        {
            bool fylltMedBlanka = true;

            if (radensTeckenuppsattning.ToUpper() == "EBCDIC")
            {
                for (int i = 0; i < enArray.Length; i++)
                {
                    if (enArray[i] != 64)
                    {
                        fylltMedBlanka = false;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < enArray.Length; i++)
                {
                    if (enArray[i] != 32)
                    {
                        fylltMedBlanka = false;
                        break;
                    }
                }
            }

            return fylltMedBlanka;
        }

        /// <summary>
        /// Moves each repeating group out of the row into its own file, one output row per
        /// non-blank repetition, and returns the row without the group bytes. A group's position is
        /// shifted forward by growth from unpacking and back by the bytes of groups already
        /// removed.
        /// </summary>
        private byte[] DelaUppRepeterandeGrupper(byte[] rad)
        {
            if (!aktuellPosttyp.HarRepeterandeGrupp)
            {
                return rad;
            }

            int flyttaFramtill = 0;

            int antalBakatForskjuteTecken = 0;

            // Groups are handled in field order, so antalBakatForskjuteTecken holds the bytes
            // removed before each group.
            foreach (Falt falt in aktuellPosttyp.Falts)
            {
                if (falt is RepeterandeGrupp)
                {
                    RepeterandeGrupp repGrupp = falt as RepeterandeGrupp;

                    // Earlier fields grew only if packed fields were unpacked.
                    flyttaFramtill = Konverteringsflaggor.PackadeFalt ? repGrupp.PositionsforflyttningFramTillDettaFalt : 0;

                    int antalFunna = 0;

                    int aktReps = repGrupp.AntalRepetitioner.Value;
                    int aktFaltlängd = (int)repGrupp.Langd;

                    // A repeat count of 1 makes the code take all bytes up to the generated keys
                    // as the group and derive the count from them. Example: row length 120, 10
                    // generated bytes and start 51 give 60 bytes, which at 20 bytes per repetition
                    // makes 3.
                    if (aktReps == 1)
                    {
                        int start = repGrupp.Start.Value + flyttaFramtill - antalBakatForskjuteTecken;
                        aktFaltlängd = rad.Length - antalGenTeckenIAktuellRad - start + 1;
                        int adderadGrupplängd = repGrupp.AdderaIngaendeFaltlangder(repGrupp.Niva.Value);
                        if (aktFaltlängd % adderadGrupplängd != 0)
                        {
                            string msg = string.Format("Felaktig variabel längd i repeterande grupp. Fil: {0} Radnr: {1} Kolumn: {2}", aktuellFil.Filnamn, aktuelltRadnr, repGrupp.Start.Value);
                            throw new ApplicationException(msg);
                        }
                        aktReps = aktFaltlängd / adderadGrupplängd;
                    }

                    byte[] bytesForFaltet = new byte[aktFaltlängd];
                    int faltstart = repGrupp.Start.Value - 1 + flyttaFramtill - antalBakatForskjuteTecken;
                    int faltslut = repGrupp.Slut.Value - 1 + flyttaFramtill - antalBakatForskjuteTecken;

                    // The end is recomputed from the measured length, so a derived length replaces
                    // the declared end.
                    faltslut = faltstart + aktFaltlängd - 1;
                    Array.Copy(rad, faltstart, bytesForFaltet, 0, aktFaltlängd);

                    // A variable group with no bytes left has no repeats.
                    int langdPerGrupp = aktReps == 0 ? 0 : aktFaltlängd / aktReps;
                    
                    // With 0 repetitions nothing is written but the group's bytes are still
                    // removed below.
                    for (int i = 0; i < aktReps; i++)
                    {
                        byte[] repetitionsbytes = new byte[langdPerGrupp];
                        int aktRadpostlangd = langdPerGrupp;
                        Array.Copy(bytesForFaltet, langdPerGrupp * i, repetitionsbytes, 0, langdPerGrupp);
                        if (repGrupp.HarPackadeFalt || repGrupp.HarFillerFalt)
                        {
                            // Without the PackadeFalt flag only filler fields change, so a
                            // repetition keeps its length.
                            aktRadpostlangd = Konverteringsflaggor.PackadeFalt ? repGrupp.BeraknaNyGruppPostlangd(langdPerGrupp) : langdPerGrupp;
                            // The last argument gives the repetition's column for error messages.
                            repetitionsbytes = PackaUppFaltOchBlankaFiller(repGrupp.IngaendeFalt, repetitionsbytes, aktRadpostlangd, repGrupp.Start.Value + i * langdPerGrupp);
                        }

                        // Blank repetitions are skipped and don't advance the running number, so
                        // numbers stay consecutive over the written ones.
                        if (!IsArrayFylldMedBlankaTecken(repetitionsbytes))
                        {
                            // The number width comes from the repeat count, or from the largest
                            // count seen for groups whose count varies, so the width is fixed
                            // within a group file.
                            int lopnummerLangd = Convert.ToString(aktReps).Length;
                            if (repGrupp.HarVariabeltAntalRepetitioner)
                            {
                                lopnummerLangd = Convert.ToString(repGrupp.FlestAntalVariablaRepetitioner).Length;
                            }

                            // Each output row is the parent key, then the running number, then the
                            // repetition bytes.
                            byte[] nyRad = new byte[aktuellPost.Primarnyckel.Length + lopnummerLangd + aktRadpostlangd];

                            byte[] primarnyckel = aktuellPost.Primarnyckel;
                            primarnyckel.CopyTo(nyRad, 0);
                            antalFunna++;
                            
                            var lopnummerAsStringFormat = string.Format("{0," + lopnummerLangd +"}", antalFunna);
                            byte[] lopnummerBytes = Encoding.ASCII.GetBytes(lopnummerAsStringFormat);
                            lopnummerBytes.CopyTo(nyRad, primarnyckel.Length);

                            repetitionsbytes.CopyTo(nyRad, primarnyckel.Length + lopnummerBytes.Length);
                            
                            string nyttFilnamn = aktuellPosttyp.FilnamnRepeterandeGrupp(Konverteringsflaggor.Posttypsuppdelning, Konverteringsflaggor.Ebcdic2Ascii, repGrupp.Namn);
                            SkrivUtRad(nyRad, nyttFilnamn, repGrupp);
                        }
                    }

                    // Joins the bytes before and after the group, removing exactly aktFaltlängd
                    // bytes.
                    byte[] tempRad = new byte[rad.Length - aktFaltlängd];
                    Array.Copy(rad, 0, tempRad, 0, faltstart);
                    Array.Copy(rad, faltslut + 1, tempRad, faltstart, rad.Length - (faltslut + 1));

                    rad = tempRad;
                    antalBakatForskjuteTecken += aktFaltlängd;
                }
            }
            return rad;
        }

        /// <summary>
        /// Calls the delegate each time at least one breakpoint of bytes has been read since the
        /// last call. Example: a breakpoint of 500 and 1750 bytes read give step 3, capped at
        /// antalInformationsenheter.
        /// </summary>
        private void rapporteraUtveckling()
        {
            if (Utvecklingsinformator != null && antalInformationsenheter > 0 && relativTeckenraknare >= informationsbrytpunkt)
            {
                relativTeckenraknare = 0;
                
                int statusvarde = Convert.ToInt32(teckenraknare / informationsbrytpunkt);

                if (statusvarde > antalInformationsenheter)
                {
                    statusvarde = antalInformationsenheter;
                }
                Utvecklingsinformator.Invoke(statusvarde);
            }
        }
        #endregion
    }
}
