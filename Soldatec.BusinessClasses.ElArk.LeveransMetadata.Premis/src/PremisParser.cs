/*
 * Reads a PREMIS XML stream into an existing Paket. It loads and schema-validates the stream,
 * stores the raw XML on the package, reads the agent, and matches each object entry to a package
 * file to copy over its checksum. It then builds one PremisEvent per event element and attaches it
 * to the file its linking object names. Problems are added to the inherited XmlErrors list instead
 * of being thrown. Every XPath uses the prefix "a", so ParsePremis binds it before any helper
 * runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis
{
    public class PremisParser : Soldatec.Xml.XmlParser
    {
        private string batchID = "";

        public PremisParser()
        {
        }
              /// <summary>
              /// Any error recorded by loading or validation makes the method return null before
              /// the package is changed. Later problems found in objects or events are only added
              /// to XmlErrors, and the package is still returned, so callers must check XmlErrors
              /// as well as the return value.
              /// </summary>
              public Paket ParsePremis(Stream premisStream, Paket paket)
        {
            ArgumentNullException.ThrowIfNull(paket, nameof(paket));

            const string felmeddelande = "Filen kunde inte valideras. Kontrollera att det finns ett schemaLocation-attribut i premis-taggen, och att http://xml.archive.example/PREMIS/RA_PREMIS.xsd är tillgänglig.";
            XmlDocument xmlDocument = LoadAndValidate(premisStream, felmeddelande, false);
            if (XmlErrors.Count > 0)
                return null;
            NamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);

            // XPath 1.0 cannot address a default namespace without a prefix, so "a" is bound to
            // whatever namespace the root element uses; an unqualified root gives the empty
            // namespace.
            NamespaceManager.AddNamespace("a", xmlDocument.DocumentElement.NamespaceURI);

            // The whole document is kept on the package before any object or event checks run.
            paket.Premis = xmlDocument.OuterXml;
            var premisAgent = new PremisAgent();

            //Agent
            premisAgent = ParseAgent(xmlDocument, premisAgent); ;

            //objects
            ParseFiler(xmlDocument, paket);

            //Events
            ParseEvents(xmlDocument, paket, premisAgent);

            return paket;
        }

        private PremisAgent ParseAgent(XmlDocument premisDocument, PremisAgent premisAgent)
        {
            XmlNode rotnod = premisDocument.DocumentElement;

            XmlNode nodAgent = GetMandatoryNode(rotnod, "a:agent");
            // With no agent element, the agent keeps its default values and later agent
            // comparisons in ParseEvents are made against those.
            if (nodAgent == null)
                return premisAgent;

            premisAgent.AgentIdentifierType = GetString(nodAgent, "a:agentIdentifier/a:agentIdentifierType");
            premisAgent.AgentIdentifierValue = GetString(nodAgent, "a:agentIdentifier/a:agentIdentifierValue");
            premisAgent.AgentName = GetString(nodAgent, "a:agentName");
            premisAgent.AgentType = GetString(nodAgent, "a:agentType");

            return premisAgent;
        }

        private void ParseFiler(XmlDocument premisDocument, Paket paket)
        {
            XmlNodeList nodObjects = premisDocument.DocumentElement.SelectNodes("a:object", NamespaceManager);

            //Kolla om det är hierarkisk leverans
            bool isHierarkiskLeverans = false;
            // Only AdbProjekt47 packages are hierarchical; this changes both how names are cut
            // from identifiers and how file names are built for comparison.
            if (paket.Typ == Pakettyp.AdbProjekt47)
                isHierarkiskLeverans = true;

            //Misslyckas om objektId saknas
            if (nodObjects.Count < 1)
            {
                XmlErrors.Add("object existerar inte.");
                return;
            }

            foreach (XmlNode NodObject in nodObjects)
            {
                // GetMandatoryNode returns null and adds an error when the node is missing; that
                // object is then skipped.
                XmlNode nodIdentifierValue = GetMandatoryNode(NodObject, "a:objectIdentifier/a:objectIdentifierValue");
                if (nodIdentifierValue == null)
                    continue;
                bool isBatch = false;
                bool filFinns = false;
                string identifierValue = nodIdentifierValue.InnerText;

                // Example: "B1/dir/a%20b.txt" gives "a b.txt" in a flat package and "dir/a b.txt"
                // in a hierarchical one.
                string filInfo = Uri.UnescapeDataString(GetFilnamnUrPremisVarde(identifierValue, isHierarkiskLeverans));

                // An identifier without any slash is taken as the batch object itself, not a file.
                if (identifierValue.LastIndexOf('/') == -1)
                {
                    isBatch = true;
                }
                // For a batch object the loop only records its identifier; no file is compared or
                // changed.
                foreach (Fil fil in paket.AllaFiler)
                {
                    if (isBatch)
                    {
                        batchID = identifierValue;
                    }
                    else
                    {
                        string filnamn = fil.Filnamn;
                        if (isHierarkiskLeverans)
                        {
                            // Windows separators are normalised so "dir\\sub" plus "a.txt" becomes
                            // "dir/sub/a.txt" to compare with the identifier; a file without a path
                            // is compared by its name.
                            filnamn = fil.HarSokvag ? fil.Sokvag.Replace("\\", "/") + "/" + filnamn : filnamn;
                        }

                        // There is no break, so every file whose built name matches gets this
                        // object's checksum and algorithm.
                        if (filnamn.Equals(filInfo, StringComparison.OrdinalIgnoreCase))
                        {
                            filFinns = true;
                            fil.Checksumma = GetString(NodObject, "a:objectCharacteristics/a:fixity/a:messageDigest");
                            fil.ChecksummaTyp = GetString(NodObject, "a:objectCharacteristics/a:fixity/a:messageDigestAlgorithm");
                        }
                    }
                }
                // Only file objects that matched no package file are reported; batch objects never
                // are.
                if (!filFinns && !isBatch)
                    XmlErrors.Add("Filnamnet " + filInfo + " existerar inte i korresponderande ADDML-fil");

            }
        }

        /// <summary>
        /// Relies on NamespaceManager already having "a" bound, as ParsePremis does before calling
        /// it.
        /// </summary>
        public void ParseEvents(XmlDocument premisDocument, Paket paket, PremisAgent premisAgent)
        {
            ArgumentNullException.ThrowIfNull(premisDocument, nameof(premisDocument));
            ArgumentNullException.ThrowIfNull(paket, nameof(paket));
            ArgumentNullException.ThrowIfNull(premisAgent, nameof(premisAgent));

            XmlNodeList nodeEvents = premisDocument.DocumentElement.SelectNodes("a:event", NamespaceManager);

            //Kolla om det är hierarkisk leverans
            bool isHierarkiskLeverans = false;
            if (paket.Typ == Pakettyp.AdbProjekt47)
                isHierarkiskLeverans = true;


            // No events is an error, and nothing further is read.
            if (nodeEvents.Count < 1)
            {
                XmlErrors.Add("event existerar inte.");
                return;
            }

            foreach (XmlNode nodeEvent in nodeEvents)
            {
                XmlNodeList linkingObjectIdentifierNodes = nodeEvent.SelectNodes("a:linkingObjectIdentifier", NamespaceManager);
                PremisEvent event_ = new PremisEvent();

                event_.EventType = GetString(nodeEvent, "a:eventType");
                event_.EventDateTime = GetString(nodeEvent, "a:eventDateTime");
                event_.EventDetail = GetString(nodeEvent, "a:eventDetail");

                event_.EventIdentifierValue = GetString(nodeEvent, "a:eventIdentifier/a:eventIdentifierValue");

                string eventOutcome = GetString(nodeEvent, "a:eventOutcomeInformation/a:eventOutcome");
                // Outcome information is added only when eventOutcome has text; the detail note is
                // read only if an eventOutcomeDetail element exists.
                if (!string.IsNullOrEmpty(eventOutcome))
                {
                    var eventOutcomeInformation = new PremisOutcomeInformation();
                    eventOutcomeInformation.EventOutcome = eventOutcome;
                    if (nodeEvent.SelectSingleNode("a:eventOutcomeInformation/a:eventOutcomeDetail", NamespaceManager) != null)
                    {
                        eventOutcomeInformation.EventOutcomeDetailNote = GetString(nodeEvent, "a:eventOutcomeInformation/a:eventOutcomeDetail/a:eventOutcomeDetailNote");
                    }
                    event_.OutcomeInformation.Add(eventOutcomeInformation);
                }

                foreach (XmlNode linkingAgentIdentifierNode in nodeEvent.SelectNodes("a:linkingAgentIdentifier", NamespaceManager))
                {
                    var linkingAgentIdentifier = new PremisLinkingAgentIdentifier();

                    linkingAgentIdentifier.LinkingAgentIdentifierType = GetString(linkingAgentIdentifierNode, "a:linkingAgentIdentifierType");
                    linkingAgentIdentifier.LinkingAgentIdentifierValue = GetString(linkingAgentIdentifierNode, "a:linkingAgentIdentifierValue");
                    event_.LinkingAgentIdentifiers.Add(linkingAgentIdentifier);

                    // Each linking agent whose value differs from the parsed agent adds one error,
                    // so an event naming two agents, one of them foreign, reports once.
                    if (premisAgent.AgentIdentifierValue != linkingAgentIdentifier.LinkingAgentIdentifierValue)
                    {
                        // Möjlighet att kolla att Agenten är den som förväntas.
                        XmlErrors.Add("Agent som anges i eventet är inte deklarerad.");
                    }
                }

                XmlNode nodeEventOutcomeInformation = nodeEvent.SelectSingleNode("a:eventOutcomeInformation", NamespaceManager);
                // The null-conditionals leave lastChildName null when the outcome element or its
                // children are missing, so the note is then skipped.
                string lastChildName = nodeEventOutcomeInformation?.LastChild?.LocalName;
                if (lastChildName == "eventOutcomeDetail")
                {
                    event_.EventOutcomeDetailNote = GetString(nodeEvent, "a:eventOutcomeInformation/a:eventOutcomeDetail/a:eventOutcomeDetailNote", isMandatory: false);
                }

                string filInfo = "";
                foreach (XmlNode linkingObjectIdentifierNode in linkingObjectIdentifierNodes)
                {
                    string linkingObjectIdentifierValue = GetString(linkingObjectIdentifierNode, "a:linkingObjectIdentifierValue");
                    // An empty or whitespace value stops the loop for this event, so later linking
                    // objects of the same event are not attached.
                    if (string.IsNullOrEmpty(linkingObjectIdentifierValue?.Trim()))
                    {
                        XmlErrors.Add("Premisevent har tomt linkingObjectIdentifierValue");
                        break;
                    }
                    // The batch part is the text before the first slash: "B1/dir/a.txt" gives
                    // "B1", and a value with no slash is used whole.
                    string batchInfo = linkingObjectIdentifierValue.Split('/')[0];
                    filInfo = Uri.UnescapeDataString(GetFilnamnUrPremisVarde(linkingObjectIdentifierValue, isHierarkiskLeverans));
                    var linkingObjectIdentifier = new PremisLinkingObjectIdentifier();
                    linkingObjectIdentifier.LinkingObjectIdentifierValue = linkingObjectIdentifierValue;
                    event_.LinkingObjectIdentifiers.Add(linkingObjectIdentifier);

                    string linkingObjectRole = GetString(
                        linkingObjectIdentifierNode,
                        "a:linkingObjectRole",
                        isMandatory: false);

                    if (!string.IsNullOrEmpty(linkingObjectRole))
                    {
                        linkingObjectIdentifier.LinkingObjectRole = linkingObjectRole;
                    }

                    // PremisTjansteanteckningEvent, custom hack
                    if (event_.EventType == "Tjänsteanteckningar")
                    {
                        event_.EventOutcomeDetailExtension = GetXml(
                            nodeEvent,
                            "a:eventOutcomeInformation/a:eventOutcomeDetail/a:eventOutcomeDetailExtension");

                        paket.PremisTjansteanteckningEvent = event_;
                        continue;
                    }

                    // Only linking objects in the package's current batch are matched against
                    // files.
                    if (batchInfo.Equals(paket.BatchIDAktuell, StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (Fil fil in paket.AllaFiler)
                        {
                            string filnamn = fil.Filnamn;
                            if (isHierarkiskLeverans)
                                filnamn = fil.HarSokvag ? fil.Sokvag.Replace("\\", "/") + "/" + filnamn : filnamn;
                            // The break attaches the event to the first matching file only. The
                            // same event instance can still reach several files through different
                            // linking objects.
                            if (filnamn.Equals(filInfo, StringComparison.OrdinalIgnoreCase))
                            {
                                fil.PremisEventList.Add(event_);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Custom hack: ska inte gälla kontroll av leverans
                        if (linkingObjectIdentifierNodes.Count == 1 && event_.EventType != "Kontroll av leverans")
                        {
                            XmlErrors.Add("Event har endast en linkingObjectIdentifierValue och dess batchid-värde är ogiltigt");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Example: "B1/dir/a.txt" gives "a.txt" when flat and "dir/a.txt" when hierarchical. A
        /// value with no slash comes back whole. A value whose only slash is at index 0, such as
        /// "/a.txt", gives "a.txt" even when hierarchical.
        /// </summary>
        private static string GetFilnamnUrPremisVarde(string batchOchFilnamn, bool isHierarkiskLeverans)
        {
            int indexSistaSnedstreck = batchOchFilnamn.LastIndexOf('/');
            string filnamn = batchOchFilnamn.Substring(indexSistaSnedstreck + 1);

            //Om hierarkisk leverans (P47)
            if (indexSistaSnedstreck > 0 & isHierarkiskLeverans)
            {
                filnamn = batchOchFilnamn.Substring(batchOchFilnamn.IndexOf('/') + 1);
            }

            return filnamn;
        }
    }
}
