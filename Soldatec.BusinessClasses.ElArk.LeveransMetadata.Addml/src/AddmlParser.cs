/*
 * Reads an ADDML XML stream into a Paket. ParseAddml loads and validates the document and binds
 * the prefix a to the root element's namespace. ParsePaket then fills package-level context and
 * content values, and ParseFiler builds or finds one file object per flatFile and dataObject. Flat
 * files are linked to record types through flatFileDefinitions, and ParseFaltinformation and
 * ParseFaltList turn their fields and keys into Falt objects. A fresh package gets new file
 * objects, while an existing package passed in is completed by matching files on name and path and
 * keeping some values it already holds. Problems found here are added to XmlErrors, and
 * DeriveMembers runs only when the list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using Soldatec.Xml;
using Soldatec.Text;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Addml
{
	public class AddmlParser : XmlParser
	{
    /// <summary>
    /// Organisation number used to build the creator ID when the package is LORVIRA; no value from
    /// the ADDML file replaces it.
    /// </summary>
    private static string LORVIRA_organisationsnummer = "2021000837";

		/// <summary>
		/// Running field counter used for FaltID. ParseAddml does not reset it, so a parser reused
		/// for a second document keeps numbering from where the first ended.
		/// </summary>
		private int faltidentitet;
		/// <summary>
		/// The package being filled. ParseFlatfil and the field and record-type methods read it
		/// directly instead of taking it as an argument, so it must be set before they run.
		/// </summary>
		private Paket paketet;
		private bool IsLORVIRA;
		/// <summary>
		/// Type given to the package by ParsePaket when it is not being completed.
		/// </summary>
		private Pakettyp pakettyp;
		/// <summary>
		/// True only while an existing non-LORVIRA package is being completed. It switches
		/// HittaEllerSkapaFil from creating files to looking them up, and it stops format, version
		/// and size from being overwritten.
		/// </summary>
		private bool PaketSkaKompletteras { get; set; }

		public Paket ParseAddml(Stream addmlStream, Paket paket = null , Pakettyp pakettyp = Pakettyp.Unknown)
		{
			// All per-call state is reset here so that a reused parser does not carry flags from
			// an earlier call.
			this.pakettyp = pakettyp;
			IsLORVIRA = false;
			PaketSkaKompletteras = false;
			//LORVIRA=BestallningBeskrivning:
			if (paket != null
				&& paket.Typ == Pakettyp.Scb
				&& paket.Metadatatyp == PaketMetadatatyp.GammelMets)
			{
				// LORVIRA is recognised only from the package argument: it must be an Scb package
				// with old METS metadata. The type given as the parameter is then replaced by the
				// package's own type.
				IsLORVIRA = true;
                this.pakettyp = paket.Typ;
            }
			string addmlValideringsfel = "Filen kunde inte valideras. Kontrollera att det finns ett schemaLocation-attribut i addml-taggen, och att http://xml.archive.example/addml/archive_addml.xsd är tillgänglig.";

			// If loading or validation left any entry in XmlErrors, the method returns null and no
			// package is built or changed.
			XmlDocument addmlDocument = LoadAndValidate(addmlStream, addmlValideringsfel, false);
			if (XmlErrors.Count > 0)
				return null;

			// Every XPath in this class uses the prefix a, which is bound to whatever namespace
			// the root element has. Documents in another namespace URI are therefore read the same
			// way.
			NamespaceManager = new XmlNamespaceManager(addmlDocument.NameTable);
			NamespaceManager.AddNamespace("a", addmlDocument.DocumentElement.NamespaceURI);

			// A fresh package is built when none is given or for LORVIRA. Only a non-LORVIRA
			// package passed in is completed in place, and that is the only path that sets
			// PaketSkaKompletteras.
			if (paket == null || IsLORVIRA)  //LORVIRA=BestallningBeskrivning
				this.paketet = IsLORVIRA ? new Paket(PaketMetadatatyp.GammelMets) : new Paket(PaketMetadatatyp.Unknown);
            else
			{
				// The caller's package is filled in place. Its files must already exist, because
				// HittaEllerSkapaFil will only look them up.
				this.paketet = paket;
				PaketSkaKompletteras = true;
			}
			// The whole ADDML text is kept on the package alongside the parsed values.
			paketet.Addml = addmlDocument.OuterXml;

			// Order matters here. ParsePaket sets paket.Typ, which ParseFiler then uses to choose
			// between old and new flat-file and field classes.
			ParsePaket(addmlDocument, paketet);
			ParseFiler(addmlDocument, paketet);

			if (XmlErrors.Count == 0)
			{
				// Derived values are computed only for an error-free parse. The package is still
				// returned when errors exist, so callers must check XmlErrors.
				paketet.DeriveMembers();
			}

			return paketet;
		}

		public AddmlParser() { }

		static string GetAdditionalElementXpath(string elementName)
		{
			return "a:additionalElements/a:additionalElement[@name='" + elementName + "']/a:value";
		}

		static string GetPropertyXpath(string elementName)
		{
			return "a:properties/a:property[@name='" + elementName + "']/a:value";
		}

		/// <summary>
		/// Quotes a value for use inside an XPath predicate. "abc" becomes 'abc', and a name like
		/// O'Brien becomes "O'Brien" so its apostrophe does not end the literal. Null becomes '',
		/// which matches only an empty attribute.
		/// </summary>
		static string GetXpathLiteral(string value)
		{
			return value != null && value.Contains("'") ? "\"" + value + "\"" : "'" + value + "'";
		}

		/// <summary>
		///  Parsa informationen om paketet från ADDML.
		/// </summary>
		/// <param name="addmlDocument">ADDML-dokumentet</param>
		/// <param name="paket">Paketet som ska kompletteras med informationen från ADDML-filen</param>
		private void ParsePaket(XmlDocument addmlDocument, Paket paket)
		{
			XmlNode dataSetNode = GetMandatoryNode(addmlDocument.DocumentElement, "a:dataset");
			ParsePaket(dataSetNode, paket);
		}

		private void ParsePaket(XmlNode dataSetNode, Paket paket)
		{
			XmlNode referenceNode = GetMandatoryNode(dataSetNode, "a:reference");
			XmlNode contextNode = GetMandatoryNode(referenceNode, "a:context");
			XmlNode contentNode = GetMandatoryNode(referenceNode, "a:content");
			// A package being completed keeps its existing type. Only new and LORVIRA packages
			// take the type from pakettyp, which for LORVIRA is Scb.
			if (!PaketSkaKompletteras)  //Nej vid komplettering
				paket.Typ = pakettyp;	//ändra inte PaketSkaKompletteras

			//Om ADDML-filen var korrumperad:
			if (dataSetNode == null || referenceNode == null || contextNode == null || contentNode == null)
				return;

			//LORVIRA=BestallningBeskrivning:
			if (IsLORVIRA)
			{
				// These context and content elements are read only for LORVIRA. The values below
				// the if block are read for every package.
				paket.DiarienummerLeverans = GetString(contextNode, GetAdditionalElementXpath("diarienummer"), false);
                paket.Beskrivning = GetString(dataSetNode, "a:description", false);
                paket.Arkivbildare = GetString(contextNode, GetAdditionalElementXpath("arkivbildare"), false);
                // The creator ID for LORVIRA is always the fixed organisation number with an ORG:
                // prefix, never a value read from the file.
                paket.ArkivbildareID = StringFormatter.AddPrefix(LORVIRA_organisationsnummer, "ORG:");
                paket.LevererandeMyndighet = GetString(contextNode, GetAdditionalElementXpath("levererandemyndighet"), false);
				paket.Servicebyra = GetString(contextNode, GetAdditionalElementXpath("servicebyra"), false);
				paket.Kontaktperson = GetString(contextNode, GetAdditionalElementXpath("kontaktperson"), false);
				paket.EpostKontaktperson = GetString(contextNode, GetAdditionalElementXpath("epostkontaktperson"), false);
				paket.Systemnamn = GetString(contextNode, GetAdditionalElementXpath("system"), false);
				paket.Startdatum = GetString(contentNode, GetAdditionalElementXpath("startdatum"), false);
		        paket.Slutdatum = GetString(contentNode, GetAdditionalElementXpath("slutdatum"), false);
            }
			// These fields are read for every package, including one being completed, so here
			// values from the ADDML file replace earlier ones.
			paket.TelefonnummerKontaktperson = GetString(contextNode, GetAdditionalElementXpath("telefonkontaktperson"), false);
			paket.Kostnadsstalle = GetString(contextNode, GetAdditionalElementXpath("kostnadsstalle"), false);
			paket.KontaktpersonForEfakturering = GetString(contextNode, GetAdditionalElementXpath("kontaktpersonefaktura"), false);
			paket.Arkivnamn = GetString(contextNode, GetAdditionalElementXpath("arkivnamn"), false);
			paket.AccessionsReferenskod = GetString(contextNode, GetAdditionalElementXpath("accessionsid"), false);
			paket.BatchIDNy = GetString(contextNode, GetAdditionalElementXpath("batchid"), false);
			// The current batch ID starts out equal to the new one read from the file.
			paket.BatchIDAktuell = paket.BatchIDNy;
			paket.Kommentar = GetString(contentNode, "a:description", false);

			// For AdbProjekt47 the batch ID read here is also recorded as the original one.
			if (paket.Typ == Pakettyp.AdbProjekt47)
				paket.BatchIDOriginal = paket.BatchIDAktuell;

		}

        /// <summary>
        /// Uses the same dataset node as ParsePaket and must run after it, because the file classes
        /// chosen here depend on paket.Typ.
        /// </summary>
        private void ParseFiler(XmlDocument addmlDocument, Paket paket)
        {
            XmlNode dataSetNode = GetMandatoryNode(addmlDocument.DocumentElement, "a:dataset");
            ParseFiler(dataSetNode, paket);
        }

        private void ParseFiler(XmlNode datasetNode, Paket paket)
        {
            XmlNode flatFilesNode = datasetNode.SelectSingleNode("a:flatFiles", NamespaceManager);
            XmlNode dataObjectsNode = datasetNode.SelectSingleNode("a:dataObjects", NamespaceManager);
            // A dataset needs at least one of the two lists. Without either, no file is read and
            // an error is recorded.
            if (flatFilesNode == null && dataObjectsNode == null)
            {
                XmlErrors.Add("Varken flatFiles eller dataObjects existerar.");
                return;
            }

			if (flatFilesNode != null)
			{
				XmlNodeList flatFileNodeList = flatFilesNode.SelectNodes("a:flatFile", NamespaceManager);
				if (flatFileNodeList.Count > 0)
				{
					foreach (XmlNode flatFileNode in flatFileNodeList)
					{
						Flatfil flatfil;
						// Both name and path are needed for HittaEllerSkapaFil, which matches or
						// creates the file on that pair.
						string filnamn = GetString(flatFileNode, "@name");
						string sokvag = GetString(flatFileNode, GetPropertyXpath("sokvag"), false);
						// Only flat-file paths are converted to backslash separators here.
						// dataObject paths below are passed on as read.
						if (sokvag != null)
							sokvag = sokvag.Replace("/", @"\");
						// AdbProjekt47 packages use the old flat-file class, and every other type
						// uses the new one. The same split is applied later to record types and
						// fields.
						if (paket.Typ == Pakettyp.AdbProjekt47)
							flatfil = HittaEllerSkapaFil<GammalFlatfil>(paket, sokvag, filnamn);
						else
							flatfil = HittaEllerSkapaFil<NyFlatfil>(paket, sokvag, filnamn);
						if (flatfil != null)  //Skyddar mot osymmetri ADDML-METS i klassen AddmlParser
							ParseFlatfil(flatfil, flatFilesNode, flatFileNode);
					}

                    // Definitions are parsed after every flat file has been created or found.
                    // ParseFlatFileDefinition links record types to those files by file name or by
                    // Postnamn.
                    foreach (XmlNode flatFileDefinitionNode in flatFilesNode.SelectSingleNode("a:flatFileDefinitions", NamespaceManager).SelectNodes("a:flatFileDefinition", NamespaceManager))
                    {
                        ParseFlatFileDefinition(paket, flatFileDefinitionNode);
                    }
				}
				else
					XmlErrors.Add("Det finns inga flatFile under flatFiles");
			}

			if (dataObjectsNode != null)
			{
				XmlNodeList dataObjectNodeList = dataObjectsNode.SelectNodes("a:dataObject", NamespaceManager);
				if (dataObjectNodeList.Count > 0)
				{
					foreach (XmlNode dataObjectNode in dataObjectNodeList)
					{
						string sokvag = GetString(dataObjectNode, GetPropertyXpath("sokvag"), false);
						string filnamn = GetString(dataObjectNode, "@name");
						string filtyp = GetString(dataObjectNode, GetPropertyXpath("filtyp"), false);

						Fil fil;
						// Other is only a starting value. It is replaced whenever filtyp is
						// present, and it decides which file class is used.
						FileFormatType filformatTyp = FileFormatType.Other; //Bara för att styra till rätt typ av fil-objekt. Är inget filformat.
						// Without a filtyp no file object is created or looked up for this
						// dataObject, so it is left out of the package.
						if (filtyp == null)
							base.AddMissingError(filtyp, "filtyp till fil " + filnamn);
						else
						{
							// Xml and XmlRegister both map to XmlFil, AudioVideo maps to
							// AudioVisuellFil, and any other result maps to plain Fil.
							filformatTyp = FileFormat.GetType(paket, filtyp);
							if (filformatTyp == FileFormatType.XmlRegister || filformatTyp == FileFormatType.Xml)
								fil = HittaEllerSkapaFil<XmlFil>(paket, sokvag, filnamn);
							else if (filformatTyp == FileFormatType.AudioVideo)
								fil = HittaEllerSkapaFil<AudioVisuellFil>(paket, sokvag, filnamn);
							else
								fil = HittaEllerSkapaFil<Fil>(paket, sokvag, filnamn);
							if (fil != null)  //Skyddar mot osymmetri ADDML-METS i klassen AddmlParser
								ParseDataObject(fil, dataObjectNode);
						}
					}
				}
				else
					XmlErrors.Add("Det finns inga dataObject under dataObjects");
			}
		}

		/// <summary>
		/// Returns a file of class T for the given name and path. In completion mode a stored file
		/// that is missing or of another class gives null, and callers then skip it.
		/// </summary>
		private T HittaEllerSkapaFil<T>(Paket paket, string sokvag, string filnamn) where T : Fil, new()
		{
			Fil fil;
			if (PaketSkaKompletteras)
			{
				// Files are matched on both name and path, so path separators must agree with the
				// stored form; a file stores a missing path as "". SingleOrDefault throws if two
				// stored files share the same name and path.
				fil = paket.AllaFiler.SingleOrDefault(x => x.Filnamn == filnamn && x.Sokvag == (sokvag ?? ""));
				// Det kan bli null om filerna i ADDML ska kompletteras med andra filer, lagrade i andra postkassar,
				// som anges i inlämningen, men som inte finns med i paketet.

				if (fil != null && !(fil is T))
					XmlErrors.Add("Filtyper stämmer inte överens mellan METS och ADDML för '"
						+ sokvag + @"\" + filnamn + "'.");
			}
			else
			{
				// In creation mode the path is stored as given, which may be null. The file is
				// added to the package and also points back to it.
				fil = new T();
				fil.Sokvag = sokvag;
				fil.Filnamn = filnamn;
				paket.AddFil(fil);
				fil.Paket = paket;
			}
			
			// The as-cast turns a mismatched stored file into null after its error has been
			// recorded above.
			return fil as T;
		}
		
		private void ParseFlatfil(Flatfil fil, XmlNode flatFileListNode, XmlNode flatFileNode)
		{
			// Old flat files find their definition by their own file name. New ones use the
			// definitionReference attribute, which is also stored as Postnamn so
			// ParseFlatFileDefinition can match record types to files.
			string flatFileTypeReferenceKey = fil.Filnamn;
			
			if (fil is NyFlatfil)
			{
				flatFileTypeReferenceKey = GetString(flatFileNode, "@definitionReference");
				fil.Postnamn = flatFileTypeReferenceKey;
			}
			else if (!paketet.IsFlatfilsleverans)
				XmlErrors.Add("Elementet flatFiles hittades i en leverans som inte betraktas som en leverans av sekventiella filer");
			
			// The key is placed inside the XPath as a literal, in double quotes when it holds an apostrophe.
			XmlNode flatFileDefinitionNode = flatFileListNode.SelectSingleNode("a:flatFileDefinitions/a:flatFileDefinition[@name=" + GetXpathLiteral(flatFileTypeReferenceKey) + "]", NamespaceManager);
			// Without a matching definition the file keeps only what was set above; format,
			// separators, record count and common info are not read.
			if (flatFileDefinitionNode == null)
			{
				XmlErrors.Add("flatFileDefinition " + flatFileTypeReferenceKey + " saknas för sekventiella filen: " + fil.Filnamn);
				return;
			}
			
			// The lookup goes from the definition's typeReference to a flatFileType under
			// structureTypes/flatFileTypes. That type holds the format, separators and charset.
			string ffTypeReference = GetString(flatFileDefinitionNode, "@typeReference", false);
			XmlNode typeNode = flatFileListNode.SelectSingleNode("a:structureTypes/a:flatFileTypes/a:flatFileType[@name=" + GetXpathLiteral(ffTypeReference) + "]", NamespaceManager);
			if (typeNode == null)
			{
				// A missing attribute and an attribute naming no type are reported with different
				// messages; both end the parse of this file.
				if (ffTypeReference == null)
					XmlErrors.Add("Attributet typeReference saknas i flatFileDefinition " + fil.Postnamn + " för sekventiell fil " + fil.Filnamn);
				else
					XmlErrors.Add($"flatFileType {ffTypeReference} för sekventiell fil {fil.Filnamn} kunde inte hittas");
				return;
			}

			//LORVIRA=BestallningBeskrivning:
			if (!PaketSkaKompletteras || IsLORVIRA)
				fil.Filformat = GetFlatfileFormat(typeNode);
			// This check also runs in completion mode, where it tests the format the file already
			// held.
			if (fil.Filformat == null)
				base.AddMissingError(fil.Filnamn, "Filformat");
			
			// A delimited type gives both field and record separators. Any other type, including
			// one with neither format, is read as fixed and gives only the record separator.
			if (typeNode.SelectSingleNode("a:delimFileFormat", NamespaceManager) != null)
			{
				fil.Separationstecken = GetString(typeNode, "a:delimFileFormat/a:fieldSeparatingChar", false);
				fil.Postslutsmarkor = GetString(typeNode, "a:delimFileFormat/a:recordSeparator", false);
			}
			else
				fil.Postslutsmarkor = GetString(typeNode, "a:fixedFileFormat/a:recordSeparator", false);

			fil.Teckenuppsattning = GetString(typeNode, "a:charset", false);
			// The record count comes from the flatFile node, not the type, because several files
			// can share one type.
			fil.AntalPoster = GetInt(flatFileNode, GetPropertyXpath("postantal"), false);
			ParseCommonFileInfo(fil, flatFileNode);
		}
		
		private void ParseFlatFileDefinition(Paket paket, XmlNode flatFileDefinition)
		{
			// The paketet field and the paket argument are the same object when this is reached
			// from ParseAddml.
			Posttyp posttyp = null;			
			
			if (paket.Typ == Pakettyp.AdbProjekt47)
			{
				// In AdbProjekt47 packages a definition is tied to a flat file by its name. A
				// definition with no matching old file is skipped without an error.
				string filnamn = GetString(flatFileDefinition, "@name");
				GammalFlatfil gammalFlatfil = paket.GamlaFlatfiler.FirstOrDefault(f => f.Filnamn == filnamn);
				if (gammalFlatfil != null)
				{
					foreach (XmlNode recordDefinitionNode in flatFileDefinition.SelectNodes("a:recordDefinitions/a:recordDefinition", NamespaceManager))
					{
						// Each recordDefinition becomes its own record type, registered on the
						// package and on the file in both directions.
						posttyp = new GammalPosttyp();
						posttyp.Paket = paketet;
						paketet.Posttyps.Add(posttyp);
						(posttyp as GammalPosttyp).Flatfil = gammalFlatfil;
						gammalFlatfil.GamlaPosttyper.Add((GammalPosttyp)posttyp);
						posttyp.Namn = GetString(recordDefinitionNode, "@name");
						ParseFaltinformation(recordDefinitionNode, posttyp);
						// The record-type field is looked up only after ParseFaltinformation has
						// filled GamlaFalt, so the named field can be found and marked.
						string posttypsfaltnamn = GetString(recordDefinitionNode, "a:recordDefinitionFieldValue", false, posttyp.Namn);
						if (posttypsfaltnamn != null)
						{
							GammaltFalt matchandeFalt = (posttyp as GammalPosttyp).GamlaFalt.FirstOrDefault(f => f.Namn == posttypsfaltnamn);
							if (matchandeFalt != null)
								matchandeFalt.IsPosttypFalt = true;
							else
								XmlErrors.Add("Posttypsnamnet '" + posttypsfaltnamn + "' kan inte hittas.");
						}
						int? postlangd = GetInt(recordDefinitionNode, "a:fixedLength", false, posttyp.Namn);
						if (postlangd != null)
							(posttyp as GammalPosttyp).Postlangd = postlangd.Value;
					}
				}
			}
			else
			{
				// New packages take only the first recordDefinition of a definition as its single
				// record type.
				posttyp = new NyPosttyp(paket);
				paketet.Posttyps.Add(posttyp);
				XmlNode recordDefinitionNode = flatFileDefinition.SelectSingleNode("a:recordDefinitions/a:recordDefinition", NamespaceManager);
				posttyp.Namn = GetString(recordDefinitionNode, "@name");
				ParseFaltinformation(recordDefinitionNode, posttyp);

				// Every new flat file whose Postnamn equals the record type's name gets this type,
				// so several files can share one definition.
				IEnumerable<NyFlatfil> nyaFlatfiler = paket.NyaFlatfiler.Where(f => f.Postnamn == posttyp.Namn);

				foreach (NyFlatfil fil in nyaFlatfiler)
					fil.Posttyp = (NyPosttyp)posttyp;

				if (!nyaFlatfiler.Any())
					XmlErrors.Add("Kan inte hitta flatFile med definitionReference = '" + posttyp.Namn + "'.");
			}
		}
		
		/// <summary>
		/// Parsar recordDefinition-noden.
		/// Hit kommer noden som innehåller definitioner av fälten i posttypen, samt nycklar.
		/// </summary>
		/// <param name="recordDefinitionNode">recordDefinition-noden</param>
		/// <param name="posttyp">Posttypen som informationen ska läggas till i</param>
		private void ParseFaltinformation(XmlNode recordDefinitionNode, Posttyp posttyp)
		{
			// Fields must be read before keys, because the key loop below looks the fields up by
			// name in the lists ParseFaltList fills.
			XmlNode fieldDefinitionsNode = GetMandatoryNode(recordDefinitionNode, "a:fieldDefinitions");
			if (fieldDefinitionsNode == null)
				return;

			// Every child node of fieldDefinitions is turned into a field, and parsing starts at
			// level 1.
			ParseFaltList(fieldDefinitionsNode.ChildNodes, posttyp, 1);
			XmlNodeList keyNodeList = recordDefinitionNode.SelectNodes("a:keys/a:key", NamespaceManager);
			foreach (XmlNode keyNode in keyNodeList)
			{
				XmlNode primaryKeyNode = keyNode.SelectSingleNode("a:primaryKey", NamespaceManager);
				XmlNode foreignKeyNode = keyNode.SelectSingleNode("a:foreignKey", NamespaceManager);

				//Existerar det en primärnyckel?:
				if (primaryKeyNode != null)
				{
					// A primary key may list several fields, and each named field is marked as
					// part of it.
					XmlNodeList keyFieldNodeList = keyNode.SelectNodes("a:fieldDefinitionReferences/a:fieldDefinitionReference", NamespaceManager);
					foreach (XmlNode keyFieldNode in keyFieldNodeList)
					{
						string faltNamn = GetString(keyFieldNode, "@name", false);
						Falt matchandeFalt = null;
						if (paketet.Typ == Pakettyp.AdbProjekt47)
							matchandeFalt = (posttyp as GammalPosttyp).GamlaFalt.FirstOrDefault(f => f.Namn == faltNamn);
						else
							matchandeFalt = (posttyp as NyPosttyp).NyaFalt.FirstOrDefault(f => f.Namn == faltNamn);
						if (matchandeFalt != null)
							matchandeFalt.Primarnyckel = true;
						else
							XmlErrors.Add($"Fältet '{faltNamn}' som anges som primärnyckel i posttyp '{posttyp.Namn}' kan inte hittas.");
					}
				}
				else if (foreignKeyNode != null)
				{
					// A foreign key records on the local field a dotted name for the related field
					// rather than a reference to an object.
					string faltNamn = GetString(keyNode, "a:fieldDefinitionReferences/a:fieldDefinitionReference/@name", false);
					string namnPaRelateradFilen = GetString(keyNode, "a:foreignKey/a:flatFileDefinitionReference/@name", false);
					string faltNamnPaRelateradFilen = GetString(keyNode, "a:foreignKey/a:flatFileDefinitionReference/a:recordDefinitionReferences/a:recordDefinitionReference/a:fieldDefinitionReferences/a:fieldDefinitionReference/@name", false);

					Falt matchandeFalt = null;
					string namn = null;
					if (paketet.Typ == Pakettyp.AdbProjekt47)
					{
						string relateradFilnamn = namnPaRelateradFilen;
						// For AdbProjekt47 the flatFileDefinition name is the related file name,
						// and the record name is read as a middle part. For example, file KUND,
						// record P1 and field ID give "KUND.P1.ID".
						namnPaRelateradFilen = GetString(keyNode, "a:foreignKey/a:flatFileDefinitionReference/a:recordDefinitionReferences/a:recordDefinitionReference/@name", false);
						matchandeFalt = (posttyp as GammalPosttyp).GamlaFalt.FirstOrDefault(f => f.Namn == faltNamn);
						namn = relateradFilnamn + "." + namnPaRelateradFilen + "." + faltNamnPaRelateradFilen;
					}
					else
					{
						matchandeFalt = (posttyp as NyPosttyp).NyaFalt.FirstOrDefault(f => f.Namn == faltNamn);
						// New packages use two parts, definition and field, for example
						// "kunder.id".
						namn = namnPaRelateradFilen + "." + faltNamnPaRelateradFilen;
					}
					if (matchandeFalt != null)
						matchandeFalt.FrammandeNycklar.Add(namn);
					else
						XmlErrors.Add($"Fältet '{faltNamn}' som anges som främmande nyckel i posttyp '{posttyp.Namn}' kan inte hittas.");
				}
			}
		}
		
		/// <summary>
		/// Parsar fält-noderna.
		/// </summary>
		/// <param name="fieldNodeList">Fält-noderna</param>
		/// <param name="posttyp">Posttypen som informationen ska läggas till i</param>
		/// <param name="niva">På vilken nestlingsnivå från posttypstoppnivån den aktuella fältdefinitionen är</param>
		private void ParseFaltList(XmlNodeList fieldNodeList, Posttyp posttyp, int niva)
		{
			// Only old fields record their nesting level. New fields are added to NyaFalt at once,
			// while old fields are added to GamlaFalt only after all their values are read.
			foreach (XmlNode fieldNode in fieldNodeList)
			{
				Falt falt;
				if (paketet.Typ == Pakettyp.AdbProjekt47)
				{
					falt = new GammaltFalt();
					(falt as GammaltFalt).Niva = niva;
				}
				else
				{
					falt = new NyttFalt();
					(posttyp as NyPosttyp).NyaFalt.Add((NyttFalt)falt);
				}
				falt.Namn = GetString(fieldNode, "@name", false);
				falt.Datatyp = GetString(fieldNode, "@typeReference", false);
				falt.Beskrivning = GetString(fieldNode, "a:description", false);
				falt.Start = GetInt(fieldNode, "a:startPos", false);
				falt.Slut = GetInt(fieldNode, "a:endPos", false);
				// A fixed length takes precedence over a maximum one. With fixedLength 10 and
				// maxLength 20 the length is 10, and with only maxLength 20 it is 20.
				falt.Langd = GetInt(fieldNode, "a:fixedLength", false);
				int? maxLangd = GetInt(fieldNode, "a:maxLength", false);
				if (falt.Langd == null && maxLangd != null)
					falt.Langd = maxLangd;
				// These three reads select the property element itself, not its a:value child as
				// GetPropertyXpath does.
				falt.MinvardeFil = GetString(fieldNode, "a:properties/a:property[@name='minvarde']", false);
				falt.MaxvardeFil = GetString(fieldNode, "a:properties/a:property[@name='maxvarde']", false);
				falt.Kommentar = GetString(fieldNode, "a:properties/a:property[@name='kommentar']", false);
				// Only top-level fields are marked to be created, so any level above 1 gives
				// false.
				falt.Skapas = niva > 1 ? false : true;

				// IDs increase by one per field in document order across all record types, for
				// example 1, 2, 3 for three fields.
				faltidentitet = faltidentitet + 1;
				falt.FaltID = faltidentitet;

				if (paketet.Typ == Pakettyp.AdbProjekt47)
					(posttyp as GammalPosttyp).GamlaFalt.Add((GammaltFalt)falt);
				//Kan inte hålla reda på om det kommer en primärnyckel från recordDefnitionToXsd förrän recordDefinition-noden
				//har parsats klart, så denna information lastas in senare i metoden ParseFaltinformation.
			}
		}
		
		/// <summary>
		/// Parsa DataObject-noden för att plocka informationen om de fysiska objekten på transfereringsenheten.
		/// </summary>
		/// <param name="fil">Objektet som motsvarar den fysiska filen, som informationen ska förses med</param>
		/// <param name="dataObjectNode">dataObject-noden</param>
		private void ParseDataObject(Fil fil, XmlNode dataObjectNode)
		{
			//LORVIRA=BestallningBeskrivning:
			if (!PaketSkaKompletteras || IsLORVIRA)
				fil.Filformat = GetString(dataObjectNode, GetPropertyXpath("filtyp"), false);
			// The format is set from the same filtyp property that chose the file class, but only
			// when the package is not being completed or is LORVIRA.
			fil.Teckenuppsattning = GetString(dataObjectNode, GetPropertyXpath("teckenuppsattning"), false);
			ParseCommonFileInfo(fil, dataObjectNode);
			// Subtype values are read after the common ones, and only for the matching file class.
			if (fil is AudioVisuellFil)
				ParseAudioVisuellFil(fil as AudioVisuellFil, dataObjectNode);
			if (fil is XmlFil)
				ParseXmlFil(fil as XmlFil, dataObjectNode);
		}
		
		/// <summary>
		/// Här plockas information från fil-noden som är gemensam för flatfil- och dataObject-noderna.
		/// </summary>
		/// <param name="fil">Filobjektet som informationen ska göras tillgängligt från</param>
		/// <param name="fileNode">flatFil- el dataObject-noden i ADDML-filen</param>
		private void ParseCommonFileInfo(Fil fil, XmlNode fileNode)
		{
			// Shared by flat files and dataObjects, so the same property names are read from both
			// kinds of node.
			fil.Arkivfilnamn = GetString(fileNode, GetPropertyXpath("arkivfilnamn"), false);
			fil.InnehallOchTidpunkt = GetString(fileNode, GetPropertyXpath("innehallochtidpunkt"), false);
			fil.Populationsbeskrivning = GetString(fileNode, GetPropertyXpath("populationsbeskrivning"), false);
			fil.SekretessgradHosMyndigheten = GetString(fileNode, GetPropertyXpath("sekretessgrad"), false);
			fil.Personregister = GetString(fileNode, GetPropertyXpath("personregister"), false);
			fil.UppgifternasUrsprung = GetString(fileNode, GetPropertyXpath("uppgiftersursprung"), false);
			fil.Kommentar = GetString(fileNode, GetPropertyXpath("kommentar"), false);
			// Version and size are taken only for new packages or LORVIRA, so completion keeps
			// the values already held.
			if (!PaketSkaKompletteras || IsLORVIRA) //LORVIRA=BestallningBeskrivning
			{
				fil.Version = GetString(fileNode, GetPropertyXpath("version"), false);
				fil.Storlek = GetLong(fileNode, GetPropertyXpath("filstorlek"), false);
			}
		}
		
		/// <summary>
		/// Här plockas de egenskaper som ska finnas på alla filer av formatet XML-schema och XML-DTD.
		/// </summary>
		/// <param name="xmlFil">Filobjektet som informationen ska göras tillgänglig från</param>
		/// <param name="dataObjectNode">dataObject-noden i ADDML-filen</param>
		private void ParseXmlFil(XmlFil xmlFil, XmlNode dataObjectNode)
		{
			// Only files mapped to XmlFil, meaning Xml or XmlRegister formats, get these three
			// properties.
			xmlFil.SchemaDTD = GetString(dataObjectNode, GetPropertyXpath("schema"), false);
			xmlFil.Xslt = GetString(dataObjectNode, GetPropertyXpath("xslt"), false);
			xmlFil.Css = GetString(dataObjectNode, GetPropertyXpath("css"), false);
		}
		
		/// <summary>
		/// Här plockas de egenskaper som ska finnas på alla filer av formatet AV-media.
		/// </summary>
		/// <param name="avFil">Filobjektet som informationen ska göras tillgänglig från</param>
		/// <param name="dataObjectNode">dataObject-noden i ADDML-filen</param>
		private void ParseAudioVisuellFil(AudioVisuellFil avFil, XmlNode dataObjectNode)
		{
			// All media values are kept as the raw strings from the file, including widths,
			// bitrates and channel counts.
			avFil.Speltid = GetString(dataObjectNode, GetPropertyXpath("speltid"), false);
			avFil.Titel = GetString(dataObjectNode, GetPropertyXpath("titel"), false);
			avFil.Plats = GetString(dataObjectNode, GetPropertyXpath("plats"), false);
			avFil.Tidpunkt = GetString(dataObjectNode, GetPropertyXpath("tidpunkt"), false);
			avFil.Beskrivning = GetString(dataObjectNode, GetPropertyXpath("beskrivning"), false);
			avFil.Upphovsman = GetString(dataObjectNode, GetPropertyXpath("upphovsman"), false);
			avFil.Rattigheter = GetString(dataObjectNode, GetPropertyXpath("rattigheter"), false);
			avFil.TillhorandeRegister = GetString(dataObjectNode, GetPropertyXpath("tillhorandeRegister"), false);
			avFil.RelationTill = GetString(dataObjectNode, GetPropertyXpath("relationTill"), false);
			avFil.VisualCodingName = GetString(dataObjectNode, GetPropertyXpath("visualCodingName"), false);
			avFil.VisualFormatVersion = GetString(dataObjectNode, GetPropertyXpath("visualFormatVersion"), false);
			avFil.VisualBitrateMode = GetString(dataObjectNode, GetPropertyXpath("visualBitrateMode"), false);
			avFil.VisualCodingBitrate = GetString(dataObjectNode, GetPropertyXpath("visualCodingBitrate"), false);
			avFil.Bildbredd = GetString(dataObjectNode, GetPropertyXpath("bildbredd"), false);
			avFil.Bildhojd = GetString(dataObjectNode, GetPropertyXpath("bildhojd"), false);
			avFil.AspectRatio = GetString(dataObjectNode, GetPropertyXpath("aspectRatio"), false);
			avFil.AudioCodingName = GetString(dataObjectNode, GetPropertyXpath("audioCodingName"), false);
			avFil.AudioFormatVersion = GetString(dataObjectNode, GetPropertyXpath("audioFormatVersion"), false);
			avFil.AudioBitrateMode = GetString(dataObjectNode, GetPropertyXpath("audioBitrateMode"), false);
			avFil.AudioCodingBitrate = GetString(dataObjectNode, GetPropertyXpath("audioCodingBitrate"), false);
			avFil.AudioChannels = GetString(dataObjectNode, GetPropertyXpath("audioChannels"), false);
			avFil.AudioBitsPerSample = GetString(dataObjectNode, GetPropertyXpath("audioBitsPerSample"), false);
			avFil.SamplingsFrequency = GetString(dataObjectNode, GetPropertyXpath("samplingsFrequency"), false);
		}
			
		private string GetFlatfileFormat(XmlNode flatFileTypeNode)
		{
			// Fixed is checked first, so a type that holds both formats is reported as "fixed". A
			// type with neither gives null, which ParseFlatfil reports as a missing format.
			if (flatFileTypeNode.SelectSingleNode("a:fixedFileFormat", NamespaceManager) != null)
				return "fixed";
			else if (flatFileTypeNode.SelectSingleNode("a:delimFileFormat", NamespaceManager) != null)
				return "separated";
			else
				return null;
		}
	}
}
