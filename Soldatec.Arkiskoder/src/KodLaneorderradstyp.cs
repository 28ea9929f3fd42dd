namespace Soldatec.Arkiskoder;

/// <summary>
/// Kinds of loan-order rows; a Fritext row has no identity number.
/// </summary>
public class KodLaneorderradstyp
{
    /// <summary>
    /// Avser ett arkivmaterial som registreras med identitetsnummer
    /// </summary>
    public const int Arkis = 1;

    public const int Fritext = 2;
}
