/*
 * Converts each flat file of a package row by row into new output files. Konvertera walks the
 * files, and KonverteraFil reads each file's lines, optionally maps EBCDIC to ASCII and hands each
 * non-empty line to KonverteraRad. That method finds the record type, appends generated keys,
 * unpacks packed or zoned decimals, blanks fillers, splits repeating groups into their own files
 * and writes what remains. The steps share state through fields (current file, record type, post
 * and appended key count), so their order matters. Output streams open on first write and close
 * when the input file ends, copying counts and sizes into the converted metadata when that flag is
 * on. Konverteringslogg records what was done, and progress is reported by bytes read.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using Soldatec.Kram.Kontroll.Flatfiler;

namespace Soldatec.Text.Flatfiler.Konvertering;

/// <summary>
/// Fields hold per-file and per-row state shared by the private steps, so one instance handles one
/// conversion at a time.
/// </summary>
public class Flatfilskonverterare
{
    public Paket Paket { get; set; }

    public string InputPath { get; set; }

    public string OutputPath { get; set; }

    public Konverteringsflaggor Konverteringsflaggor { get; private set; } = new();

    /// <summary>
    /// Number of progress steps to report over the whole package; 0 turns progress reporting off.
    /// </summary>
    public int antalInformationsenheter { get; set; }

    public Konverteringslogg Konverteringslogg { get; private set; } = new();

    /// <summary>
    /// Receives the number of progress steps reached, capped at antalInformationsenheter.
    /// </summary>
    public delegate void ProgressUpdated(int varde);

    public ProgressUpdated UpdateProgress { get; set; }

    /// <summary>
    /// Maps bytes both ways between EBCDIC and ASCII: rows to ASCII, and packed fields back to
    /// EBCDIC for decoding.
    /// </summary>
    private readonly EbcdicToAsciiMapper ebcdicToAscii = new();

    /// <summary>
    /// Package returned by Konvertera; null unless metadata conversion is on, and then updated with
    /// row counts and sizes as output files close.
    /// </summary>
    private Paket konverteratPaket;

    /// <summary>
    /// Line-ending bytes of the current input file, written after every output row.
    /// </summary>
    private byte[] aktuelltRadslut;

    /// <summary>
    /// Post of the current row's record type, set by HamtaPosttypOchLaddaAktuellPost and read by
    /// key generation and repeating-group output.
    /// </summary>
    private AktuellPost aktuellPost;

    private GammalFlatfil aktuellFil;

    private GammalPosttyp aktuellPosttyp;

    /// <summary>
    /// Character set of the row bytes after any mapping: the file's own set, or ISO-8859-1 when
    /// EBCDIC rows were mapped to ASCII.
    /// </summary>
    private string radensTeckenuppsattning;

    private int aktuelltRadnr;

    /// <summary>
    /// Bytes GenereraNycklar appended to the end of the current row; DelaUppRepeterandeGrupper
    /// leaves them out when it sizes a variable group.
    /// </summary>
    private int antalGenTeckenIAktuellRad;

    /// <summary>
    /// Latest post per record type within the current file; a child row looks up its parent's key
    /// here.
    /// </summary>
    private Dictionary<Posttyp, AktuellPost> aktuellaPoster = [];

    /// <summary>
    /// Open output files of the current input file, keyed by output file name; closed and emptied
    /// when that file ends.
    /// </summary>
    private Dictionary<string, AktuellFilInfo> outputStreams = [];

    /// <summary>
    /// Bytes to read between progress reports.
    /// </summary>
    private long informationsbrytpunkt = 0L;

    /// <summary>
    /// Total bytes read, line endings included, from which the progress step is computed.
    /// </summary>
    private long teckenraknare = 0L;

    /// <summary>
    /// Bytes read since the last progress report.
    /// </summary>
    private long relativTeckenraknare = 0L;

    public Flatfilskonverterare() { }

    public Flatfilskonverterare(
        Paket paket,
        string inputPath,
        string outputPath,
        Konverteringsflaggor konverteringsflaggor
    )
    {
        Paket = paket;
        InputPath = inputPath;
        OutputPath = outputPath;
        Konverteringsflaggor = konverteringsflaggor;
    }

    /// <summary>
    /// Converts every old flat file of Paket in order and returns the metadata-converted package,
    /// or null when metadata conversion is off.
    /// </summary>
    public Paket Konvertera()
    {
        // Input file paths are built by string concatenation, so InputPath needs a trailing
        // separator.
        if (!InputPath.Trim().EndsWith(Path.DirectorySeparatorChar))
        {
            InputPath += Path.DirectorySeparatorChar;
        }

        System.IO.Directory.CreateDirectory(OutputPath);

        if (Konverteringsflaggor.Metadatakonvertering)
        {
            konverteratPaket = Metadatakonvertering.ForkonverteraPaket(
                Paket,
                Konverteringsflaggor
            );
        }
        else
        {
            konverteratPaket = null;
        }

        if (UpdateProgress != null && antalInformationsenheter > 0)
        {
            // Example: 1,000,000 bytes over 100 units gives a report every 10,000 bytes; Math.Max
            // keeps the step at least 1, so ReportProgress never divides by zero.
            informationsbrytpunkt = Math.Max(1, Paket.SammanlagdFlatfilsstorlek / antalInformationsenheter);
        }

        foreach (GammalFlatfil fil in Paket.GamlaFlatfiler)
        {
            aktuellFil = fil;
            // Row numbers and current posts start over for each file, so parent keys never carry
            // over from one file to the next.
            aktuelltRadnr = 0;
            aktuellaPoster = [];
            KonverteraFil();
        }

        return konverteratPaket;
    }

    /// <summary>
    /// Reads the current file line by line and converts each non-empty line. Whatever happens, it
    /// closes the input and every output stream opened for this file.
    /// </summary>
    private void KonverteraFil()
    {
        Radslutstyp radslutstyp;
        // Any marker other than "LF" is read as CRLF.
        if (aktuellFil.Postslutsmarkor == "LF")
        {
            radslutstyp = Radslutstyp.LF;
        }
        else
        {
            radslutstyp = Radslutstyp.CRLF;
        }

        radensTeckenuppsattning = aktuellFil.Teckenuppsattning;

        if (
            aktuellFil.Teckenuppsattning.Equals(
                "EBCDIC",
                StringComparison.CurrentCultureIgnoreCase
            ) && Konverteringsflaggor.Ebcdic2Ascii
        )
        {
            Konverteringslogg.Ebcdickonvertering.Add(aktuellFil);
            // Once mapped, rows are ASCII, so the unpackers map packed bytes back to EBCDIC before
            // decoding them.
            radensTeckenuppsattning = "ISO-8859-1";
        }

        // Backslashes in the stored relative path become the platform separator.
        FlatfilsStreamReader inputFile = new(InputPath + aktuellFil.FilnamnMedSokvag.Replace('\\', Path.DirectorySeparatorChar), radslutstyp);
        aktuelltRadslut = inputFile.Radslut;

        try
        {
            while (!inputFile.EndOfFile)
            {
                byte[] radBytes = inputFile.ReadLine();
                aktuelltRadnr++;
                int radslutLangd;
                // The line end counts as two bytes only when the marker is exactly "CR+LF", and as
                // one byte otherwise.
                if (aktuellFil.Postslutsmarkor == "CR+LF")
                {
                    radslutLangd = 2;
                }
                else
                {
                    radslutLangd = 1;
                }
                teckenraknare += radBytes.Length + radslutLangd;
                relativTeckenraknare += radBytes.Length + radslutLangd;

                ReportProgress();

                if (
                    aktuellFil.Teckenuppsattning.Equals(
                        "EBCDIC",
                        StringComparison.CurrentCultureIgnoreCase
                    ) && Konverteringsflaggor.Ebcdic2Ascii
                )
                {
                    radBytes = ebcdicToAscii.ConvertEbcdicToAscii(radBytes);
                }

                // An empty line still gets a row number but produces no output.
                if (radBytes.Length != 0)
                {
                    KonverteraRad(radBytes);
                }
            }
        }
        catch (Exception ex)
        {
            // Errors from any step, the converter's own included, are wrapped so the message
            // carries the row number and file name.
            throw new FlatfilskonverteringException(
                $"Det gick inte att konvertera rad {aktuelltRadnr} i filen {aktuellFil.Filnamn}",
                ex
            );
        }
        finally
        {
            inputFile.Dispose();
            foreach (AktuellFilInfo aktuelltFilInfo in outputStreams.Values)
            {
                if (Konverteringsflaggor.Metadatakonvertering)
                {
                    // Must run before Close, since it reads the stream's Length.
                    TilldelaRattAntalPosterOchPostlangd(aktuelltFilInfo);
                }
                aktuelltFilInfo.FileStream.Close();
            }
            // A new dictionary for each input file, so the next file opens its outputs afresh.
            outputStreams = [];
        }
    }

    /// <summary>
    /// Sets the converted file entry's row count and size from the still-open stream, looking the
    /// entry up by output name.
    /// </summary>
    private void TilldelaRattAntalPosterOchPostlangd(AktuellFilInfo aktuellFilInfo)
    {
        Flatfil fil = konverteratPaket.FindFlatfilByFilnamn(aktuellFilInfo.Filnamn);
        fil.AntalPoster = aktuellFilInfo.AntalPoster;
        fil.Storlek = aktuellFilInfo.FileStream.Length;
    }

    /// <summary>
    /// Reads the record type from the row and throws if the file has no such type. It then makes
    /// the row the current post of that type, creating the post the first time the type appears in
    /// the file.
    /// </summary>
    private GammalPosttyp HamtaPosttypOchLaddaAktuellPost(byte[] rad)
    {
        string posttypFromData = ExtraheraPosttyp(aktuellFil, rad);
        GammalPosttyp posttyp = aktuellFil.GetPosttyp(posttypFromData);
        if (posttyp == null)
        {
            throw new FlatfilskonverteringException(
                $"{Feltyper.PosttypSaknas(posttypFromData)}. Fil: {aktuellFil.Filnamn} Radnr: {aktuelltRadnr}, Kolumn: {aktuellFil.PosttypStart.Value}"
            );
        }

        // Reusing the post keeps Lopnummer counting up over all rows of this type in the file.
        if (aktuellaPoster.ContainsKey(posttyp))
        {
            aktuellPost = aktuellaPoster[posttyp];
        }
        else
        {
            aktuellPost = new AktuellPost();
            aktuellaPoster[posttyp] = aktuellPost;
        }

        aktuellPost.Data = rad;

        return posttyp;
    }

    /// <summary>
    /// Appends a row plus the input line ending to the named output file. On first use it creates
    /// the file under OutputPath and logs it once: as a repeating-group split when repGrupp is
    /// given, else as a record-type split of aktuellPosttyp.
    /// </summary>
    private void SkrivUtRad(byte[] rad, string filnamn, RepeterandeGrupp repGrupp)
    {
        AktuellFilInfo filInfo;
        if (!outputStreams.TryGetValue(filnamn, out AktuellFilInfo befintligFilInfo))
        {
            string filnamnForPaket = System.IO.Path.Combine(OutputPath, filnamn);
            filInfo = new AktuellFilInfo(filnamn)
            {
                FileStream = System.IO.File.Open(filnamnForPaket, System.IO.FileMode.Create)
            };
            outputStreams.Add(filnamn, filInfo);

            if (repGrupp != null)
            {
                Konverteringslogg.RepeterandeGrupper.Add(
                    new KonvLoggRepeterandeGrupp { RepGrupp = repGrupp, NyttFilnamn = filnamn }
                );
            }
            else
            {
                Konverteringslogg.Posttypsuppdelningar.Add(
                    new KonvLoggPosttypsuppdelning
                    {
                        Posttyp = aktuellPosttyp,
                        NyttFilnamn = filnamn
                    }
                );
            }
        }
        else
        {
            filInfo = befintligFilInfo;
        }

        // Filstorlek counts row bytes only, not line endings.
        filInfo.AntalPoster++;
        filInfo.Filstorlek += rad.Length;

        filInfo.FileStream.Write(rad, 0, rad.Length);
        filInfo.FileStream.Write(aktuelltRadslut, 0, aktuelltRadslut.Length);
    }

    /// <summary>
    /// Runs the steps for one row in a fixed order: keys, unpacking and filler blanking, group
    /// split, then writing. Keys go at the end of the row, so the field positions used for
    /// unpacking stay valid, and the group split's offsets assume unpacking is already done.
    /// </summary>
    private void KonverteraRad(byte[] rad)
    {
        aktuellPosttyp = HamtaPosttypOchLaddaAktuellPost(rad);

        if (aktuellPosttyp == null)
        {
            return;
        }

        if (Konverteringsflaggor.Nyckelgenerering)
        {
            rad = GenereraNycklar(rad);
        }

        if (
            Konverteringsflaggor.PackadeFalt
            && aktuellPosttyp.GamlaFalt.Count > 0
            && aktuellPosttyp.HarPackadeFalt
        )
        {
            // Unpacking changes the row length, so the new length comes from the record type;
            // fillers in the same field list are blanked in the same pass.
            rad = PackaUppFaltOchBlankaFiller(
                aktuellPosttyp.GamlaFalt,
                rad,
                aktuellPosttyp.BeraknaNyRadlangd(rad.Length),
                0
            );
        }
        else if (aktuellPosttyp.HarFillerFalt)
        {
            // Only fillers are blanked here, so the row keeps its length.
            rad = PackaUppFaltOchBlankaFiller(
                aktuellPosttyp.GamlaFalt,
                rad,
                rad.Length,
                0
            );
        }

        if (Konverteringsflaggor.RepeterandeGrupper)
        {
            // Group bytes are written to their own files and cut out of the row before the rest is
            // written.
            rad = DelaUppRepeterandeGrupper(rad);
        }

        // The output name depends on the split and EBCDIC flags.
        string filnamn = aktuellPosttyp.FilnamnEfterKonverteringar(
            Konverteringsflaggor.Posttypsuppdelning,
            Konverteringsflaggor.Ebcdic2Ascii
        );
        SkrivUtRad(rad, filnamn, null);
    }

    /// <summary>
    /// Returns the type code found at its 1-based start and length in the row, or the first type's
    /// name when the file has no type field. Array.Copy widens each byte to one char, so a code at
    /// start 3 with length 2 is bytes [2] and [3].
    /// </summary>
    private static string ExtraheraPosttyp(GammalFlatfil fil, byte[] rad)
    {
        using System.IO.MemoryStream ms = new(rad);

        using System.IO.StreamReader sr = new(ms, System.Text.Encoding.ASCII);

        if (!fil.HarPosttyp)
        {
            return fil.GamlaPosttyper[0].Namn;
        }

        int posttypLangd = fil.PosttypLangd.Value;

        char[] cPosttyp = new char[posttypLangd];

        System.Array.Copy(rad, fil.PosttypStart.Value - 1, cPosttyp, 0, posttypLangd);

        return new string(cPosttyp);
    }

    /// <summary>
    /// Appends key bytes to the end of the row and records how many in antalGenTeckenIAktuellRad. A
    /// type with child types or repeating groups gets its own key, either from its primary key
    /// fields (stored but not appended) or as a right-aligned running number that is appended. A
    /// child type then appends its parent's stored key.
    /// </summary>
    private byte[] GenereraNycklar(byte[] rad)
    {
        if (aktuellPosttyp.HarUnderliggandePosttyp || aktuellPosttyp.HarRepeterandeGrupp)
        {
            antalGenTeckenIAktuellRad = 0;
            if (aktuellPosttyp.HarPrimarnyckel)
            {
                // Key fields are joined in list order, so PrimarnyckelFaltLangd has to equal the
                // sum of their lengths.
                aktuellPost.Primarnyckel = new byte[aktuellPosttyp.PrimarnyckelFaltLangd];

                int primarnyckelPos = 0;
                foreach (Falt primarnyckelFalt in aktuellPosttyp.PrimarnyckelFalt)
                {
                    System.Array.Copy(
                        rad,
                        primarnyckelFalt.Start.Value - 1,
                        aktuellPost.Primarnyckel,
                        primarnyckelPos,
                        primarnyckelFalt.Langd.Value
                    );
                    primarnyckelPos += primarnyckelFalt.Langd.Value;
                }
            }
            else
            {
                aktuellPost.Lopnummer++;
                // Width is the digit count of the file's record count, so all numbers line up.
                // Example: 2500 records gives width 4, and post 7 becomes "   7".
                int lopnummerLangd = GetIntegerStringLength(
                    aktuellPosttyp.Flatfil.AntalPoster.GetValueOrDefault()
                );
                string lopnummer = string.Format(
                    "{0," + lopnummerLangd.ToString() + "}",
                    aktuellPost.Lopnummer
                );
                aktuellPost.Primarnyckel = System.Text.Encoding.ASCII.GetBytes(lopnummer);

                byte[] merged = new byte[rad.Length + aktuellPost.Primarnyckel.Length];
                rad.CopyTo(merged, 0);
                aktuellPost.Primarnyckel.CopyTo(merged, rad.Length);
                rad = merged;

                antalGenTeckenIAktuellRad = lopnummerLangd;
            }
        }

        // A child row must come after a row of its parent type in the same file, because the
        // parent's key is appended here.
        if (aktuellPosttyp.Parent != null)
        {
            if (!aktuellaPoster.ContainsKey(aktuellPosttyp.Parent))
            {
                throw new FlatfilskonverteringException(
                    $"Posttyp på rad {aktuelltRadnr} saknar förälder i sekventiella filen {aktuellFil.Filnamn}"
                );
            }

            byte[] parentPrimarnyckel = aktuellaPoster[aktuellPosttyp.Parent].Primarnyckel;

            byte[] merged = new byte[rad.Length + parentPrimarnyckel.Length];
            rad.CopyTo(merged, 0);
            parentPrimarnyckel.CopyTo(merged, rad.Length);
            rad = merged;

            // Added to any count from the own-key step, so the total covers every appended byte.
            antalGenTeckenIAktuellRad += parentPrimarnyckel.Length;
        }
        return rad;
    }

    /// <summary>
    /// Builds a row of nyRadLangd bytes by copying packadRad and swapping in new bytes for each
    /// packed field (when the flag is on) and each filler. Field positions are 1-based and
    /// inclusive. Example: a packed field at 5-7 unpacks to 6 characters, so bytes 0-3 are copied,
    /// 6 bytes are added, and copying resumes at index 7. radstartpos only shifts the column
    /// reported in errors.
    /// </summary>
    private byte[] PackaUppFaltOchBlankaFiller(
        IEnumerable<GammaltFalt> faltLista,
        byte[] packadRad,
        int nyRadLangd,
        int radstartpos
    )
    {
        byte[] nyRad = new byte[nyRadLangd];

        int packadRadPos = 0;
        int nyRadPos = 0;

        // Fields must be in ascending start order. Bytes between the fields being replaced are
        // copied unchanged, and each replaced field can change length. Packed fields are
        // replaced only when the PackadeFalt flag is on.
        foreach (GammaltFalt falt in faltLista)
        {
            if ((falt.IsPackatFalt && Konverteringsflaggor.PackadeFalt) || falt.IsFillerFalt)
            {
                // Kopiera t.o.m. innan start på falt + Eventuellt fält som utkommenterats har kopiera med
                int langdForeFaltet = falt.Start.Value - 1 - packadRadPos;

                System.Array.Copy(packadRad, packadRadPos, nyRad, nyRadPos, langdForeFaltet);
                packadRadPos += langdForeFaltet;
                nyRadPos = nyRadPos + langdForeFaltet;

                byte[] nyttFalt;

                if (falt.IsPackatFalt)
                {
                    nyttFalt = PackaUppFaltOchLogga(packadRad, radstartpos, falt);
                }
                else
                {
                    nyttFalt = BlankaFillerFaltOchLogga(falt);
                }

                System.Array.Copy(nyttFalt, 0, nyRad, nyRadPos, nyttFalt.Length);
                // Slut is the field's 1-based last byte, which as a 0-based index points just past
                // the field.
                packadRadPos = falt.Slut.Value;
                nyRadPos = nyRadPos + nyttFalt.Length;
            }
        }

        // Kopiera till slut
        int kvarAttKopieraLangd = packadRad.Length - packadRadPos;
        // nyRadLangd has to equal the copied plus new bytes; a larger value leaves zero bytes at
        // the end.
        System.Array.Copy(packadRad, packadRadPos, nyRad, nyRadPos, kvarAttKopieraLangd);
        return nyRad;
    }

    /// <summary>
    /// Takes one field from the row, checks it when the package is System S, and returns its
    /// unpacked text, or a blank-padded zero when the check fails. Each outcome is counted in the
    /// field's log entry, which is created on first use.
    /// </summary>
    private byte[] PackaUppFaltOchLogga(byte[] packadRad, int radstartpos, GammaltFalt falt)
    {
        byte[] packatFaltBytes = new byte[falt.Langd.Value];

        System.Array.Copy(
            packadRad,
            falt.Start.Value - 1,
            packatFaltBytes,
            0,
            falt.Langd.Value
        );

        bool faltArGiltigt = true;
        byte[] uppackatFaltBytes;

        // Without this check, a bad field goes straight to the unpackers, which throw and stop the
        // conversion.
        if (Paket.IsSystemS)
        {
            if (falt.Datatyp.Equals("packed_dec", StringComparison.CurrentCultureIgnoreCase))
            {
                faltArGiltigt = PackatFaltKontroll.IsGiltigtPackedDecimal(
                    KonverteraTillEbcdicOmDetBehovs(packatFaltBytes, radensTeckenuppsattning),
                    out int[] _
                );
            }
            else
            {
                faltArGiltigt = PackatFaltKontroll.IsGiltigtZonedDecimal(
                    KonverteraTillEbcdicOmDetBehovs(packatFaltBytes, radensTeckenuppsattning),
                    out int _
                );
            }
        }

        KonvLoggPackatFalt konvLoggPack = Konverteringslogg.PackadeFält.SingleOrDefault(
            l => l.PackatFalt == falt
        );
        if (konvLoggPack == null)
        {
            konvLoggPack = new KonvLoggPackatFalt { PackatFalt = falt };
            Konverteringslogg.PackadeFält.Add(konvLoggPack);
        }

        if (faltArGiltigt)
        {
            // The column passed for errors is the group start plus the field start; for a plain
            // row the group start is 0.
            uppackatFaltBytes = PackaUppEnskiltFalt(
                falt.Datatyp,
                packatFaltBytes,
                radensTeckenuppsattning,
                radstartpos + falt.Start.Value
            );
            konvLoggPack.AntalUppackade++;
        }
        else
        {
            uppackatFaltBytes = NollaPackatFält(falt.Datatyp, packatFaltBytes);
            // Failed fields are counted in the log as either blank or other corrupt values.
            if (
                PackatFaltKontroll.IsBlankPackedDecimal(
                    KonverteraTillEbcdicOmDetBehovs(packatFaltBytes, radensTeckenuppsattning)
                )
            )
            {
                konvLoggPack.AntalKorruptaBlanka++;
            }
            else
            {
                konvLoggPack.AntalKorruptaÖvriga++;
            }
        }

        return uppackatFaltBytes;
    }

    /// <summary>
    /// Returns spaces of the field's length and adds the filler field to the log once.
    /// </summary>
    private byte[] BlankaFillerFaltOchLogga(GammaltFalt falt)
    {
        byte[] blankFaltBytes = new byte[falt.Langd.Value];

        Blanka(blankFaltBytes);

        if (!Konverteringslogg.FillerFalt.Contains(falt))
        {
            Konverteringslogg.FillerFalt.Add(falt);
        }

        return blankFaltBytes;
    }

    /// <summary>
    /// Fills with ASCII space (32), matching the ASCII text of the unpacked fields.
    /// </summary>
    private static void Blanka(byte[] bytes)
    {
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = 32;
        }
    }

    /// <summary>
    /// Builds the replacement for an invalid field at the size its unpacked form would have: two
    /// characters per packed byte, or the zoned length plus one for the sign. All spaces except a
    /// final '0' (48); for example, a 3-byte packed field gives "     0".
    /// </summary>
    private static byte[] NollaPackatFält(string datatyp, byte[] packatFalt)
    {
        byte[] nolla;
        if (datatyp.Equals("packed_dec", StringComparison.CurrentCultureIgnoreCase))
        {
            nolla = new byte[packatFalt.Length * 2];
        }
        else
        {
            nolla = new byte[packatFalt.Length + 1];
        }

        Blanka(nolla);
        nolla[nolla.Length - 1] = 48;
        return nolla;
    }

    /// <summary>
    /// Gives the decimal checks and unpackers EBCDIC bytes: unchanged when the row is still EBCDIC,
    /// else mapped from ASCII.
    /// </summary>
    private byte[] KonverteraTillEbcdicOmDetBehovs(byte[] packatFalt, string teckenuppsattning)
    {
        if (teckenuppsattning.Equals("EBCDIC", StringComparison.CurrentCultureIgnoreCase))
        {
            return packatFalt;
        }
        return ebcdicToAscii.ConvertAsciiToEbcdic(packatFalt);
    }

    /// <summary>
    /// "packed_dec" in any case selects packed decimal; every other data type is treated as zoned.
    /// </summary>
    private byte[] PackaUppEnskiltFalt(
        string datatyp,
        byte[] packatFalt,
        string teckenuppsattning,
        int offset
    )
    {
        if (datatyp.Equals("packed_dec", StringComparison.CurrentCultureIgnoreCase))
        {
            return PackaUppPackedDecimal(
                KonverteraTillEbcdicOmDetBehovs(packatFalt, teckenuppsattning),
                offset
            );
        }
        else
        {
            return PackaUppZonedDecimal(
                KonverteraTillEbcdicOmDetBehovs(packatFalt, teckenuppsattning),
                offset
            );
        }
    }

    /// <summary>
    /// Decodes packed decimal, two digit nibbles per byte with the last byte's low nibble as the
    /// sign. Leading zero digits are dropped, a sign of 0xB or 0xD adds a minus, and the text is
    /// right-aligned to twice the byte count. Example: 0x01 0x23 0x4D gives "-1234", padded to "
    /// -1234". A digit nibble above 9 or a sign nibble below 10 throws.
    /// </summary>
    private byte[] PackaUppPackedDecimal(byte[] packatFalt, int offset)
    {
        string uppackatVarde = "";

        for (int i = 0; i < packatFalt.Length; i++)
        {
            byte firstHalfByte = (byte)(packatFalt[i] & 0xF0);
            firstHalfByte >>= 4;
            byte lastHalfByte = (byte)(packatFalt[i] & 0xF);

            if (firstHalfByte > 9)
            {
                throw new FlatfilskonverteringException(
                    $"Otillåtet tecken i packat fält. Fil: {aktuellFil.Filnamn} Radnr: {aktuelltRadnr} Kolumn: {offset}"
                );
            }

            if (firstHalfByte > 0 || !string.IsNullOrEmpty(uppackatVarde))
            {
                uppackatVarde += firstHalfByte.ToString();
            }

            if (i < packatFalt.Length - 1)
            {
                if (lastHalfByte > 9)
                {
                    throw new FlatfilskonverteringException(
                        $"Otillåtet tecken i packat fält. Fil: {aktuellFil.Filnamn} Radnr: {aktuelltRadnr} Kolumn: {offset}"
                    );
                }

                if (!string.IsNullOrEmpty(uppackatVarde) || lastHalfByte > 0)
                {
                    uppackatVarde += lastHalfByte.ToString();
                }
            }
            else
            {
                if (lastHalfByte < 10)
                {
                    throw new FlatfilskonverteringException(
                        $"Otillåtet tecken i packat fält. Fil: {aktuellFil.Filnamn} Radnr: {aktuelltRadnr} Kolumn: {offset}"
                    );
                }

                if (lastHalfByte == 11 || lastHalfByte == 13)
                {
                    uppackatVarde = "-" + uppackatVarde;
                }
            }
        }
        // All-zero digits give "0".
        if (string.IsNullOrEmpty(uppackatVarde))
        {
            uppackatVarde = "0";
        }

        string paddedStr = string.Format("{0," + (packatFalt.Length * 2).ToString() + "}", uppackatVarde);
        return System.Text.Encoding.ASCII.GetBytes(paddedStr);
    }

    /// <summary>
    /// Decodes zoned decimal, where the last byte's zone gives the sign: C positive, F unsigned, D
    /// negative, any other zone throws. The last byte is moved to the F zone, the bytes are shifted
    /// one place right and mapped to ASCII, and the freed first byte becomes '-' or a space.
    /// Example: F1 F2 C3 gives " 123", one byte longer than the input.
    /// </summary>
    private byte[] PackaUppZonedDecimal(byte[] ebcdicPackatFalt, int offset)
    {
        bool negativ;

        int ebcdicPackatFaltZonePos = ebcdicPackatFalt.Length - 1;
        byte ebcdicPackatFaltZone = ebcdicPackatFalt[ebcdicPackatFaltZonePos];

        if (ebcdicPackatFaltZone >= 0xC0 && ebcdicPackatFaltZone <= 0xC9) // positivt signed
        {
            negativ = false;
            ebcdicPackatFaltZone += 48;
        }
        else if (ebcdicPackatFaltZone >= 0xF0 && ebcdicPackatFaltZone <= 0xF9) // positivt unsigned
        {
            negativ = false;
        }
        else if (ebcdicPackatFaltZone >= 0xD0 && ebcdicPackatFaltZone <= 0xD9) // negativt signed
        {
            negativ = true;
            ebcdicPackatFaltZone += 32;
        }
        else
        {
            throw new FlatfilskonverteringException(
                $"Otillåtet tecken i packat fält. Fil: {aktuellFil.Filnamn} Radnr: {aktuelltRadnr} Kolumn: {(ebcdicPackatFaltZonePos + offset)}"
            );
        }

        byte[] ebcdicSignedPackatFalt = new byte[ebcdicPackatFalt.Length + 1];
        System.Array.Copy(
            ebcdicPackatFalt,
            0,
            ebcdicSignedPackatFalt,
            1,
            ebcdicPackatFalt.Length - 1
        );
        ebcdicSignedPackatFalt[ebcdicPackatFalt.Length] = ebcdicPackatFaltZone;

        byte[] asciiPackatFalt = ebcdicToAscii.ConvertEbcdicToAscii(ebcdicSignedPackatFalt);

        if (negativ)
        {
            asciiPackatFalt[0] = System.Convert.ToByte('-');
        }
        else
        {
            asciiPackatFalt[0] = System.Convert.ToByte(' ');
        }

        return asciiPackatFalt;
    }

    /// <summary>
    /// True when every byte is a space in the row's character set (64 for EBCDIC, 32 otherwise); an
    /// empty array counts as blank.
    /// </summary>
    private bool IsArrayFylldMedBlankaTecken(byte[] enArray)
    {
        bool blankArray = true;
        if (radensTeckenuppsattning.Equals("EBCDIC", StringComparison.CurrentCultureIgnoreCase))
        {
            for (int i = 0; i < enArray.Length; i++)
            {
                if (enArray[i] != 64) //ebcdic-space
                {
                    blankArray = false;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < enArray.Length; i++)
            {
                if (enArray[i] != 32) //ascii-space
                {
                    blankArray = false;
                    break;
                }
            }
        }

        return blankArray;
    }

    /// <summary>
    /// For each repeating group of the record type, cuts the group's bytes out of the row and
    /// writes each non-blank repetition as its own row in the group's file, led by the post's key
    /// and a right-aligned repetition number. Returns the row with no group bytes left. Positions
    /// move forward by growth from unpacking and back by the bytes of groups already removed.
    /// </summary>
    private byte[] DelaUppRepeterandeGrupper(byte[] rad)
    {
        if (!aktuellPosttyp.HarRepeterandeGrupp)
        {
            return rad;
        }

        int repPositionsforflyttning = 0;

        int antalFaltBorttagna = 0;

        foreach (Falt field in aktuellPosttyp.Falts)
        {
            if (field is RepeterandeGrupp repGrupp)
            {
                // Earlier fields grew only if packed fields were unpacked.
                repPositionsforflyttning = Konverteringsflaggor.PackadeFalt ? repGrupp.PositionsforflyttningFramTillDettaFalt : 0;
                int repetitionCount = 0;

                int antalRepetitioner = repGrupp.AntalRepetitioner.Value;

                int repLangd = repGrupp.Langd.Value;

                // A configured count of exactly 1 marks a variable group: its length is whatever
                // remains before the generated key bytes appended at the end of the row. Example:
                // row 120 bytes, 10 generated, start 31 gives 120-10-31+1 = 80 bytes. The start
                // is moved back by the bytes of groups already cut out of the row.
                if (antalRepetitioner == 1) //Antal repetitioner är variabelt
                {
                    int startPosRepGrupp =
                        repGrupp.Start.Value + repPositionsforflyttning - antalFaltBorttagna;
                    repLangd =
                        rad.Length
                        - antalGenTeckenIAktuellRad //Primärnyckel och Underliggande posttypers primärnyckel
                        - startPosRepGrupp
                        + 1;

                    int langdForEnRepetition = repGrupp.AdderaIngaendeFaltlangder(
                        repGrupp.Niva.Value
                    );

                    if (repLangd % langdForEnRepetition != 0)
                    {
                        throw new FlatfilskonverteringException(
                            $"Felaktig variabel längd i repeterande grupp. Fil: {aktuellFil.Filnamn} Radnr: {aktuelltRadnr} Kolumn: {repGrupp.Start.Value}"
                        );
                    }

                    antalRepetitioner = repLangd / langdForEnRepetition;
                }

                byte[] totRepGruppBytes = new byte[repLangd];
                int repStart = repGrupp.Start.Value - 1 + repPositionsforflyttning - antalFaltBorttagna;
                int repSlut = repGrupp.Slut.Value - 1 + repPositionsforflyttning - antalFaltBorttagna;

                // Recomputed from start and length, so for a variable group the end follows the
                // computed length, not the configured end.
                repSlut = repStart + repLangd - 1;

                System.Array.Copy(rad, repStart, totRepGruppBytes, 0, repLangd);

                // A variable group with no bytes left has no repetitions.
                int repetitionsLangd = antalRepetitioner == 0 ? 0 : repLangd / antalRepetitioner;

                // Example: 80 bytes in 4 repetitions gives 20 bytes each.
                for (int i = 0; i < antalRepetitioner; i++)
                {
                    var repetitionsBytes = new byte[repetitionsLangd];
                    int nyRepLangd = repetitionsLangd;

                    System.Array.Copy(
                        totRepGruppBytes,
                        repetitionsLangd * i,
                        repetitionsBytes,
                        0,
                        repetitionsLangd
                    );

                    if (repGrupp.HarPackadeFalt || repGrupp.HarFillerFalt)
                    {
                        // With unpacking off, the repetition keeps its length and only fillers are
                        // blanked.
                        nyRepLangd = Konverteringsflaggor.PackadeFalt ? repGrupp.BeraknaNyGruppPostlangd(repetitionsLangd) : repetitionsLangd;
                        repetitionsBytes = PackaUppFaltOchBlankaFiller(
                            repGrupp.IngaendeFalt,
                            repetitionsBytes,
                            nyRepLangd,
                            repGrupp.Start.Value + (i * repetitionsLangd)
                        );
                    }

                    // Tomma repetitioner ska inte skrivas ut. Alltså, om alla tecken är blanka(space) ska repetitionen inte med i utdatafilen
                    // Kolla blanka
                    if (!IsArrayFylldMedBlankaTecken(repetitionsBytes))
                    {
                        // The number's width comes from the repetition count, or from
                        // FlestAntalVariablaRepetitioner for variable groups; 12 repetitions gives
                        // width 2, numbered " 1" to "12".
                        int antalStallenFor0 = GetIntegerStringLength(antalRepetitioner);
                        if (repGrupp.HarVariabeltAntalRepetitioner)
                        {
                            antalStallenFor0 = GetIntegerStringLength(
                                repGrupp.FlestAntalVariablaRepetitioner
                            );
                        }

                        // Output row layout is post key, repetition number, then the repetition
                        // bytes, so the post's key must already be set by key generation.
                        var repetitionsRad = new byte[
                            aktuellPost.Primarnyckel.Length + antalStallenFor0 + nyRepLangd
                        ];
                        byte[] aktuellPosttypPk = aktuellPost.Primarnyckel;
                        aktuellPosttypPk.CopyTo(repetitionsRad, 0);

                        // Only written repetitions are counted, so blank ones leave no gaps in the
                        // numbering.
                        repetitionCount++;
                        string repNummer = string.Format(
                            "{0," + antalStallenFor0.ToString() + "}",
                            repetitionCount
                        );
                        byte[] repNrBytes = System.Text.Encoding.ASCII.GetBytes(repNummer);
                        repNrBytes.CopyTo(repetitionsRad, aktuellPosttypPk.Length);

                        repetitionsBytes.CopyTo(
                            repetitionsRad,
                            aktuellPosttypPk.Length + repNrBytes.Length
                        );

                        string filnamn = aktuellPosttyp.FilnamnRepeterandeGrupp(
                            Konverteringsflaggor.Posttypsuppdelning,
                            Konverteringsflaggor.Ebcdic2Ascii,
                            repGrupp.Namn
                        );
                        SkrivUtRad(repetitionsRad, filnamn, repGrupp);
                    }
                }

                // Removes bytes repStart through repSlut, and antalFaltBorttagna moves later
                // groups back by the same amount.
                var newByteLine = new byte[rad.Length - repLangd];
                System.Array.Copy(rad, 0, newByteLine, 0, repStart);
                System.Array.Copy(rad, repSlut + 1, newByteLine, repStart, rad.Length - (repSlut + 1));
                rad = newByteLine;
                antalFaltBorttagna = antalFaltBorttagna + repLangd;
            }
        }

        return rad;
    }

    /// <summary>
    /// Reports once at least informationsbrytpunkt bytes have been read since the last report,
    /// sending total bytes over the breakpoint, capped at antalInformationsenheter. Example: a
    /// breakpoint of 10,000 with 35,000 bytes read sends 3.
    /// </summary>
    private void ReportProgress()
    {
        if (
            UpdateProgress != null
            && antalInformationsenheter > 0
            && relativTeckenraknare >= informationsbrytpunkt
        )
        {
            relativTeckenraknare = 0;
            int progress = System.Convert.ToInt32(teckenraknare / informationsbrytpunkt);
            if (progress > antalInformationsenheter)
            {
                progress = antalInformationsenheter;
            }
            UpdateProgress.Invoke(progress);
        }
    }

    /// <summary>
    /// Digit count of n, with a minus sign counted when n is negative; 2500 gives 4.
    /// </summary>
    private static int GetIntegerStringLength(int n) => (System.Convert.ToString(n)).Length;
}
