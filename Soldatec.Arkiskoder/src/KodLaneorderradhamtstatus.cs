namespace Soldatec.Arkiskoder;

/// <summary>
/// Fetch state of a row; Hämtfel and Återfel mark a failed fetch and a failed return.
/// </summary>
public class KodLaneorderradhamtstatus
{
    /// <summary>
    /// Raden ska hämtas ut i pallen
    /// </summary>
    public const int EjHämtad = 1;

    /// <summary>
    /// Raden är hämtad
    /// </summary>
    public const int Hämtad = 2;
    /// <summary>
    /// Raden är åter
    /// </summary>
    public const int Åter = 3;
    /// <summary>
    /// Raden ej hämtad
    /// </summary>
    public const int Hämtfel = 4;
    /// <summary>
    /// Raden är ej åter
    /// </summary>
    public const int Återfel = 5;
}
