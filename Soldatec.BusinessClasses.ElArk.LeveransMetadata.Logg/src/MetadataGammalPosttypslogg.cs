/*
 * Adds the rules for old-style post types to a post type log. The constructor stores the
 * GammalPosttyp that the Posttyp override returns and registers six single-value rules in the
 * inherited Validations list.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

public class MetadataGammalPosttypslogg : MetadataPosttypslogg
{
    GammalPosttyp GammalPosttyp { get; set; }
    public override Posttyp Posttyp { get { return GammalPosttyp; } }


    public MetadataEnkeltFel NyttFilnamnNamnKonvention { get; set; }

    public MetadataEnkeltFel UnderpostPekare { get; set; }
    public MetadataEnkeltFel UnderpostExistens { get; set; }


    public MetadataEnkeltFel ArPosttypsfaltVarde { get; set; }
    public MetadataEnkeltFel ArPosttypsfaltForekomst { get; set; }
    public MetadataEnkeltFel ArPosttypsfaltExistens { get; set; }


    public MetadataGammalPosttypslogg(GammalPosttyp posttyp)
    {
        GammalPosttyp = posttyp;

        // These rules follow anything the base class registered. UnderpostPekare and the three
        // ArPosttypsfalt rules have no correct message, so they never appear in a correct list.
        NyttFilnamnNamnKonvention = Validations.New("Nytt filnamn följer inte namnkonvention.", "Nytt filnamn följer namnkonvention.");
        UnderpostPekare = Validations.New("Underposten pekar på sig själv.");
        UnderpostExistens = Validations.New("Posttypen i 'Underpost till'-kolumnen existerar inte.", "Posttypen i 'Underpost till'-kolumnen existerar.");
        ArPosttypsfaltVarde = Validations.New("Något annat än 'Ja' är angivet i 'Är posttypsfält'.");
        ArPosttypsfaltForekomst = Validations.New("'Är posttypsfält' är angivet i flera fält.");
        ArPosttypsfaltExistens = Validations.New("'Är posttypsfält' är inte ifyllt.");
    }
}
