namespace Soldatec.Arkiskoder;

/// <summary>
/// Reconciliation statuses for a loan-order row; only Ok lets the row be fetched.
/// </summary>
public class KodLaneorderradsstatus
{
    public const int EjOk = 1;

    /// <summary>
    /// Raden är avstämd mot utdraget eller register av icke-arkivmaterial och ska hämtas ut i pallen
    /// Kan raden sättas denna status finns möjlighet att hämta ut arkivenheten
    /// </summary>
    public const int Ok = 2;

    public const int Struken = 3;

    public const int Oviss = 4;
}
