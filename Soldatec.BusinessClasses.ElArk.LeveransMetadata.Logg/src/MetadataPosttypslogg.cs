using System.Collections.Generic;
using System.Linq;
using Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

/// <summary>
///     Håller reda på fel och varningar inom en posttyp utifrån innehållet i paketet.
///     NB! Klassen är abstrakt, typcasta till relevant klass och skicka med
/// </summary>
public abstract class MetadataPosttypslogg
{
    /// <summary>
    /// Both record name checks and the field name list are created for every record type;
    /// subclasses add their own checks after this constructor runs.
    /// </summary>
    public MetadataPosttypslogg()
    {
        PostnamnExistens = Validations.New("Posttyp saknas.");
        PostnamnNamnkonvention = Validations.New("Posttypen följer inte namnkonventionen.", "Posttypen följer namnkonventionen.");

        Faltnamnskolumn = new MetadataFelIndexerade<string, Falt>("Följande fältnamn är inte unika:", "Samtliga fältnamn är unika.");
        // Registered so its correct message appears in KorrektLista; its errors are counted
        // separately through FelDictionary.
        Validations.Add(Faltnamnskolumn);
    }

    #region paket-posttyp

    /// <summary>
    ///     Exempelvis Posttyp.Handelse.
    /// </summary>
    public abstract Posttyp Posttyp { get; }

    /// <summary>
    ///     <c>postnamn:existens</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel PostnamnExistens { get; set; }

    /// <summary>
    ///     <c>postnamn:namnkonvention</c> | Enkeltfel
    /// </summary>
    public MetadataEnkeltFel PostnamnNamnkonvention { get; set; }

    /// <summary>
    ///     <c>falt</c> | Förteckning över fält som finns mer än en gång i samma posttyp.
    /// </summary>
    public MetadataFelIndexerade<string, Falt> Faltnamnskolumn { get; set; }


    public List<MetadataFaltlogg> FaltloggLista { get; private set; } = new List<MetadataFaltlogg>();

    /// <summary>
    ///     Samlingslista för alla skapade <c>ValidationItem</c>-objekt i logg-nivåerna under.
    /// </summary>
    protected ValidationList Validations { get; private set; } = new ValidationList();

    #endregion

    #region åtkomstmetoder

    /// <returns>Returnerar en lista med alla fel i <c>Validations</c>-listan.</returns>
    public virtual List<string> EnklaFel => Validations.HamtaEnklaFel();

    /// <returns>Returnerar en lista med alla korrektmeddelanden i <c>Validations</c>-listan.</returns>
    public virtual List<string> KorrektLista => Validations.HamtaKorrektlista();

    /// <returns>Returnerar totala felantalet för posttypen, men exkluderar fel i fältlistan.</returns>
    public int AntalFelPaPosttypsniva => 0 + EnklaFel.Count + Faltnamnskolumn.FelDictionary.Count;

    /// <returns>Returnerar totala felantalet för posttypen.</returns>
    public int AntalFel => AntalFelPaPosttypsniva + FaltloggLista.Sum(l => l.EnklaFel.Count);

    /// <returns>Returnerar totala varningsantalet för posttypen, men exkluderar varningar från fältlistan.</returns>
    public static int AntalVarningarPaPosttypsniva => 0;

    /// <returns>Returnerar totala varningsantalet för posttypen.</returns>
    public int AntalVarningar => AntalVarningarPaPosttypsniva + FaltloggLista.Sum(f => f.VarningsLista.Count);

    #endregion
}
