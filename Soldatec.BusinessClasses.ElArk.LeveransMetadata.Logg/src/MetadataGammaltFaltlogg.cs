/*
 * Extends the field log with field level and repeating-group rules, and the stored GammaltFalt is
 * what the Falt override returns.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;




/// <summary>
/// Datamodell för validering av gamla metadataleveranser, dvs filer som innehåller
/// flera posttyper
/// </summary>
public class MetadataGammaltFaltlogg : MetadataFaltlogg
{
    public override Falt Falt
    {
        get { return GammaltFalt; }
    }

    GammaltFalt GammaltFalt { get; set; }


    #region MetadataEnkeltFel
    public MetadataEnkeltFel FaltnivaExistens { get; set; }
    public MetadataEnkeltFel FaltnivaTillatetVarde { get; set; }
    public MetadataEnkeltFel FaltnivaVanligtFalt { get; set; }
    public MetadataEnkeltFel FaltnivaRepeterandeGrupp { get; set; }
    public MetadataEnkeltFel RepeterandeGruppIngaendeFalt { get; set; }
    public MetadataEnkeltFel RepeterandeGruppRepetitioner { get; set; }
    public MetadataEnkeltFel RepeterandeGruppVarSist { get; set; }
    #endregion

    /// <summary>
    /// The base constructor runs first, so all shared field rules come before these seven in the
    /// list and in the log. For example, "Fältnivå saknas." is reported after "Fältbeskrivning
    /// saknas." when both fail. The base also reads the field's Paket and FrammandeNycklar, so a
    /// null field fails before this body runs.
    /// </summary>
    public MetadataGammaltFaltlogg(GammaltFalt falt)
        : base(falt)
    {
        GammaltFalt = falt;

        FaltnivaExistens = Validations.New("Fältnivå saknas.");
        FaltnivaTillatetVarde = Validations.New("Fältnivå ska vara 1 eller 2.");
        // Level 1 for plain fields and level 2 for repeating-group members are separate rules, and
        // FaltnivaTillatetVarde covers values other than 1 and 2.
        FaltnivaVanligtFalt = Validations.New("Fältnivå ska vara 1 för fält som inte ingår i repeterande grupp.", "Fältnivå är angiven som 1 för fält som inte ingår i repeterande grupp.");
        FaltnivaRepeterandeGrupp = Validations.New("Fältnivå ska vara 2 för fält som ingår i repeterande grupp.", "Fältnivå är angiven som 2 för fält i repeterande grupp.");

        RepeterandeGruppIngaendeFalt = Validations.New("Den repeterande gruppen saknar ingående fält.");
        RepeterandeGruppRepetitioner = Validations.New("Angiven 'längd / slutposition' för den repeterande gruppen stämmer INTE. Antalet repetitioner blir ojämna.",
                                                    "Angiven 'längd / slutposition' för den repeterande gruppen stämmer.");

        RepeterandeGruppVarSist = Validations.New("Variabel repeterande grupp måste ligga sist i posttypen.",
                                                    "Variablel repeterande grupp ligger sist i posttypen.");
    }
}
