/*
 * Holders for the PREMIS description of a whole batch: one package object, one object per file,
 * and the batch events. PremisFileObject keeps size and digest values as strings. All collections
 * start empty with private setters, so they are filled in place.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public class PremisAgent
{
    public string AgentIdentifierType { get; set; }

    public string AgentIdentifierValue { get; set; }

    public string AgentName { get; set; }

    public string AgentType { get; set; }
}

public class PremisRelationship
{
    public string RelationshipType { get; set; }

    public string RelationshipSubType { get; set; }

    public string RelatedObjectIdentifierValue { get; set; }
}

public class PremisFileObject
{
    public string ObjectIdentifierValue { get; set; }

    public string PreservationLevelValue { get; set; }

    public string ContentLocationValue { get; set; }

    public string StorageMedium { get; set; }

    public string Size { get; set; }

    public string FormatName { get; set; }

    public string MessageDigestAlgorithm { get; set; }

    public string MessageDigest { get; set; }

    public string MessageDigestOriginator { get; set; }

    /// <summary>
    /// Each entry gives a type, a subtype and a related identifier, for example a derivation that
    /// has a source.
    /// </summary>
    public List<PremisRelationship> relationships { get; private set; } = [];
}

public class PremisPaket
{
    public PremisFileObject BatchPackage { get; private set; } = new();

    public List<PremisFileObject> BatchFileObjects { get; private set; } = [];

    public List<PremisEvent> BatchEvents { get; private set; } = [];
}
