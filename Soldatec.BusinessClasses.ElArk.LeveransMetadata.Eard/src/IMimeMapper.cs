/*
 * Contract mapping a Fil to a MIME type string.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;

public interface IMimeMapper
{
    string GetMimeType(Fil fil);
}
