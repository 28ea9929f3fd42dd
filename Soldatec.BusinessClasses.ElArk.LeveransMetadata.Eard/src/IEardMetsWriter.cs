/*
 * Contract for writing a Paket's METS output to a named file.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Eard;

public interface IEardMetsWriter
{
    void WriteMetsToFile(Paket paketet, string fileName, Fil addmlfilen, Fil premisfilen, bool isRalfpaket);
}
