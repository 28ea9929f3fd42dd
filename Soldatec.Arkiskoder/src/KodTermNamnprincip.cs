namespace Soldatec.Arkiskoder;

/// <summary>
/// Naming principles for term forms; they set how spelling and capitals are stored.
/// </summary>
public class KodTermNamnprincip
{
    /// <summary>
    /// Modern stavning och löpande skrift/versaler
    /// </summary>
    public const int ModernStavning = 1;

    /// <summary>
    /// Äldre stavning (original) och versaler (ursprunglig skiljetecken), special- och ligatur-
    /// tecken betraktas som skiljetecken och skrivs med versaler i den citerade stavningen
    /// </summary>
    public const int AldreCiteradStavning = 2;

    /// <summary>
    /// Äldre stavning normaliserad enligt normaliseringsantavlan
    /// är för ord (termstatus 'o') och är för förkortning (termstatus 'f')
    /// och versaler (ursprunglig skiljetecken), special- och ligatur-
    /// tecken betraktas som skiljetecken och skrivs med versaler i den citerade stavningen
    /// </summary>
    public const int AldreNormaliseradStavning = 3;
}
