/*
 * A repeating group in an old record type: a field whose sub-fields, held in IngaendeFalt, repeat
 * AntalRepetitioner times within its length. Its methods compute lengths and position shifts from
 * the sub-fields' lengths and each field's NormaliseradFaltlangdsdifferens.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class RepeterandeGrupp : GammaltFalt
{
    private RepeterandeGrupp() { }

    public RepeterandeGrupp(Posttyp posttyp, string datatyp)
    {
        // Only REP_GRUPP_VAR marks the count as variable; any other data type leaves it fixed.
        if (datatyp == Datatyper.REP_GRUPP_VAR)
        {
            HarVariabeltAntalRepetitioner = true;
        }
        Posttyp = posttyp;
        IngaendeFalt = new FaltList<GammaltFalt>(posttyp);
    }

    public int? AntalRepetitioner { get; set; }

    public bool HarVariabeltAntalRepetitioner { get; set; }

    public int FlestAntalVariablaRepetitioner { get; set; }

    public FaltList<GammaltFalt> IngaendeFalt { get; internal set; }

    public bool HarPackadeFalt
    {
        get { return FinnsPackadeFalt(IngaendeFalt); }
    }

    public bool HarFillerFalt
    {
        get { return FinnsFillerFalt(IngaendeFalt); }
    }

    /// <summary>Faltlangd for ingaende fält per repetition i repeterande grupp</summary>
    public int IngaendeFaltLangd
    {
        // Uses integer division of the group length by the repetition count: 30 over 3 gives 10,
        // and 31 over 3 also gives 10. Both values must be set and the count must be non-zero.
        get { return Langd.Value / AntalRepetitioner.Value; }
    }

    public int AdderaIngaendeFaltlangder(int repeterandeGruppniva)
    {
        var langd = 0;
        foreach (var falt in IngaendeFalt)
        {
            // Sums only fields exactly one level below the given group level; deeper fields are
            // skipped.
            if (falt.Niva == repeterandeGruppniva + 1)
            {
                langd += falt.Langd.Value;
            }
        }

        return langd;
    }

    /// <summary>
    /// Adds each sub-field's difference once, unlike BeraknaNyRadlangd, which scales it by the
    /// repetition count.
    /// </summary>
    public int BeraknaNyGruppPostlangd(int nuvarandeGruppPostlangd)
    {
        var nyGruppPostlangd = nuvarandeGruppPostlangd;

        foreach (var falt in IngaendeFalt)
        {
            nyGruppPostlangd += falt.NormaliseradFaltlangdsdifferens;
        }

        return nyGruppPostlangd;
    }

    public int BeraknaNyRadlangd(int nuvarandeRadlangd)
    {
        var repAdditionellRadlangd = 0;

        foreach (var falt in IngaendeFalt)
        {
            repAdditionellRadlangd += falt.NormaliseradFaltlangdsdifferens;
        }

        // The per-repetition difference is multiplied by the repetition count. A current length of
        // 100, a difference of 2 and 5 repetitions give 110.
        return nuvarandeRadlangd + (repAdditionellRadlangd * AntalRepetitioner.Value);
    }

    public int PositionsforflyttningFramTillDettaFalt
    {
        get
        {
            var flyttning = 0;
            // Sums the differences of the record's fields that come before the first field named
            // like this group. Each field is cast to GammaltFalt.
            foreach (GammaltFalt falt in Posttyp.Falts)
            {
                if (falt.Namn == Namn) break;
                flyttning += falt.NormaliseradFaltlangdsdifferens;
            }

            return flyttning;
        }
    }
}
