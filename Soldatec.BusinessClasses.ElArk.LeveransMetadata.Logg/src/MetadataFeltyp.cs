/*
 * Two-valued enum: Fel has underlying value 0, Varning has 1.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg
{
    public enum MetadataFeltyp
    {
        Fel, Varning
    }
}
