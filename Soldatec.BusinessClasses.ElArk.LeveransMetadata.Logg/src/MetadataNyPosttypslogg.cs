namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;




/// <summary>
/// Datamodell för validering av nya metadataleveranser, dvs filer som endast innehåller
/// EN posttyp
/// </summary>
public class MetadataNyPosttypslogg : MetadataPosttypslogg
{
    /// <summary>
    /// Adds no rules of its own; only the base class rules apply.
    /// </summary>
    public MetadataNyPosttypslogg(NyPosttyp posttyp)
    {
        NyPosttyp = posttyp;
    }

    NyPosttyp NyPosttyp { get; set; }
    public override Posttyp Posttyp { get { return NyPosttyp; } }
}
