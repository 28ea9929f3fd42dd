namespace Soldatec.Arkiskoder;

/// <summary>
/// API access levels; the lowest, 1, means no access.
/// </summary>
public class KodApiAccess
{
    /// <summary>
    /// Ingen access
    /// </summary>
    public const int IngenAccess = 1;

    /// <summary>
    /// Åtkomst till alla rader med rättighetsmärkning och åldre än 110 år finns
    /// </summary>
    public const int RättighetsmärktOchÄldreÄn110ÅrFinns = 2;
}
