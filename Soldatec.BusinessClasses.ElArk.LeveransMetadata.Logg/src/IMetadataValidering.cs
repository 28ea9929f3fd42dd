/*
 * Contract for validating a Paket and exposing a MetadataPaketlogg property.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

public interface IMetadataValidering
{
    MetadataPaketlogg Paketlogg { get; }

    /// <summary>
    /// Both flags default to false when called through this interface.
    /// </summary>
    void ValideraPaket(Paket paket, bool isRalf = false, bool isDisseminationValidation = false);
}
