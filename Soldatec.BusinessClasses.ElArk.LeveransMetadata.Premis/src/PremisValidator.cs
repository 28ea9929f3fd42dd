/*
 * Checks a PREMIS document against the fixed values expected in a batch delivery and adds one
 * message to the inherited XmlErrors for each mismatch, without throwing. ValidatePremis only
 * loads and schema-validates. ValideraVissaObligatoriskaTaggar also binds the prefix "a" to the
 * root namespace and then checks objects first and events second. The object rules depend on
 * whether an object is a batch or a file, and on whether the delivery is a derived P47 batch. The
 * event rules cover identifier types, the KRAM application and service notes. Every single-value
 * rule goes through VerifieraVarde, which has three comparison modes.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis
{
    public class PremisValidator : Soldatec.Xml.XmlParser
    {
        /// <summary>
        /// The same message is passed to LoadAndValidate by both entry points.
        /// </summary>
        private string felmeddelande = "Filen kunde inte valideras. Kontrollera att det finns ett schemaLocation-attribut i premis-taggen, och att http://xml.archive.example/PREMIS/RA_PREMIS.xsd är tillgänglig.";

        public PremisValidator()
        {
        }

        /// <summary>
        /// The result is reported only through XmlErrors.
        /// </summary>
        public void ValidatePremis(System.IO.Stream premisStream)
        {
            LoadAndValidate(premisStream, felmeddelande, false);
        }

        public void ValideraVissaObligatoriskaTaggar(
            System.IO.Stream premisStream,
            bool isOriginalBatch,
            string oldBatchId,
            string newBatchId,
            bool isP47,
            bool harTjansteanteckning)
        {
            // Unlike the parser, this method carries on after schema errors; a document that
            // failed to load has no root and leaves only the load errors.
            XmlDocument xmlDocument = LoadAndValidate(premisStream, felmeddelande, false);
            if (xmlDocument.DocumentElement == null)
                return;
            Paket paket = new Paket(PaketMetadatatyp.Unknown);
            paket.Premis = xmlDocument.OuterXml;

            // All XPaths in ValidateFiler and ValidateEvents use "a:", so the binding must exist
            // before either runs.
            NamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
            NamespaceManager.AddNamespace("a", xmlDocument.DocumentElement.NamespaceURI);

            // Object errors are added before event errors, and both go into the same XmlErrors
            // list.
            ValidateFiler(xmlDocument, paket, isOriginalBatch, oldBatchId, newBatchId, isP47);

            //Events
            ValidateEvents(xmlDocument, harTjansteanteckning);
        }

        /// <summary>
        /// Only a P47 batch that is not the original gets derived-batch rules, with newBatchId for
        /// location and oldBatchId as source.
        /// </summary>
        private void ValidateFiler(XmlDocument premisDocument, Paket paket, bool isOriginalBatch, string oldBatchId, string newBatchId, bool isP47)
        {
            ArgumentNullException.ThrowIfNull(premisDocument, nameof(premisDocument));
            ArgumentNullException.ThrowIfNull(paket, nameof(paket));

            XmlNodeList nodObjects = premisDocument.DocumentElement.SelectNodes("a:object", NamespaceManager);

            // Example: isP47 true with isOriginalBatch false gives the derived rules. An original
            // P47 batch is checked exactly like a delivery that is not P47.
            bool isP47Leverans = isP47 && !isOriginalBatch;

            //Misslyckas om objektId saknas
            if (nodObjects.Count < 1)
            {
                // No object elements is an error, and no other object rule is checked.
                XmlErrors.Add("object existerar inte.");
                return;
            }

            //Alla objekter avser Batchar eller filer
            foreach (XmlNode nodObject in nodObjects)
            {
                VerifieraVarde(nodObject, "a:objectIdentifier/a:objectIdentifierType", "SE/RA", "objectIdentifierType är inte SE/RA");
                // A missing identifier value becomes "", has no slash, and is treated as a batch.
                // So "B1" is a batch and "B1/a.txt" is a file.
                bool isBatch = !(GetString(nodObject, "a:objectIdentifier/a:objectIdentifierValue") ?? "").Contains('/');

                //Kolla compositionLevel på båda till och med batch
                VerifieraVarde(nodObject, "a:objectCharacteristics/a:compositionLevel", "0", "compositionLevel ska vara \"0\"");

                // preservationLevel is optional on a batch but not allowed on a file.
                XmlNode nodPreservationLevel = nodObject.SelectSingleNode("a:preservationLevel", NamespaceManager);

                if (isBatch)
                {
                    // If a batch has preservationLevel, its value must be "full"; if it has none,
                    // nothing is checked.
                    if (nodPreservationLevel != null)
                    {
                        VerifieraVarde(nodObject, "a:preservationLevel/a:preservationLevelValue", "full", "preservationLevelValue är inte \"full\"");
                    }

                    VerifieraVarde(nodObject, "a:objectCharacteristics/a:format/a:formatDesignation/a:formatName", "tar", "formatName är ogiltigt");
                    VerifieraVarde(nodObject, "a:storage/a:storageMedium", "bevarandesystemet", "storageMedium på batchnivå ska vara bevarandesystemet");

                    //OSP skickar med relation på batchnivå.
                    if (isP47Leverans)
                    {
                        VerifieraVarde(nodObject, "a:relationship/a:relationshipType", "derivation", "relationshipType ska vara derivation");
                        VerifieraVarde(nodObject, "a:relationship/a:relationshipSubType", "has source", "relationshipSubType ska vara \"has source\"");
                        VerifieraVarde(nodObject, "a:relationship/a:relatedObjectIdentification/a:relatedObjectIdentifierType", "SE/RA", "relatedObjectIdentification ska vara \"SE/RA\"");
                        VerifieraVarde(nodObject, "a:relationship/a:relatedObjectIdentification/a:relatedObjectIdentifierValue", oldBatchId, "relatedObjectIdentifierValue är ogiltigt");
                    }
                }
                else
                {
                    //Filnivå
                    string formatName = (GetString(nodObject, "a:objectCharacteristics/a:format/a:formatDesignation/a:formatName") ?? "").ToLower();

                    if (nodPreservationLevel != null)
                    {
                        XmlErrors.Add("Object på filnivå ska inte ha preservationLevel");
                    }

                    // The expected value "" is not compared here; this mode only requires the
                    // value to be non-empty. The same holds for messageDigest below.
                    VerifieraVarde(nodObject, "a:objectCharacteristics/a:format/a:formatDesignation/a:formatName", "", "formatName är ogiltigt", baraKollaAttVardeFinns: true);
                    VerifieraVarde(nodObject, "a:storage/a:contentLocation/a:contentLocationType", "AIP", "contentLocationType är ogiltigt");
                    VerifieraVarde(nodObject, "a:objectCharacteristics/a:fixity/a:messageDigestAlgorithm", "MD5", "Felaktig checksummetyp");
                    VerifieraVarde(nodObject, "a:objectCharacteristics/a:fixity/a:messageDigest", "", "Felaktig checksumma", baraKollaAttVardeFinns: true);
                    VerifieraVarde(nodObject, "a:objectCharacteristics/a:fixity/a:messageDigestOriginator", "Kontrollramverket", "messageDigestOriginator ska vara Kontrollramverket");

                    XmlNodeList nodRelationships = nodObject.SelectNodes("a:relationship", NamespaceManager);

                    // In an original or non-P47 delivery, both the content location and the single
                    // relationship must point at oldBatchId.
                    if (!isP47Leverans)
                    {
                        VerifieraVarde(nodObject, "a:storage/a:contentLocation/a:contentLocationValue", oldBatchId, "contentLocationValue är ogiltigt");

                        //Förväntar bara en relation per fil.
                        if (nodRelationships.Count != 1)
                        {
                            XmlErrors.Add("Fel antal relationer för filobjekt i originalbatch");
                        }
                        else
                        {
                            VerifieraVarde(nodObject, "a:relationship/a:relationshipType", "structural", "relationshipType är ogiltigt");
                            VerifieraVarde(nodObject, "a:relationship/a:relationshipSubType", "is part of", "relationshipSubType är ogiltigt");
                            VerifieraVarde(nodObject, "a:relationship/a:relatedObjectIdentification/a:relatedObjectIdentifierType", "SE/RA", "relatedObjectIdentifierType är ogiltigt");
                            VerifieraVarde(nodObject, "a:relationship/a:relatedObjectIdentification/a:relatedObjectIdentifierValue", oldBatchId, "relatedObjectIdentifierValue är ogiltigt");
                        }
                    }
                    else
                    {
                        //isP47Leverans
                        //Kolla contentLocationValue och relationsnoderna (filer med fixity="fixed" förväntas ha 2st, alla andra bara 1)
                        VerifieraVarde(nodObject, "a:storage/a:contentLocation/a:contentLocationValue", newBatchId, "contentLocationValue är ogiltigt");

                        //Förväntar 2 relationer för fixity=fixed, annars bara 1
                        if (((nodRelationships.Count != 2) & formatName.Equals("fixed")) || ((nodRelationships.Count != 1) && !formatName.Equals("fixed")))
                        {
                            XmlErrors.Add("Fel antal relationer för filobjekt i originalbatch");
                        }
                        else
                        {
                            //Kolla att alla har rätt värde
                            foreach (XmlNode nodRelationship in nodRelationships)
                            {
                                string strRelationshipType = GetString(nodRelationship, "a:relationshipType");
                                if (strRelationshipType == "structural")
                                {
                                    VerifieraVarde(nodRelationship, "a:relationshipSubType", "is part of", "relationshipSubType är ogiltigt");
                                    VerifieraVarde(nodRelationship, "a:relatedObjectIdentification/a:relatedObjectIdentifierType", "SE/RA", "relatedObjectIdentifierType är ogiltigt");
                                    VerifieraVarde(nodRelationship, "a:relatedObjectIdentification/a:relatedObjectIdentifierValue", newBatchId, "relatedObjectIdentifierValue är ogiltigt");
                                }
                                else if (strRelationshipType == "derivation")
                                {
                                    VerifieraVarde(nodRelationship, "a:relationshipSubType", "has source", "relationshipSubType är ogiltigt");
                                    VerifieraVarde(nodRelationship, "a:relatedObjectIdentification/a:relatedObjectIdentifierType", "SE/RA", "relatedObjectIdentifierType är ogiltigt");
                                    // The derivation target only has to contain oldBatchId. With
                                    // oldBatchId "B1", the value "B1/a.txt" passes.
                                    VerifieraVarde(nodRelationship, "a:relatedObjectIdentification/a:relatedObjectIdentifierValue", oldBatchId, "relatedObjectIdentifierValue är ogiltigt", kollaAttBoerVardetIngarIAerVardet: true);
                                }
                                else
                                {
                                    XmlErrors.Add("Felaktig relationstyp på filnivå");
                                }
                            }
                        }
                    }
                }
            }
        }

        private void ValidateEvents(XmlDocument premisDocument, bool harTjansteanteckning)
        {
            XmlNodeList nodeEvents = premisDocument.DocumentElement.SelectNodes("a:event", NamespaceManager);
            // Records whether any event is a service note, so one can be required after the loop.
            bool farTjanstenteckninger = false;
            if (nodeEvents.Count < 1)
            {
                XmlErrors.Add("Det finns inga events i batchen");
                return;
            }

            foreach (XmlNode enkEvent in nodeEvents)
            {
                VerifieraVarde(enkEvent, "a:eventIdentifier/a:eventIdentifierType", "SE/RA", "eventIdentifierType är inte SE/RA");
                // eventDetail only has to contain "KRAM", so a longer text that includes it
                // passes. The next check treats "SE/RA" the same way.
                VerifieraVarde(enkEvent, "a:eventDetail", "KRAM", "eventDetail ska innehålla KRAM som applikation", baraKollaAttVardeFinns: false, kollaAttBoerVardetIngarIAerVardet: true);
                VerifieraVarde(enkEvent, "a:linkingAgentIdentifier/a:linkingAgentIdentifierType", "SE/RA", "Ogiltigt linkingAgentIdentifierType", baraKollaAttVardeFinns: false, kollaAttBoerVardetIngarIAerVardet: true);

                if (GetString(enkEvent, "a:eventType") == "Tjänsteanteckningar")
                {
                    farTjanstenteckninger = true;
                    // A service-note event must carry an eventOutcomeDetailExtension element.
                    if (enkEvent.SelectSingleNode("a:eventOutcomeInformation/a:eventOutcomeDetail/a:eventOutcomeDetailExtension", NamespaceManager) == null)
                    {
                        XmlErrors.Add("Tjänsteantecknigar är inte kompletta");
                    }
                }
            }
            // A missing service note is an error only when one is required; an extra one that was
            // not asked for is accepted.
            if (harTjansteanteckning && !farTjanstenteckninger)
            {
                XmlErrors.Add("Premisfilen ska ha tjänsteanteckningar men dessa kunde inte hittas");
            }
        }

        /// <summary>
        /// baraKollaAttVardeFinns takes precedence and only requires a non-empty value. The
        /// substring mode fails on a missing value, and an empty expected value matches any value
        /// that is present. The exact mode treats a missing value as different from any expected
        /// string, but as equal to a null expected value.
        /// </summary>
        private void VerifieraVarde(XmlNode nod, string xpath, string boerVarde, string felmeddelande, bool baraKollaAttVardeFinns = false, bool kollaAttBoerVardetIngarIAerVardet = false)
        {
            string varde = GetString(nod, xpath);
            if (baraKollaAttVardeFinns)
            {
                if (string.IsNullOrEmpty(varde))
                {
                    XmlErrors.Add(felmeddelande);
                }
            }
            else if (kollaAttBoerVardetIngarIAerVardet)
            {
                if (varde == null || !varde.Contains(boerVarde))
                {
                    XmlErrors.Add(felmeddelande);
                }
            }
            else
            {
                if (varde != boerVarde) XmlErrors.Add(felmeddelande);
            }
        }
    }
}
