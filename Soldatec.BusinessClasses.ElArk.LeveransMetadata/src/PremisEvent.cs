/*
 * Plain serializable holders for one PREMIS event and its parts: outcome information, linking
 * agents and linking objects. PremisEvent carries the outcome and linking-object values both as
 * single fields and as lists of the structured forms. The lists start empty and have private
 * setters, so callers add to them instead of replacing them.
 */
namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

[Serializable]
public class PremisOutcomeInformation
{
    public string EventOutcome { get; set; }

    public string EventOutcomeDetailNote { get; set; }

    public string EventOutcomeDetailExtension { get; set; }
}

[Serializable]
public class PremisLinkingAgentIdentifier
{
    public string LinkingAgentIdentifierType { get; set; }

    public string LinkingAgentIdentifierValue { get; set; }
}

[Serializable]
public class PremisLinkingObjectIdentifier
{
    public string LinkingObjectIdentifierValue { get; set; }
    public string LinkingObjectRole { get; set; }
}

[Serializable]
public class PremisEvent
{
    public string EventIdentifierValue { get; set; }
    public string EventType { get; set; }
    public string EventDateTime { get; set; }
    public string EventDetail { get; set; }

    public string EventOutcome { get; set; }

    public string EventOutcomeDetailNote { get; set; }

    public string EventOutcomeDetailExtension { get; set; }

    public string EventOutcomeDetailExtensionTjansteanteckning { get; set; }

    public List<PremisLinkingAgentIdentifier> LinkingAgentIdentifiers { get; private set; } = [];

    public List<PremisLinkingObjectIdentifier> LinkingObjectIdentifiers { get; private set; } = [];

    public List<PremisOutcomeInformation> OutcomeInformation { get; private set; } = [];

    public string LinkingObjectIdentifierValue { get; set; }

    /// <summary>
    /// Links the event to a file; Paket holds one PremisEvent as its service-note event.
    /// </summary>
    public Fil OriginalFlatfil { get; set; }
}
