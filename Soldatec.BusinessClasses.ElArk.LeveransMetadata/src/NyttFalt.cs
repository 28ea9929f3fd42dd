/*
 * Field of a new-format record type. Derivation links it to its NyPosttyp and package, and then
 * rebuilds its foreign-key links from "posttyp.falt" strings.
 */
using System;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class NyttFalt : Falt
{
    public NyPosttyp NyPosttyp { get; set; }

    internal override void DeriveMembers()
    {
        base.DeriveMembers();
        NyPosttyp = Posttyp as NyPosttyp;
        Paket = Posttyp.Paket;
    }

    protected override void DeriveFrammandeNycklar()
    {
        // The links are cleared first, so that repeated derivation does not duplicate references.
        FrammandeNyckelTill.Clear();
        foreach (var nyckelStr in FrammandeNycklar)
        {
            if (GetFrammandeNyckeldelar(nyckelStr, out var posttypnamn, out var faltnamn))
            {
                AddFrammandeNyckelRef(Paket.Posttyps, posttypnamn, faltnamn);
            }
        }
    }

    public static bool GetFrammandeNyckeldelar(string nyckelStr, out string postnamn, out string faltnamn)
    {
        postnamn = faltnamn = null;
        var splitNyckel = nyckelStr?.Split('.');
        // "Kund.Id" gives "Kund" and "Id". A null string, a string without a dot, or one with two
        // dots returns false and leaves both outputs null.
        if (splitNyckel == null || splitNyckel.Length != 2)
        {
            return false;
        }

        postnamn = splitNyckel[0];
        faltnamn = splitNyckel[1];
        return true;
    }
}
