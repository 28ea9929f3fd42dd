namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;




// OBS: Denna datamodell finns parallell med LeveransMetadata.MetadataGammaltFaltlogg.

/// <summary>
/// Datamodell för validering av nya metadataleveranser, dvs filer som endast innehåller
/// EN posttyp
/// </summary>
public class MetadataNyttFaltlogg : MetadataFaltlogg
{
    public NyttFalt NyttFalt { get; private set; }

    /// <summary>
    /// Adds no rules; the base constructor sets up all field checks for new deliveries.
    /// </summary>
    public MetadataNyttFaltlogg(NyttFalt nyttFalt)
        : base(nyttFalt)
    {
        NyttFalt = nyttFalt;
    }

    public override Falt Falt { get { return NyttFalt; } }
}
