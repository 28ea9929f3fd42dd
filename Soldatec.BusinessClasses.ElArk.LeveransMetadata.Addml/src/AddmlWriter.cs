/*
 * Builds an XML metadata document for a Paket, saves it to the given path and also stores its text
 * on the Paket. WriteAddmlToFile records the prefix choice in static state. MakeAddml then adds,
 * in order, the declaration and root element, a dataset header with reference context and content,
 * a flatFiles section when the package is a flat-file delivery, and a dataObjects section for
 * files that are not Flatfil. The flat-file section has two layouts: AdbProjekt47 packages key
 * definitions and types by each Flatfil's Filnamn, and all other packages key them by each
 * Posttyp's Namn. Every element below the root is made through the local wrappers, which read the
 * static usePrefix flag, so that flag must be set before building starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Soldatec.Xml;
using Soldatec.Text;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Addml
{
    /// <summary>
    /// Generates metadata corresponding to the ADDML structure for a package and its files. 
    /// ADDML is the Soldatec´s XML schema for registering and describing information on flat files
    /// and other types of files. ADDML stands for Administrative Data for Digital Media.
    /// </summary>
    public static class AddmlWriter
    {
        #region Fields

        /// <summary>
        /// Namespace URI for the elements. It is either bound to the addml prefix or declared as
        /// the default namespace on the root, and it is also the first half of the schemaLocation
        /// pair.
        /// </summary>
        private static string addmlNS = "http://xml.archive.example/addml";
        private static string addmlPrefix = "addml";
        /// <summary>
        /// Static and overwritten by each WriteAddmlToFile call. MakeDeclaration and the element
        /// wrappers read it instead of taking a parameter, so the value from the latest call
        /// governs the whole document being built.
        /// </summary>
        private static bool usePrefix = true;

        private static Flatfil aktuellFlatfil;

        #endregion

        #region Public methods

        /// <summary>
        /// Writes an XML document with ADDML metadata to the specified file. Namespace prefix will be added
        /// to element names. 
        /// </summary>
        /// <param name="paket">Delivered package</param>
        /// <param name="fileName">File path and name</param>
        public static void WriteAddmlToFile(Paket paket, string fileName) => WriteAddmlToFile(paket, fileName, true);

        /// <summary>
        /// Writes an XML document with ADDML metadata to the specified file. Namespace prefix will be added
        /// to element names, if the usePrefix parameter is true. 
        /// </summary>
        /// <param name="paket">Delivered package</param>
        /// <param name="fileName">File path and name</param>
        /// <param name="usePrefix">Specifies usage of namespace prefix for element names</param>
        public static void WriteAddmlToFile(Paket paket, string fileName, bool usePrefix)
            {
                // Only paket is checked here; fileName is passed on unchanged to XmlDocument.Save.
                ArgumentNullException.ThrowIfNull(paket);

                // Must be stored before MakeAddml runs, since every element helper and the root
                // creation consult this field.
                AddmlWriter.usePrefix = usePrefix;

                var doc = new XmlDocument();

                MakeAddml(paket, doc);

                // The serialized text is stored on the Paket before saving, so Addml is already
                // set even if Save then throws.
                paket.Addml = doc.OuterXml;

                // Save with a path writes the file, replacing any existing one, using the UTF-8
                // encoding named in the declaration.
                doc.Save(fileName);

            }

        #endregion

        #region Private methods

        /// <summary>
        /// Order matters. MakeDeclaration creates the root that MakeHeader finds through
        /// doc.DocumentElement, and both sections are appended to the dataset in call order, so
        /// flatFiles always precedes dataObjects.
        /// </summary>
        private static void MakeAddml(Paket paket, XmlDocument doc)
        {
            MakeDeclaration(doc);

            var headerNode = MakeHeader(paket, doc);

            // When IsFlatfilsleverans is false, no flatFiles element is written at all, whatever
            // AllaFlatfiler holds.
            if (paket.IsFlatfilsleverans)
            {
                MakeFlatFiles(paket, headerNode);
            }

            // Called for every package; MakeDataObjects itself decides whether anything is
            // written.
            MakeDataObjects(paket, headerNode);
        }

        #region Basic document structure

        /// <summary>
        /// Creates the declaration and the root element, and writes the namespace and
        /// schema-location attributes the rest of the document depends on.
        /// </summary>
        private static void MakeDeclaration(XmlDocument doc)
        {
            var schemaInstanceNS = "http://www.w3.org/2001/XMLSchema-instance";
            var xmlnsNS = "http://www.w3.org/2000/xmlns/";
            var schemaFile = "http://xml.archive.example/addml/addml.xsd";
            var xsiPrefix = "xsi";

            // A null standalone argument leaves the standalone attribute out of the declaration.
            var declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(declaration);

            // addml

            XmlNode addml;
            if (usePrefix)
            {
                // Creates the root as addml:addml in addmlNS, so the wrappers can add children
                // with the same prefix and namespace.
                addml = doc.CreateElement(addmlPrefix, "addml", addmlNS);
                // The five-argument overload takes name, value, prefix and namespace, so this
                // writes xmlns:addml with addmlNS as its value, binding the prefix in the saved
                // text.
                AddAttribute(addml, addmlPrefix, addmlNS, "xmlns", xmlnsNS);
            }
            else
            {
                addml = doc.CreateElement("addml");
                // Without a prefix, the namespace is declared as the default namespace (xmlns) on
                // the root element, so the unprefixed children resolve against it.
                AddAttribute(addml, "xmlns", addmlNS);
            }

            // Appended after the declaration so the declaration stays the first node; from here on
            // doc.DocumentElement returns this element.
            doc.AppendChild(addml);

            // xsi prefix is always used for these attributes, to make sure the XML document is valid

            AddAttribute(addml, xsiPrefix, schemaInstanceNS, "xmlns", xmlnsNS);
            // The value is the namespace URI, one space and the schema location, which is the pair
            // form that xsi:schemaLocation expects. The attribute is qualified with the xsi prefix
            // declared just above.
            AddAttribute(addml, "schemaLocation", addmlNS + " " + schemaFile, xsiPrefix, schemaInstanceNS);
        }

        /// <summary>
        /// Writes dataset with a description and a reference holding context and content, each with
        /// its own additionalElements list. Returns dataset, the node the flat-file and data-object
        /// sections hang on.
        /// </summary>
        private static XmlNode MakeHeader(Paket paket, XmlDocument doc)
        {
            // Assumes MakeDeclaration has already run, because DocumentElement is the root created
            // there.
            var dataset = AddEmptyElement(doc.DocumentElement, "dataset");

            // beskrivning av informationsmängden
            AddSimpleElement(dataset, "description", paket.Beskrivning);

            var reference = AddEmptyElement(dataset, "reference");

            // sammanhang
            var context = AddEmptyElement(reference, "context");
            var additionalElementsReferenceContext = AddEmptyElement(context, "additionalElements");

            // AddAdditionalElement drops null or empty values, so only the Paket properties that
            // are filled appear, in this call order.
            AddAdditionalElement(additionalElementsReferenceContext, "diarienummer", paket.DiarienummerLeverans);
            AddAdditionalElement(additionalElementsReferenceContext, "arkivbildare", paket.Arkivbildare);
            AddAdditionalElement(additionalElementsReferenceContext, "levererandemyndighet", paket.LevererandeMyndighet);
            AddAdditionalElement(additionalElementsReferenceContext, "arkivnamn", paket.Arkivnamn);
            AddAdditionalElement(additionalElementsReferenceContext, "system", paket.Systemnamn);
            AddAdditionalElement(additionalElementsReferenceContext, "servicebyra", paket.Servicebyra);

            // leveransens identitet
            AddAdditionalElement(additionalElementsReferenceContext, "batchid", paket.BatchIDAktuell);

            AddAdditionalElement(additionalElementsReferenceContext, "accessionsid", paket.AccessionsReferenskod);

            // kontaktuppgifter
            AddAdditionalElement(additionalElementsReferenceContext, "kontaktperson", paket.Kontaktperson);
            AddAdditionalElement(additionalElementsReferenceContext, "epostkontaktperson", paket.EpostKontaktperson);
            AddAdditionalElement(additionalElementsReferenceContext, "telefonkontaktperson", paket.TelefonnummerKontaktperson);

            AddAdditionalElement(additionalElementsReferenceContext, "kostnadsstalle", paket.Kostnadsstalle);

            AddAdditionalElement(additionalElementsReferenceContext, "kontaktpersonefaktura", paket.KontaktpersonForEfakturering);

            // innehåll
            var content = AddEmptyElement(reference, "content");

            AddSimpleElement(content, "description", paket.Kommentar);

            var additionalElementsReferenceContent = AddEmptyElement(content, "additionalElements");

            if (!String.IsNullOrEmpty(paket.Startdatum))
            {
                AddAdditionalElement(additionalElementsReferenceContent, "startdatum", paket.Startdatum);
            }

            if (!String.IsNullOrEmpty(paket.Slutdatum))
            {
                AddAdditionalElement(additionalElementsReferenceContent, "slutdatum", paket.Slutdatum);
            }

            AddAdditionalElement(additionalElementsReferenceContent, "addmlgenerator", paket.AddmlGenerator);

            // The timestamp is taken when the document is built, not from the Paket, so two runs
            // for the same Paket differ here.
            AddAdditionalElement(additionalElementsReferenceContent, "addmlgenereradtid", StringFormatter.NormalDate(DateTime.Now));
            
            AddAdditionalElement(additionalElementsReferenceContent, "kalltyp", paket.PakettypBeskrivning);

            // Returns dataset rather than reference, so flatFiles and dataObjects become siblings
            // of reference.
            return dataset;
        }

        #endregion

        #region Flat files

        /// <summary>
        /// Writes one flatFile per Flatfil, then flatFileDefinitions, then structureTypes with
        /// flatFileTypes and fieldTypes. The definition and type names chosen in each branch must
        /// equal the definitionReference values that MakeFlatFile writes for the same package type.
        /// </summary>
        private static void MakeFlatFiles(Paket paket, XmlNode datasetNode)
        {
            var flatFilesNode = AddEmptyElement(datasetNode, "flatFiles");

            foreach (var flatfil in paket.AllaFlatfiler)
            {
                MakeFlatFile(paket, flatfil, flatFilesNode);
            }

            var flatFileDefinitionsNode = AddEmptyElement(flatFilesNode, "flatFileDefinitions");

            // An AdbProjekt47 package gets one definition and one type per Flatfil, and a
            // definition can hold several record definitions.
            if (paket.Typ == Pakettyp.AdbProjekt47)
            {
                foreach (var flatfil in paket.AllaFlatfiler)
                {
                    MakeP47FlatFileDefinition(flatfil, flatFileDefinitionsNode);
                }

                var structureTypesNode = AddEmptyElement(flatFilesNode, "structureTypes");
                var flatFileTypesNode = AddEmptyElement(structureTypesNode, "flatFileTypes");

                foreach (var flatfil in paket.AllaFlatfiler)
                {
                    AddP47FlatFileType(flatfil, flatFileTypesNode);
                }

                AddFieldTypes(paket, structureTypesNode);
            }
            else
            {
                // Other packages get one definition and one type per Posttyp. For example,
                // Posttyps A and B give flatFileDefinition A and B, each with a single
                // recordDefinition, and flatFileType A and B.
                foreach (var posttyp in paket.Posttyps)
                {
                    MakeAdb2010FlatFileDefinition(posttyp, flatFileDefinitionsNode);
                }

                var structureTypesNode = AddEmptyElement(flatFilesNode, "structureTypes");
                var flatFileTypesNode = AddEmptyElement(structureTypesNode, "flatFileTypes");

                foreach (var posttyp in paket.Posttyps)
                {
                    AddAdb2010FlatFileType(paket, posttyp, flatFileTypesNode);
                }

                // fieldTypes is appended after flatFileTypes inside structureTypes, as in the
                // other branch.
                AddFieldTypes(paket, structureTypesNode);
            }
        }

        /// <summary>
        /// Creates the dataObjects section only when AllaFiler has more entries than AllaFlatfiler.
        /// With 5 and 5 no dataObjects element appears; with 5 and 3 the section is created, and
        /// each non-Flatfil entry becomes a dataObject.
        /// </summary>
        private static void MakeDataObjects(Paket paket, XmlNode datasetNode)
        {
            if (paket.AllaFiler.Count > paket.AllaFlatfiler.Count())
            {
                var dataObjectsNode = AddEmptyElement(datasetNode, "dataObjects");

                foreach (var fil in paket.AllaFiler)
                {
                    // The type test excludes Flatfil and any subclass of it, so flat files never
                    // appear twice.
                    if (!(fil is Flatfil) && dataObjectsNode != null)
                    {
                        MakeDataObject(fil, dataObjectsNode);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one flatFile element with its name, its definitionReference and a properties
        /// list.
        /// </summary>
        private static void MakeFlatFile(Paket paket, Flatfil flatfil, XmlNode flatFilesNode)
        {
            aktuellFlatfil = flatfil;

            var flatFileNode = AddEmptyElement(flatFilesNode, "flatFile");
            AddAttribute(flatFileNode, "name", flatfil.Filnamn);

            // The definition reference must match the name of the flatFileDefinition. In a P47
            // package that name is the file name, as in the P47 branch. Otherwise it is the
            // record type name, as in the per-record-type branch.
            if (paket.Typ == Pakettyp.AdbProjekt47)
            {
                AddAttribute(flatFileNode, "definitionReference", flatfil.Filnamn);
            }
            else
            {
                AddAttribute(flatFileNode, "definitionReference", flatfil.Postnamn);
            }

            var propertiesNode = AddEmptyElement(flatFileNode, "properties");

            // Since the argument is a Flatfil, AddCommonFileInfo adds postantal as well as the
            // shared file properties.
            AddCommonFileInfo(flatfil, propertiesNode);
        }

        /// <summary>
        /// The name and typeReference are both the Filnamn, which pairs this definition with the
        /// flatFileType of the same name from AddP47FlatFileType. Each Posttyp in Posttyper becomes
        /// one recordDefinition.
        /// </summary>
        private static void MakeP47FlatFileDefinition(Flatfil flatfil, XmlNode flatFileDefinitionsNode)
        {
            var flatFileDefinitionNode = AddEmptyElement(flatFileDefinitionsNode, "flatFileDefinition");
            AddAttribute(flatFileDefinitionNode, "name", flatfil.Filnamn);
            AddAttribute(flatFileDefinitionNode, "typeReference", flatfil.Filnamn);

            var recordDefinitionsNode = AddEmptyElement(flatFileDefinitionNode, "recordDefinitions");

            foreach (var posttyp in flatfil.Posttyper)
            {
                AddRecordDefinition(posttyp, recordDefinitionsNode);
            }
        }

        /// <summary>
        /// The name and typeReference are both the Posttyp's Namn, which pairs it with the
        /// flatFileType written by AddAdb2010FlatFileType. The definition holds only this one
        /// record definition.
        /// </summary>
        private static void MakeAdb2010FlatFileDefinition(Posttyp posttyp, XmlNode flatFileDefinitionsNode)
        {
            var flatFileDefinitionNode = AddEmptyElement(flatFileDefinitionsNode, "flatFileDefinition");
            AddAttribute(flatFileDefinitionNode, "name", posttyp.Namn);
            AddAttribute(flatFileDefinitionNode, "typeReference", posttyp.Namn);

            var recordDefinitionsNode = AddEmptyElement(flatFileDefinitionNode, "recordDefinitions");

            AddRecordDefinition(posttyp, recordDefinitionsNode);
        }

        /// <summary>
        /// Picks the format element from FilFormatInfo.Type: Fixed gives fixedFileFormat, and any
        /// other type gives delimFileFormat. The separator character is added only for Separated,
        /// so a type that is neither gets delimFileFormat with only recordSeparator.
        /// </summary>
        private static void AddP47FlatFileType(Flatfil flatfil, XmlNode flatFileTypesNode)
        {
            var flatFileTypeNode = AddEmptyElement(flatFileTypesNode, "flatFileType");
            AddAttribute(flatFileTypeNode, "name", flatfil.Filnamn);

            AddSimpleElement(flatFileTypeNode, "charset", flatfil.Teckenuppsattning);

            XmlNode fileFormatNode;
            if (flatfil.FilFormatInfo.Type == FileFormatType.Fixed)
            {
                fileFormatNode = AddEmptyElement(flatFileTypeNode, "fixedFileFormat");
            }
            else
            {
                fileFormatNode = AddEmptyElement(flatFileTypeNode, "delimFileFormat");
            }

            AddSimpleElement(fileFormatNode, "recordSeparator", flatfil.Postslutsmarkor);

            if (flatfil.FilFormatInfo.Type == FileFormatType.Separated)
            {
                AddSimpleElement(fileFormatNode, "fieldSeparatingChar", flatfil.Separationstecken);
            }
        }

        /// <summary>
        /// Same layout as AddP47FlatFileType, but keyed by Posttyp. The charset and format come
        /// from the first NyaFlatfiler entry whose Postnamn equals the Posttyp's Namn, so each
        /// Posttyp reaching here needs such an entry.
        /// </summary>
        private static void AddAdb2010FlatFileType(Paket paket, Posttyp posttyp, XmlNode flatFileTypesNode)
        {
            var flatFileTypeNode = AddEmptyElement(flatFileTypesNode, "flatFileType");
            AddAttribute(flatFileTypeNode, "name", posttyp.Namn);

            var flatfil = paket.NyaFlatfiler.FirstOrDefault(f => f.Postnamn == posttyp.Namn);

            AddSimpleElement(flatFileTypeNode, "charset", flatfil.Teckenuppsattning);

            XmlNode fileFormatNode;
            if (flatfil.FilFormatInfo.Type == FileFormatType.Fixed)
            {
                fileFormatNode = AddEmptyElement(flatFileTypeNode, "fixedFileFormat");
            }
            else
            {
                fileFormatNode = AddEmptyElement(flatFileTypeNode, "delimFileFormat");
            }

            AddSimpleElement(fileFormatNode, "recordSeparator", flatfil.Postslutsmarkor);

            if (flatfil.FilFormatInfo.Type == FileFormatType.Separated)
            {
                AddSimpleElement(fileFormatNode, "fieldSeparatingChar", flatfil.Separationstecken);
            }
        }

        /// <summary>
        /// A GammalPosttyp gets its parent, type field, fixed length and repeating groups from
        /// AddRecordDefinitionGammal. Any other Posttyp gets only fixedLength, and only when it is
        /// not delimited. Keys and then fieldDefinitions follow in both cases.
        /// </summary>
        private static void AddRecordDefinition(Posttyp posttyp, XmlNode recordDefinitionsNode)
        {
            var recordDefinitionNode = AddEmptyElement(recordDefinitionsNode, "recordDefinition");

            if (posttyp is GammalPosttyp)
            {
                AddRecordDefinitionGammal((posttyp as GammalPosttyp), recordDefinitionNode);
            }
            else if (!posttyp.IsDelimited)
            {
                AddSimpleElement(recordDefinitionNode, "fixedLength", posttyp.Postlangd.ToString());
            }

            // Attributes are not ordered against child elements in XML, so adding name after the
            // children gives the same result as adding it first.
            AddAttribute(recordDefinitionNode, "name", posttyp.Namn);

            AddKeys(posttyp, recordDefinitionNode);

            AddFieldDefinitions(posttyp, recordDefinitionNode);
        }

        private static void AddRecordDefinitionGammal(GammalPosttyp gammalPosttyp, XmlNode recordDefinitionNode)
        {
            // Only a record with a Parent gets the underpostTill property, holding the parent's
            // Namn.
            if (gammalPosttyp.Parent != null)
            {
                var propertiesNode = AddEmptyElement(recordDefinitionNode, "properties");
                AddProperty(propertiesNode, "underpostTill", gammalPosttyp.Parent.Namn);
            }

            if (gammalPosttyp.Posttypsfalt != null)
            {
                // Writes the Namn of the Posttypsfalt field, not a field value.
                AddSimpleElement(recordDefinitionNode, "recordDefinitionFieldValue", gammalPosttyp.Posttypsfalt.Namn);
            }

            if (!gammalPosttyp.IsDelimited)
            {
                AddSimpleElement(recordDefinitionNode, "fixedLength", gammalPosttyp.Postlangd.ToString());
            }

            if (gammalPosttyp.HarRepeterandeGrupp)
            {
                var repeatingGroupsNode = AddEmptyElement(recordDefinitionNode, "repeatingGroups");

                foreach (RepeterandeGrupp repeterandeGrupp in gammalPosttyp.RepeterandeGrupper)
                {
                    var repeatingGroupNode = AddEmptyElement(repeatingGroupsNode, "repeatingGroup");
                    AddAttribute(repeatingGroupNode, "name", repeterandeGrupp.Namn);

                    // Groups with a variable number of repetitions get no fixedOccurrences
                    // element.
                    if (!repeterandeGrupp.HarVariabeltAntalRepetitioner)
                    {
                        AddSimpleElement(repeatingGroupNode, "fixedOccurrences", repeterandeGrupp.AntalRepetitioner.ToString());
                    }

                    var fieldDefinitionReferencesNode = AddEmptyElement(repeatingGroupNode, "fieldDefinitionReferences");

                    // Fields are referenced here by name only; their fieldDefinition elements come
                    // from AddFieldList.
                    foreach (GammaltFalt falt in repeterandeGrupp.IngaendeFalt)
                    {
                        var fieldDefinitionReferenceNode = AddEmptyElement(fieldDefinitionReferencesNode, "fieldDefinitionReference");
                        AddAttribute(fieldDefinitionReferenceNode, "name", falt.Namn);
                    }
                }
            }
        }

        /// <summary>
        /// No keys element is written when a record has neither primary nor foreign key fields. All
        /// primary key fields share one key element. Each foreign key field gets one key per
        /// target, so a field pointing at two targets yields two key elements.
        /// </summary>
        private static void AddKeys(Posttyp posttyp, XmlNode recordDefinitionNode)
        {
            if (posttyp.PrimarnyckelFalt.Count == 0 && posttyp.FrammandeNyckelFalt.Count == 0)
            {
                return;
            }

            var keysNode = AddEmptyElement(recordDefinitionNode, "keys");

            if (posttyp.PrimarnyckelFalt.Count > 0)
            {
                var keyNode = AddEmptyElement(keysNode, "key");
                AddEmptyElement(keyNode, "primaryKey");

                var fieldDefinitionReferencesNode = AddEmptyElement(keyNode, "fieldDefinitionReferences");

                foreach (Falt falt in posttyp.PrimarnyckelFalt)
                {
                    var fieldDefinitionReferenceNode = AddEmptyElement(fieldDefinitionReferencesNode, "fieldDefinitionReference");
                    AddAttribute(fieldDefinitionReferenceNode, "name", falt.Namn);
                }
            }

            if (posttyp.FrammandeNyckelFalt.Count > 0)
            {
                foreach (Falt frammandeNyckel in posttyp.FrammandeNyckelFalt)
                {
                    foreach (Falt destinationsFalt in frammandeNyckel.FrammandeNyckelTill)
                    {
                        AddForeignKey(frammandeNyckel, destinationsFalt, keysNode);
                    }
                }
            }
        }

        /// <summary>
        /// Each call writes one key/foreignKey pair, pointing at a definition, a record and a
        /// field, and then names the local key field under the key.
        /// </summary>
        private static void AddForeignKey(Falt frammandeNyckel, Falt destinationsFalt, XmlNode parent)
        {
            var keyNode = AddEmptyElement(parent, "key");

            var foreignKeyNode = AddEmptyElement(keyNode, "foreignKey");

            var flatFileDefinitionReferenceNode = AddEmptyElement(foreignKeyNode, "flatFileDefinitionReference");

            string posttypsnamn;

            // The target definition name must follow the naming of the layout. For a GammaltFalt
            // it is the Filnamn of its GammalPosttyp's Flatfil, as in the P47 definitions;
            // otherwise it is the target Posttyp's Namn, as in the per-Posttyp definitions.
            if (destinationsFalt is GammaltFalt)
            {
                posttypsnamn = (destinationsFalt as GammaltFalt).GammalPosttyp.Flatfil.Filnamn;
            }
            else
            {
                posttypsnamn = destinationsFalt.Posttyp.Namn;
            }

            AddAttribute(flatFileDefinitionReferenceNode, "name", posttypsnamn);

            var recordDefinitionReferencesNode = AddEmptyElement(flatFileDefinitionReferenceNode, "recordDefinitionReferences");

            var recordDefinitionReferenceNode = AddEmptyElement(recordDefinitionReferencesNode, "recordDefinitionReference");
            // The record reference always uses the target field's Posttyp Namn, whichever
            // definition name was picked above.
            AddAttribute(recordDefinitionReferenceNode, "name", destinationsFalt.Posttyp.Namn);

            var fieldDefinitionReferencesNode = AddEmptyElement(recordDefinitionReferenceNode, "fieldDefinitionReferences");

            var fieldDefinitionReferenceNode = AddEmptyElement(fieldDefinitionReferencesNode, "fieldDefinitionReference");
            AddAttribute(fieldDefinitionReferenceNode, "name", destinationsFalt.Namn);

            // relationType is always written with this same literal, whatever fields are involved.
            AddSimpleElement(foreignKeyNode, "relationType", "DUMMY");

            // This list sits under key, not foreignKey, and names the referring field in the
            // current record.
            var keyFieldDefinitionReferencesNode = AddEmptyElement(keyNode, "fieldDefinitionReferences");

            var keyFieldDefinitionReferenceNode = AddEmptyElement(keyFieldDefinitionReferencesNode, "fieldDefinitionReference");

            AddAttribute(keyFieldDefinitionReferenceNode, "name", frammandeNyckel.Namn);
        }

        private static void AddFieldDefinitions(Posttyp posttyp, XmlNode recordDefinitionNode)
        {
            var fieldDefinitionsNode = AddEmptyElement(recordDefinitionNode, "fieldDefinitions");

            // Top-level fields start at level 1, so a first GammaltFalt with Niva 1 stays directly
            // under fieldDefinitions.
            AddFieldList(posttyp.Falts, fieldDefinitionsNode, 1);
        }

        /// <summary>
        /// Nests fieldDefinition elements by comparing each GammaltFalt's Niva with the previous
        /// GammaltFalt's level. currentNode is the container for the next definition. Example:
        /// A(1), B(2), C(2), D(1). A goes under fieldDefinitions. B, being deeper, opens a
        /// fieldParts under A. C stays in that fieldParts. D goes back up to fieldDefinitions.
        /// </summary>
        private static void AddFieldList(IEnumerable<Falt> faltLista, XmlNode parentNode, int parentNiva)
            {
                XmlNode currentNode = parentNode;
                XmlNode lastCreatedNode = null;
                int niva = parentNiva;

                foreach (var falt in faltLista)
                {
                    if (falt is GammaltFalt)
                    {
                        // lastCreatedNode is null for the first field of a list, so that field is
                        // never nested, even if its Niva is higher than the starting level.
                        if ((falt as GammaltFalt).Niva > niva && lastCreatedNode != null)
                        {
                            currentNode = AddEmptyElement(lastCreatedNode, "fieldParts");
                        }
                        else if ((falt as GammaltFalt).Niva < niva)
                        {
                            // Climbs one step: from the current fieldParts to the fieldDefinition
                            // that owns it, and then to that definition's container.
                            currentNode = currentNode.ParentNode.ParentNode;
                        }
                    }

                    var fieldDefinitionNode = AddEmptyElement(currentNode, "fieldDefinition");
                    lastCreatedNode = fieldDefinitionNode;
                    AddAttribute(fieldDefinitionNode, "name", falt.Namn);
                    // The Datatyp is lowercased so it lines up with the lowercase fieldType names
                    // that AddFieldTypes writes; for example, Integer becomes integer.
                    AddAttribute(fieldDefinitionNode, "typeReference", falt.Datatyp.ToLower());

                AddSimpleElement(fieldDefinitionNode, "description", falt.Beskrivning);

                // properties is created only when at least one of the three values is present.
                // minvarde and maxvarde are attempted together, but AddProperty still drops
                // whichever of them is empty.
                if (!String.IsNullOrEmpty(falt.MinvardeFil) || !String.IsNullOrEmpty(falt.MaxvardeFil) || !String.IsNullOrEmpty(falt.Kommentar))
                {
                    var propertiesNode = AddEmptyElement(fieldDefinitionNode, "properties");

                    if (!String.IsNullOrEmpty(falt.MinvardeFil) || !String.IsNullOrEmpty(falt.MaxvardeFil))
                    {
                        AddProperty(propertiesNode, "minvarde", falt.MinvardeFil);
                        AddProperty(propertiesNode, "maxvarde", falt.MaxvardeFil);
                    }

                    if (!String.IsNullOrEmpty(falt.Kommentar))
                    {
                        AddProperty(propertiesNode, "kommentar", falt.Kommentar);
                    }
                }

                // Start and end positions are written for every non-Gammalt field, and for a
                // GammaltFalt only when it is outside a repeating group. Delimited fields never
                // get positions.
                if (!(falt is GammaltFalt) || (falt is GammaltFalt && !(falt as GammaltFalt).IngarIRepeterandeGrupp))
                {
                    if (!falt.IsDelimited)
                    {
                        AddSimpleElement(fieldDefinitionNode, "startPos", falt.Start.ToString());

                        // endPos is optional: a fixed-width field with no Slut gets only startPos.
                        if (falt.Slut.HasValue)
                        {
                            AddSimpleElement(fieldDefinitionNode, "endPos", falt.Slut.ToString());
                        }
                    }
                }

                // The same Langd becomes fixedLength for fixed-width fields and maxLength for
                // delimited ones. No length element is written when Langd has no value.
                if (falt.Langd.HasValue)
                {
                    if (!falt.IsDelimited)
                    {
                        AddSimpleElement(fieldDefinitionNode, "fixedLength", falt.Langd.ToString());
                    }
                    else
                    {
                        AddSimpleElement(fieldDefinitionNode, "maxLength", falt.Langd.ToString());
                    }
                }

                // A repeating group's members are written recursively into its own fieldParts,
                // starting from the group's Niva. lastCreatedNode starts null in the recursive
                // call, so the first member is not wrapped in a further fieldParts.
                if (falt is RepeterandeGrupp)
                {
                    var fieldPartsNode = AddEmptyElement(fieldDefinitionNode, "fieldParts");
                    AddFieldList((falt as RepeterandeGrupp).IngaendeFalt, fieldPartsNode, (falt as GammaltFalt).Niva.Value);
                }

                if (falt is GammaltFalt)
                {
                    // The level is updated only after a GammaltFalt; other field types leave the
                    // comparison level unchanged for the next field.
                    niva = (falt as GammaltFalt).Niva.Value;
                }
            }
        }

        /// <summary>
        /// Writes one dataObject with its name, its format and charset properties, the shared file
        /// properties, and any extra properties for its subtype.
        /// </summary>
        private static void MakeDataObject(Fil fil, XmlNode dataObjectsNode)
        {
            var dataObjectNode = AddEmptyElement(dataObjectsNode, "dataObject");
            AddAttribute(dataObjectNode, "name", fil.Filnamn);

            var propertiesNode = AddEmptyElement(dataObjectNode, "properties");

            AddProperty(propertiesNode, "filtyp", fil.Filformat);
            AddProperty(propertiesNode, "teckenuppsattning", fil.Teckenuppsattning);

            AddCommonFileInfo(fil, propertiesNode);

            // Only XmlFil and AudioVisuellFil add extra properties; any other Fil gets just the
            // shared ones.
            if (fil is XmlFil)
            {
                AddXmlFilInfo(fil as XmlFil, propertiesNode);
            }
            else if (fil is AudioVisuellFil)
            {
                AddAudioVisuellFilInfo(fil as AudioVisuellFil, propertiesNode);
            }
        }

        /// <summary>
        /// Shared by flatFile and dataObject properties. Each value goes through AddProperty, so
        /// empty values leave no element.
        /// </summary>
        private static void AddCommonFileInfo(Fil fil, XmlNode propertiesNode)
        {
            AddProperty(propertiesNode, "sokvag", fil.Sokvag);
            AddProperty(propertiesNode, "version", fil.Version);
            AddProperty(propertiesNode, "filstorlek", fil.Storlek.ToString());

            if (fil is Flatfil)
            {
                // postantal is written only for Flatfil, which has AntalPoster.
                AddProperty(propertiesNode, "postantal", (fil as Flatfil).AntalPoster.ToString());
            }

            AddProperty(propertiesNode, "innehallochtidpunkt", fil.InnehallOchTidpunkt);
            AddProperty(propertiesNode, "populationsbeskrivning", fil.Populationsbeskrivning);
            AddProperty(propertiesNode, "sekretessgrad", fil.SekretessgradHosMyndigheten);
            AddProperty(propertiesNode, "personregister", fil.Personregister);
            AddProperty(propertiesNode, "uppgiftersursprung", fil.UppgifternasUrsprung);
            AddProperty(propertiesNode, "kommentar", fil.Kommentar);
            AddProperty(propertiesNode, "speltid", fil.Speltid);
        }

        private static void AddXmlFilInfo(XmlFil xmlFil, XmlNode propertiesNode)
        {
            AddProperty(propertiesNode, "schema", xmlFil.SchemaDTD);
            AddProperty(propertiesNode, "xslt", xmlFil.Xslt);
            AddProperty(propertiesNode, "css", xmlFil.Css);
        }

        private static void AddAudioVisuellFilInfo(AudioVisuellFil avFil, XmlNode propertiesNode)
        {
            AddProperty(propertiesNode, "titel", avFil.Titel);
            AddProperty(propertiesNode, "plats", avFil.Plats);
            AddProperty(propertiesNode, "tidpunkt", avFil.Tidpunkt);
            AddProperty(propertiesNode, "beskrivning", avFil.Beskrivning);
            AddProperty(propertiesNode, "upphovsman", avFil.Upphovsman);
            AddProperty(propertiesNode, "rattigheter", avFil.Rattigheter);
            AddProperty(propertiesNode, "tillhorandeRegister", avFil.TillhorandeRegister);
            AddProperty(propertiesNode, "relationTill", avFil.RelationTill);
            AddProperty(propertiesNode, "visualCodingName", avFil.VisualCodingName);
            AddProperty(propertiesNode, "visualFormatVersion", avFil.VisualFormatVersion);
            AddProperty(propertiesNode, "visualBitrateMode", avFil.VisualBitrateMode);
            AddProperty(propertiesNode, "visualCodingBitrate", avFil.VisualCodingBitrate);
            AddProperty(propertiesNode, "bildbredd", avFil.Bildbredd);
            AddProperty(propertiesNode, "bildhojd", avFil.Bildhojd);
            AddProperty(propertiesNode, "aspectRatio", avFil.AspectRatio);
            AddProperty(propertiesNode, "audioCodingName", avFil.AudioCodingName);
            AddProperty(propertiesNode, "audioFormatVersion", avFil.AudioFormatVersion);
            AddProperty(propertiesNode, "audioBitrateMode", avFil.AudioBitrateMode);
            AddProperty(propertiesNode, "audioCodingBitrate", avFil.AudioCodingBitrate);
            AddProperty(propertiesNode, "audioChannels", avFil.AudioChannels);
            AddProperty(propertiesNode, "audioBitsPerSample", avFil.AudioBitsPerSample);
            AddProperty(propertiesNode, "samplingsFrequency", avFil.SamplingsFrequency);
        }

        /// <summary>
        /// Skips null or empty values entirely, so an unset field leaves no empty additionalElement
        /// behind. Otherwise writes a name attribute and a value child.
        /// </summary>
        private static void AddAdditionalElement(XmlNode parent, string elementName, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return;
            }

            var additionalElementNode = AddEmptyElement(parent, "additionalElement");
            AddAttribute(additionalElementNode, "name", elementName);
            AddSimpleElement(additionalElementNode, "value", value);
        }

        /// <summary>
        /// Same shape and empty-value rule as AddAdditionalElement, but with property elements for
        /// the properties lists.
        /// </summary>
        private static void AddProperty(XmlNode parent, string propertyName, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return;
            }

            var propertyNode = AddEmptyElement(parent, "property");
            AddAttribute(propertyNode, "name", propertyName);
            AddSimpleElement(propertyNode, "value", value);
        }

        /// <summary>
        /// Writes the four base types for every package. The five extra types are added only for
        /// AdbProjekt47 packages whose Metadatatyp is not Konverterat. These names are what the
        /// lowercased typeReference values of field definitions point to.
        /// </summary>
        private static void AddFieldTypes(Paket paket, XmlNode parent)
        {
            var node = AddEmptyElement(parent, "fieldTypes");

            AddFieldType("string", node);
            AddFieldType("integer", node);
            AddFieldType("float", node);
            AddFieldType("date", node);

            if (paket.Typ == Pakettyp.AdbProjekt47 && paket.Metadatatyp != PaketMetadatatyp.Konverterat)
            {
                AddFieldType("filler", node);
                AddFieldType("packed_dec", node);
                AddFieldType("zoned_dec", node);
                AddFieldType("rep_grupp_fixed", node);
                AddFieldType("rep_grupp_var", node);
            }
        }

        private static void AddFieldType(string datatyp, XmlNode parent)
        {
            var fieldTypeNode = AddEmptyElement(parent, "fieldType");
            AddAttribute(fieldTypeNode, "name", datatyp);
            // The type's name and its dataType carry the same text.
            AddSimpleElement(fieldTypeNode, "dataType", datatyp);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Passes the addml prefix and namespace to XmlHelper only when usePrefix is set, so every
        /// element matches the root created in MakeDeclaration.
        /// </summary>
        private static XmlNode AddEmptyElement(XmlNode parent, string nodeName)
        {
            if (usePrefix)
            {
                return XmlHelper.AddEmptyElement(parent, nodeName, addmlPrefix, addmlNS);
            }
            return XmlHelper.AddEmptyElement(parent, nodeName);
        }

        private static XmlNode AddSimpleElement(XmlNode parent, string nodeName, string value)
        {
            if (usePrefix)
            {
                return XmlHelper.AddSimpleElement(parent, nodeName, value, addmlPrefix, addmlNS);
            }

            return XmlHelper.AddSimpleElement(parent, nodeName, value);
        }

        /// <summary>
        /// Adds an attribute without prefix or namespace, as used for name, definitionReference and
        /// typeReference.
        /// </summary>
        private static XmlAttribute AddAttribute(XmlNode parent, string name, string value)
        {
            return XmlHelper.AddAttribute(parent, name, value);
        }

        /// <summary>
        /// Adds a qualified attribute; MakeDeclaration uses it for the xmlns declarations and
        /// xsi:schemaLocation.
        /// </summary>
        private static XmlAttribute AddAttribute(XmlNode parent, string name, string value, string prefix, string nsuri)
        {
            return XmlHelper.AddAttribute(parent, name, value, prefix, nsuri);
        }

        #endregion

        #endregion

    }
}
