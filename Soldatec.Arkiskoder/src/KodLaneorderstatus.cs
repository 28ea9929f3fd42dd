namespace Soldatec.Arkiskoder;

/// <summary>
/// Loan-order statuses go up in steps of ten in workflow order, so a comparison like status &lt;
/// Avslutad tests progress.
/// </summary>
public class KodLaneorderstatus
{
    /// <summary>
    /// Lånebeställningen är inkommen till ML och kan behandlas i rutinflödet
    /// </summary>
    public const int Inkommen = 10;

    /// <summary>
    /// Kundkontakt behövs för att exempelvis klargöra vilket material som önskas och om
    /// lånebeställningen kan tas emot
    /// </summary>
    public const int Kundkontakt = 20;

    /// <summary>
    /// Lånebeställningen som är sanktionerad av kundansvarig personal som 
    /// informerat kunden om ev. krav vid användning
    /// </summary>
    public const int Godkänd = 30;

    /// <summary>
    /// Lånebeställningen har hämtats och finns tillgänglig för utlån i expeditionen
    /// </summary>
    public const int Hämtad = 40;

    /// <summary>
    /// Expeditionsledaren har godkänt utlån till kund. 
    /// </summary>
    public const int Utlämnad = 50;
        
    /// <summary>
    /// Lånebeställningen har blivit återlämnad av kund eller återlämnad av intern
    /// beställare efter fjärrlån eller omflyttning.
    /// </summary>
    public const int Avslutad = 60;

    /// <summary>
    /// Hela eller delar av lånebeställningen makuleras, t.ex.
    /// - arkivmaterialet finns inte i ML:s magasin
    /// - arkivmaterialet är redan utlånat/inskickat till förvarare
    /// - arkivmaterialet är under retablering
    /// - arkivmaterialet är skyddat eller offentlighetsprövat
    /// </summary>
    public const int Makulerad = 70;
}
