/*
 * Abstract base for a record type in a flat file: subclasses supply the fields through Falts, and
 * this class derives the key fields, the delimited flag and the record length from them.
 * DeriveMembers, which Paket.DeriveMembers calls for each record type, first has every field
 * derive its own members and then fills the key collections, IsDelimited, PostlangdSaknas and
 * Postlangd. The key collections stay null until it has run.
 */
using System.Collections.ObjectModel;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public abstract class Posttyp
{
    public abstract IEnumerable<Falt> Falts { get; }

    public string Namn { get; set; }

    public override string ToString()
    {
        return Namn;
    }

    public int Postlangd { get; set; }

    public int? RadIExcel { get; set; }

    public Paket Paket { get; set; }

    public bool FinnsIFlatfilen { get; set; }

    public bool PostlangdSaknas { get; set; }

    public bool PostlangdHarFelFormat { get; set; }

    public bool IsDelimited { get; set; }

    /// <summary>
    /// Requires at least one field and a set end position on the last one; otherwise Last or Value
    /// throws.
    /// </summary>
    public virtual int HamtaSistaFaltetsSlutPos()
    {
        return Falts.Last().Slut.Value;
    }

    public virtual void DeriveMembers()
    {
        var primarnyckelFalt = new List<Falt>();
        foreach (var falt in Falts)
        {
            falt.DeriveMembers();
            if (falt.Primarnyckel)
            {
                primarnyckelFalt.Add(falt);
            }
        }

        PrimarnyckelFalt = primarnyckelFalt.AsReadOnly();
        HarPrimarnyckel = PrimarnyckelFalt.Count > 0;
        PrimarnyckelFaltLangd = 0;
        foreach (var faltet in PrimarnyckelFalt)
        {
            // Fields without a length add 0, so keys of lengths 4 and 6 give 10.
            PrimarnyckelFaltLangd += faltet.Langd.HasValue ? faltet.Langd.Value : 0;
        }


        var frammandeNyckelFalt = new List<Falt>();
        foreach (var falt in Falts)
        {
            if (falt.FrammandeNycklar.Count > 0)
            {
                frammandeNyckelFalt.Add(falt);
            }
        }

        FrammandeNyckelFalt = frammandeNyckelFalt.AsReadOnly();

        IsDelimited = (FirstFlatfil != null && FirstFlatfil.Filformat != null && FirstFlatfil.FilFormatInfo.Type == FileFormatType.Separated);

        // With no fields, or an unset end on the last field, Postlangd keeps its earlier value.
        PostlangdSaknas = !Falts.Any() || Falts.Last().Slut == null;
        if (!PostlangdSaknas)
        {
            Postlangd = Falts.Last().Slut.Value;
        }
    }

    /// <summary>
    /// An old record type returns its own flat file. Any other record type searches the package's
    /// flat files for one whose Postnamn equals Namn, and the result is null if none matches.
    /// </summary>
    public Flatfil FirstFlatfil
    {
        get
        {
            if (this is GammalPosttyp)
            {
                return (this as GammalPosttyp).Flatfil;
            }

            return Paket.AllaFlatfiler.FirstOrDefault(flatfilen => (flatfilen as NyFlatfil).Postnamn == Namn);
        }
    }

    #region Synliggör primærnycklar och främmande nycklar

    /// <summary>
    /// Primarnyckelfält i posten.
    /// </summary>
    public ReadOnlyCollection<Falt> PrimarnyckelFalt { get; private set; }

    public int PrimarnyckelFaltLangd { get; private set; }

    public bool HarPrimarnyckel { get; private set; }

    /// <summary>
    /// Fält som anses vara främmande nycklar i posten.
    /// </summary>
    public ReadOnlyCollection<Falt> FrammandeNyckelFalt { get; private set; }

    #endregion

    public bool FinnsFaltnamnet(string faltnamn)
    {
        var finns = false;
        foreach (var falt in Falts)
        {
            if (falt.Namn.Equals(faltnamn, StringComparison.OrdinalIgnoreCase))
            {
                finns = true;
            }
        }

        return finns;
    }

    /// <summary>
    /// Appends a growing counter to the current candidate, not to the original name. If "Belopp"
    /// and "Belopp1" both exist, the result is "Belopp12".
    /// </summary>
    public string HamtaUniktFaltnamn(string faltnamn)
    {
        var uniktFaltnamn = faltnamn;
        var siffraSomLaggsPaSlutet = 0;

        while (FinnsFaltnamnet(uniktFaltnamn))
        {
            siffraSomLaggsPaSlutet++;
            uniktFaltnamn += siffraSomLaggsPaSlutet.ToString();
        }

        return uniktFaltnamn;
    }

    protected Posttyp()
    {
    }
}
