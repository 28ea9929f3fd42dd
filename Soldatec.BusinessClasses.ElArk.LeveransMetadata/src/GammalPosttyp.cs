/*
 * A record type in an old flat file. Its fields are kept in a FaltList, so adding a field
 * rederives the record type. DeriveMembers reads Flatfil.Paket, so the record type must already
 * belong to a flat file before fields are added. The derivation recomputes the record-type field,
 * the repeating groups, the packed and filler flags, the child record types, the line-length
 * change after conversion and the file-name suffix used when the file is split by record type. The
 * file-name methods combine the EBCDIC suffix, that split suffix and a group name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class GammalPosttyp : Posttyp
{
    private GammalPosttyp parent;
    /// <summary>
    /// Child record types. Entries are added by the child's Parent setter, not by this record type.
    /// </summary>
    private List<GammalPosttyp> underliggandePosttyperChangeable = [];
    private string andelseEfterPosttypsuppdelning;
    /// <summary>
    /// The sum of the fields' normalised length differences, set by DeriveMembers.
    /// </summary>
    private int radlangdsdifferens;

    public GammalPosttyp()
    {
        GamlaFalt = new FaltList<GammaltFalt>(this);
    }

    public FaltList<GammaltFalt> GamlaFalt { get; private set; }

    public override IEnumerable<Falt> Falts => GamlaFalt;

    public GammalFlatfil Flatfil { get; set; }

    public int PTypStart { get; set; }

    public int PTypSlut { get; set; }

    public string DelAvPosttyp { get; set; }

    public string NyttFilnamn { get; set; }

    public GammalPosttyp Parent
    {
        get { return parent; }
        set
        {
            parent = value;
            // Each assignment appends this record type to the new parent's child list. Nothing is
            // removed from an earlier parent.
            parent?.underliggandePosttyperChangeable.Add(this);
        }
    }

    public bool HarRepGruppMedVarAntalRepetitioner { get; private set; }

    public RepeterandeGrupp RepGruppMedVarAntalRepetitioner { get; private set; }

    public int BeraknaNyRadlangd(int nuvarandeRadlangd)
    {
        // Example: a current line length of 80 with a difference of 5 gives 85.
        return nuvarandeRadlangd + radlangdsdifferens;
    }

    public override void DeriveMembers()
    {
        base.DeriveMembers();
        Paket = Flatfil.Paket;

        foreach (var f in GamlaFalt)
        {
            if (f.IsPosttypFalt)
            {
                // Posttypsfalt is not cleared before this loop, so an earlier match stays in place
                // when no field is flagged now.
                Posttypsfalt = f;
                break;
            }
        }

        var repeterandeGrupper = new List<RepeterandeGrupp>();
        // Only top-level fields are examined. If several groups have a variable repetition count,
        // the last one wins, and the flag is never reset to false here.
        foreach (var f in Falts)
        {
            if (f is RepeterandeGrupp)
            {
                var rg = f as RepeterandeGrupp;
                if (rg.HarVariabeltAntalRepetitioner)
                {
                    HarRepGruppMedVarAntalRepetitioner = true;
                    RepGruppMedVarAntalRepetitioner = rg;
                }

                repeterandeGrupper.Add(rg);
            }
        }

        RepeterandeGrupper = repeterandeGrupper.AsReadOnly();
        HarRepeterandeGrupp = RepeterandeGrupper.Count > 0;

        // Both checks also look inside the fields of repeating groups, at every depth.
        HarPackadeFalt = GammaltFalt.FinnsPackadeFalt(GamlaFalt);
        HarFillerFalt = GammaltFalt.FinnsFillerFalt(GamlaFalt);

        // AsReadOnly wraps the live list, so children added later appear in it.
        // HarUnderliggandePosttyp changes only on the next derivation.
        UnderliggandePosttyper = underliggandePosttyperChangeable.AsReadOnly();
        HarUnderliggandePosttyp = UnderliggandePosttyper.Count > 0;

        radlangdsdifferens = 0;
        // Example: a packed_dec field of length 4 adds 4 and a zoned_dec field adds 1, giving a
        // difference of 5.
        foreach (var f in GamlaFalt)
        {
            radlangdsdifferens += f.NormaliseradFaltlangdsdifferens;
        }

        andelseEfterPosttypsuppdelning = "";
        // Example: with several record types, Namn "KUND" gives ".KUND". A non-blank NyttFilnamn
        // such as "K1" overrides it to ".K1", and with a single record type the suffix is empty.
        if ((Flatfil != null) && (Flatfil.HarFleraPosttyper))
        {
            andelseEfterPosttypsuppdelning = "." + Namn;

            if ((NyttFilnamn != null) && (NyttFilnamn.Trim().Length > 0))
            {
                andelseEfterPosttypsuppdelning = "." + NyttFilnamn;
            }
        }
    }

    public Falt Posttypsfalt { get; private set; }

    public ReadOnlyCollection<RepeterandeGrupp> RepeterandeGrupper { get; private set; }

    public bool HarRepeterandeGrupp { get; private set; }

    public bool HarPackadeFalt { get; private set; }

    public bool HarFillerFalt { get; private set; }

    public ReadOnlyCollection<GammalPosttyp> UnderliggandePosttyper { get; private set; }

    public bool HarUnderliggandePosttyp { get; private set; }

    public override int HamtaSistaFaltetsSlutPos()
    {
        // Returns -1 when there is no level-1 field. A null Niva counts as level 1. The last
        // level-1 field in list order wins, and its Slut must be set.
        var sistaSlutPos = -1;
        foreach (var f in GamlaFalt)
        {
            if (f.Niva.GetValueOrDefault(1) == 1)
            {
                sistaSlutPos = f.Slut.Value;
            }
        }

        return sistaSlutPos;
    }

    public void TaBortHierarkiskaUppgifter()
    {
        parent = null;
        underliggandePosttyperChangeable = [];
        // Rederiving refreshes the child collection and its flag from the emptied list.
        DeriveMembers();
    }

    public string FilnamnRepeterandeGrupp(
        bool posttypsuppdelning,
        bool ebcdic2ascii,
        string faltnamn
    )
    {
        return FilnamnEfterKonverteringar(posttypsuppdelning, ebcdic2ascii, true, faltnamn);
    }

    public string FilnamnEfterKonverteringar(bool posttypsuppdelning, bool ebcdic2ascii)
    {
        return FilnamnEfterKonverteringar(posttypsuppdelning, ebcdic2ascii, false, "");
    }

    public string FilnamnEfterKonverteringar(
        bool posttypsuppdelning,
        bool ebcdic2ascii,
        bool isRepeterandeGrupp,
        string faltnamn
    )
    {
        // Example: file "DATA" in EBCDIC with conversion, splitting and group field "BELOPP", for
        // record type "KUND", gives "DATA.A.KUND.BELOPP". The ebcdic2ascii flag adds ".A" only if
        // the file's character set is EBCDIC.
        var nyttFilnamn = Flatfil.Filnamn;
        if (ebcdic2ascii)
        {
            nyttFilnamn = Flatfil.FilnamnEfterEBCDICKonvertering;
        }

        if (posttypsuppdelning)
        {
            nyttFilnamn = nyttFilnamn + andelseEfterPosttypsuppdelning;
        }

        if (isRepeterandeGrupp)
        {
            nyttFilnamn = nyttFilnamn + "." + faltnamn;
        }

        return nyttFilnamn;
    }
}
