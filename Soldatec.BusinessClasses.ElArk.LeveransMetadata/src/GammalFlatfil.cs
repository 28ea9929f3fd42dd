/*
 * An old-style flat file made of GammalPosttyp record types. Adding a record type through
 * GamlaPosttyper calls DeriveMembers, which rederives each record type, rebuilds the name lookup,
 * and reads the record-type field's position from the first record type. HarKonverteringsbehov
 * combines the encoding, the record-type count and the record types' packed-field and
 * repeating-group flags. AnpassadKopiering produces a copy that keeps the file's settings but has
 * no record types, size, record count or checksum.
 */
using System;
using System.Collections.Generic;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class GammalFlatfil : Flatfil
{
    public GammalPosttypList GamlaPosttyper { get; private set; }

    public override IEnumerable<Posttyp> Posttyper => GamlaPosttyper;

    public GammalFlatfil()
    {
        GamlaPosttyper = new GammalPosttypList(this);
    }

    /// <summary>
    /// Maps record-type names to record types. It is rebuilt from scratch on every derivation.
    /// </summary>
    private Dictionary<string, GammalPosttyp> posttypDictionary = [];

    public override void DeriveMembers()
    {
        posttypDictionary.Clear();

        foreach (var p in GamlaPosttyper)
        {
            p.DeriveMembers();
            try
            {
                // A repeated name makes Add throw, and the catch keeps the earlier record type
                // under that name. A null name throws ArgumentNullException, which is also an
                // ArgumentException, so that record type is simply left out of the lookup.
                posttypDictionary.Add(p.Namn, p);
            }
            catch (ArgumentException)
            {
                //ignore
            }
        }

        Posttypsfalt = null;
        if (GamlaPosttyper.Count > 0)
        {
            // Only the first record type is searched, and the first field in it flagged as the
            // record-type field is used.
            foreach (GammaltFalt f in GamlaPosttyper[0].Falts)
            {
                if (f.IsPosttypFalt)
                {
                    Posttypsfalt = f;
                    break;
                }
            }
        }

        HarFleraPosttyper = GamlaPosttyper.Count > 1;
        HarPosttyp = Posttypsfalt != null;

        if (Posttypsfalt != null)
        {
            PosttypStart = Posttypsfalt.Start;
            PosttypSlut = Posttypsfalt.Slut;
            // Example: Start 1 and Slut 2 give a length of 2. If either bound is null, the length
            // is null.
            PosttypLangd = (PosttypSlut - PosttypStart) + 1;
        }
        else
        {
            PosttypStart = null;
            PosttypSlut = null;
            PosttypLangd = null;
        }
    }

    public Falt Posttypsfalt { get; private set; }

    public int? PosttypStart { get; private set; }

    public int? PosttypSlut { get; private set; }

    public int? PosttypLangd { get; private set; }

    public bool HarPosttyp { get; private set; }

    public bool HarFleraPosttyper { get; private set; }

    public GammalPosttyp GetPosttyp(string posttypsnamn)
    {
        // Returns null rather than throwing when no record type has the given name.
        if (posttypDictionary.TryGetValue(posttypsnamn, out var gammalPosttyp))
        {
            return gammalPosttyp;
        }

        return null;
    }

    public bool HarKonverteringsbehov
    {
        get
        {
            // Any one of these is enough to require conversion: EBCDIC encoding, more than one
            // record type, or a record type with packed fields or repeating groups.
            if (
                Teckenuppsattning.Equals("EBCDIC", StringComparison.OrdinalIgnoreCase) //konvertera
            )
            {
                return true;
            }
            else if (HarFleraPosttyper) //dela upp filen
            {
                return true;
            }

            foreach (var p in GamlaPosttyper)
            {
                if (p.HarPackadeFalt)
                {
                    return true;
                }

                if (p.HarRepeterandeGrupp)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returnerar en Flatfil med en klonad struktur men med all
    /// Posttyp-hierarki borttagen samt storlek och checksumma nollställda.
    /// </summary>
    public GammalFlatfil AnpassadKopiering()
    {
        // MemberwiseClone copies references, so the record-type list, the lookup and the event
        // list are replaced here to keep the copy from sharing them with the original. Paket and
        // the other references remain shared.
        var kopia = (GammalFlatfil)MemberwiseClone();
        kopia.GamlaPosttyper = new GammalPosttypList(kopia);
        kopia.posttypDictionary = [];
        kopia.PremisEventList = [];
        kopia.Storlek = null;

        kopia.AntalPoster = null;

        kopia.Checksumma = null;

        kopia.ChecksummaTyp = null;

        return kopia;
    }

    //Returns the suffix to append to the filename if an EBCDIC to ASCII conversion is necessary
    private string AndelseEfterEBCDICKonvertering()
    {
        var andelse = "";
        // Example: file "DATA" in EBCDIC becomes "DATA.A". Any other character set adds nothing.
        if (Teckenuppsattning.Equals("EBCDIC", StringComparison.OrdinalIgnoreCase))
        {
            andelse = ".A";
        }

        return andelse;
    }

    public string FilnamnEfterEBCDICKonvertering => Filnamn + AndelseEfterEBCDICKonvertering();
}
