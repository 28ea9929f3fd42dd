using System;
using System.Collections.Generic;
using System.Linq;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public abstract class Falt
{
    public string Namn { get; set; }

    public override string ToString() => Namn;
    public string Beskrivning { get; set; }
    public string Datatyp { get; set; }
    public string Kommentar { get; set; }

    /// <summary>
    /// Defaults to true until the field's values are examined.
    /// </summary>
    public bool IsBigInt { get; set; } = true;

    public int? Langd { get; set; }

    public int? VerkligLangd { get; set; }

    public string MaxvardeMetadata { get; set; }
    public string MinvardeMetadata { get; set; }

    public string MaxvardeFil { get; set; }
    public string MinvardeFil { get; set; }
    public bool Primarnyckel { get; set; }
    public List<string> FrammandeNycklar { get; private set; } = [];

    public List<Falt> FrammandeNyckelTill { get; private set; } = [];

    public int? RadIExcel { get; set; }
    public int? Slut { get; set; }
    public int? Start { get; set; }

    public Paket Paket { get; set; }

    public Posttyp Posttyp { get; internal set; }

    public bool Skapas { get; set; }

    public int FaltID { get; set; }
    public bool FaltStartSaknas { get; set; }
    public bool FaltStartHarFelFormat { get; set; }
    public bool FaltSlutSaknas { get; set; }
    public bool FaltSlutHarFelFormat { get; set; }
    public bool FaltLangdSaknas { get; set; }
    public bool FaltLangdHarFelFormat { get; set; }
    public bool PrimarNyckelKolumnHarFelVarde { get; set; }

    /// <summary>
    /// Throws if the field has not yet been added to a post type.
    /// </summary>
    public bool IsDelimited => Posttyp.IsDelimited;

    /// <summary>
    /// Assumes that Start and Langd are set and sets Slut.
    /// </summary>
    public void BeraknaSlut()
    {
        // Null if Start or Langd is null; for example Start 5 and Langd 3 give Slut 7, since the
        // positions are inclusive.
        Slut = Start + Langd - 1;
    }

    /// <summary>
    /// Assumes that Start and Slut are set and sets Langd.
    /// </summary>
    public void BeraknaLangd()
    {
        // Inverse of BeraknaSlut: Start 5 and Slut 7 give Langd 3.
        Langd = Slut - Start + 1;
    }

    internal virtual void DeriveMembers()
    {
        DeriveFrammandeNycklar();
    }

    //Fyller frammande nyckel listan med den faktiska referensen, tex om frammande nyckeln är 'tblA.Bb' hämta faltet även Bb från posttypen tblA
    //och lägg till detta falt till FrammandeNyckelTill
    protected abstract void DeriveFrammandeNycklar();

    /// <summary>
    /// Adds a reference only when exactly one post type and exactly one field in it match by exact,
    /// case-sensitive name; zero or duplicate matches add nothing and return false.
    /// </summary>
    protected bool AddFrammandeNyckelRef(
        IEnumerable<Posttyp> posttyper,
        string postnamn,
        string faltnamn
    )
    {
        // Find posttyp
        var matchingPosttyper = posttyper.Where(p => p.Namn == postnamn);
        if (matchingPosttyper.Count() != 1)
        {
            return false;
        }

        // Find falt
        var matchingFalts = matchingPosttyper.First().Falts.Where(f => f.Namn == faltnamn);
        if (matchingFalts.Count() != 1)
        {
            return false;
        }

        FrammandeNyckelTill.Add(matchingFalts.First());
        return true;
    }
}
