/*
 * A field of an old-style record type. DeriveMembers computes how the field's length changes on
 * conversion, flags packed, zoned and filler data types, records membership in a repeating group
 * and repeats the derivation for a group's own fields. The static helpers search fields
 * recursively through groups. Foreign keys of the form "file.record.field" are split and resolved
 * against the package's flat files into FrammandeNyckelTill.
 */
using System;
using System.Linq;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class GammaltFalt : Falt
{
    public bool IsPosttypFalt { get; set; }

    public string ArPosttypsfaltVarde { get; set; }

    /// <summary>
    /// Level 1 means a top-level field. HamtaSistaFaltetsSlutPos treats null the same way.
    /// </summary>
    public int? Niva { get; set; } = 1;

    public RepeterandeGrupp RepeterandeGrupp { get; set; }

    public bool FaltNivaSaknas { get; set; }

    public bool FaltNivaHarFelFormat { get; set; }

    public GammalPosttyp GammalPosttyp { get; set; }

    public int NormaliseradFaltlangdsdifferens { get; private set; }

    public bool IsPackatFalt { get; private set; }

    public bool IsFillerFalt { get; private set; }

    public bool IngarIRepeterandeGrupp { get; private set; }

    internal override void DeriveMembers()
    {
        base.DeriveMembers();
        // This requires that the field's record type is a GammalPosttyp already attached to a flat
        // file. Otherwise the next line dereferences null.
        GammalPosttyp = Posttyp as GammalPosttyp;
        Paket = GammalPosttyp.Flatfil.Paket;

        if (Datatyp == null)
        {
            NormaliseradFaltlangdsdifferens = 0;
        }
        else if (Datatyp.Equals("packed_dec", StringComparison.OrdinalIgnoreCase))
        {
            // A packed_dec field grows by its own length, so Langd must be set. Example: a Langd
            // of 5 gives 5.
            NormaliseradFaltlangdsdifferens = Langd.Value;
        }
        else if (Datatyp.Equals("zoned_dec", StringComparison.OrdinalIgnoreCase))
        {
            NormaliseradFaltlangdsdifferens = 1;
        }
        else
        {
            NormaliseradFaltlangdsdifferens = 0;
        }

        // Both packed_dec and zoned_dec count as packed. Type names are compared ignoring case.
        IsPackatFalt =
            (Datatyp != null)
            && (
                (Datatyp.Equals("packed_dec", StringComparison.OrdinalIgnoreCase))
                || (Datatyp.Equals("zoned_dec", StringComparison.OrdinalIgnoreCase))
            );

        IsFillerFalt = (Datatyp != null) && Datatyp.Equals("filler", StringComparison.OrdinalIgnoreCase);
        // Membership is read from the RepeterandeGrupp property, which is set from outside this
        // class.
        IngarIRepeterandeGrupp = RepeterandeGrupp != null;

        //Repeterande grupper innehåller falt, kolla även efter packade falt där
        if (this is RepeterandeGrupp)
        {
            // A group's inner fields are derived too, so their flags are current for the recursive
            // searches below.
            foreach (var f in (this as RepeterandeGrupp).IngaendeFalt)
            {
                f.DeriveMembers();
            }
        }
    }

    internal static bool FinnsPackadeFalt(FaltList<GammaltFalt> faltList)
    {
        foreach (var f in faltList)
        {
            if (f.IsPackatFalt)
            {
                return true;
            }

            // The search is depth-first and stops at the first match, whether at the top level or
            // inside a group.
            if (f is RepeterandeGrupp && FinnsPackadeFalt((f as RepeterandeGrupp).IngaendeFalt))
            {
                return true;
            }
        }

        return false;
    }

    internal static bool FinnsFillerFalt(FaltList<GammaltFalt> faltList)
    {
        foreach (var f in faltList)
        {
            if (f.IsFillerFalt)
            {
                return true;
            }

            if (f is RepeterandeGrupp && FinnsFillerFalt((f as RepeterandeGrupp).IngaendeFalt))
            {
                return true;
            }
        }

        return false;
    }

    public bool FyllFrammandeNyckelLista(string filnamn, string postnamn, string faltnamn)
    {
        // Single throws when no flat file, or more than one, has this name. The file names are
        // compared exactly.
        var matchingFlatfil = Paket.AllaFlatfiler.Single(f => f.Filnamn == filnamn);
        return AddFrammandeNyckelRef(matchingFlatfil.Posttyper, postnamn, faltnamn);
    }

    protected override void DeriveFrammandeNycklar()
    {
        // Cleared first so that repeated derivations do not add references twice. Keys that cannot
        // be split or matched are skipped without an error.
        FrammandeNyckelTill.Clear();
        foreach (var fn in FrammandeNycklar)
        {
            if (GetFrammandeNyckeldelar(fn, out var fil, out var post, out var falt))
            {
                // A missing file is skipped, but two old flat files with the same name make
                // SingleOrDefault throw.
                var matchingFlatfil = Paket.GamlaFlatfiler.SingleOrDefault(f => f.Filnamn == fil);

                if (matchingFlatfil != null)
                {
                    AddFrammandeNyckelRef(matchingFlatfil.GamlaPosttyper, post, falt);
                }
            }
        }
    }

    //Returnerar str i tre olika delar (om möjligt), filnamn, postnamn & fältnamn
    public static bool GetFrammandeNyckeldelar(string nyckelStr, out string filnamn, out string postnamn, out string faltnamn)
    {
        string[] nyckeldelar;
        filnamn = postnamn = faltnamn = null;
        nyckeldelar = nyckelStr?.Split('.');

        // A key with fewer than three dot-separated parts returns false and leaves all three
        // outputs null.
        if (nyckeldelar == null || nyckeldelar.Length < 3)
        {
            return false;
        }

        // The last two parts are the field and the record, and everything before them is the file
        // name. Example: "kund.dat.POST.NR" gives file "kund.dat", record "POST" and field "NR",
        // so file names containing dots survive.
        faltnamn = nyckeldelar.Last();
        postnamn = nyckeldelar[nyckeldelar.Length - 2];

        filnamn = "";
        foreach (var str in nyckeldelar.Take(nyckeldelar.Length - 2))
        {
            filnamn += str + ".";
        }

        // Removes the trailing dot added by the loop.
        filnamn = filnamn.Substring(0, filnamn.Length - 1);

        return true;
    }
}
