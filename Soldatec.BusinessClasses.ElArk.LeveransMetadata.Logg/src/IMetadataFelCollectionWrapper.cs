/*
 * Gives implementers one read-only way to expose a non-generic collection.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;
using System.Collections;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Logg;

public interface IMetadataFelCollectionWrapper
{
    ICollection Collection { get; }
}
