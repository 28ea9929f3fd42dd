/*
 * Validates XML files against XSD schemas named in the file, against a given schema file or
 * against a DTD, and checks that the XML declaration names the expected encoding. Every call feeds
 * the same ErrorCount and FirstErrors on the instance. Validation events count every error but
 * keep only the first MaxNoOfErrors, while load failures and declaration problems are always
 * counted and stored, with summaries inserted at the front. Two of the static factories open the
 * file by full path and switch the current directory to the file's folder while reading, then
 * restore it. Each factory returns the instance so the caller can inspect the errors and the
 * loaded document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace Soldatec.Xml {
	public class XmlValidator {
		/// <summary>
		/// Holds at most MaxNoOfErrors entries from validation events, but load and declaration
		/// errors are added beyond that limit.
		/// </summary>
		public readonly List<XmlError> FirstErrors = new List<XmlError>();
		public int MaxNoOfErrors { get; set; } = 20;
		/// <summary>
		/// Total number of errors seen, including those not kept in FirstErrors; it is never reset.
		/// </summary>
		public int ErrorCount { get; private set; }

		/// <summary>
		/// Returns the XMLDocument or null if no xml has been loaded.
		/// </summary>
		public XmlDocument XmlDokument { get; private set; }

		public static XmlValidator ValidateWithoutSchemaName(string fileName, string teckenuppsättning, int maxNoOfErrors = 20) {
			fileName = Path.GetFullPath(fileName);
			// The stream carries no base URI, so relative schema paths resolve against the current
			// directory, which is set to the file's folder here.
			var oldWorkingDirectory = SetCurrentDirFromFileName(fileName);
			try {
				var result = new XmlValidator();
				using (FileStream fs = new FileStream(fileName, FileMode.Open)) {
					result.ValidateWithoutSchemaName(fs, teckenuppsättning, maxNoOfErrors);
				}
				return result;
			} finally {
				// Restored even when validation throws, since the working directory applies to the
				// whole process.
				Directory.SetCurrentDirectory(oldWorkingDirectory);
			}
		}

		public static XmlValidator ValidateXmlDeclarationInXsdAndXsl(string fileName, string teckenuppsättning) {
			var result = new XmlValidator();
			// Unlike the other factories, the file name is used as given and the working directory
			// is not changed, since nothing external is resolved.
			using (FileStream fs = new FileStream(fileName, FileMode.Open)) {
				result.ValidateXsdAndXsltsXmlDeclaration(fs, teckenuppsättning);
			}
			return result;
		}

		public static XmlValidator ValidateWithoutDtdName(string fileName, int maxNoOfErrors = 20) {
			fileName = Path.GetFullPath(fileName);
			var oldWorkingDirectory = SetCurrentDirFromFileName(fileName);
			try {
				var result = new XmlValidator();
				using (FileStream fs = new FileStream(fileName, FileMode.Open)) {
					result.ValidateWithoutDtdName(fs, maxNoOfErrors);
				}
				return result;
			} finally {
				Directory.SetCurrentDirectory(oldWorkingDirectory);
			}
		}

		/// <summary>
		/// Sätter arbetskatalogen till den katalog som den av parametern angiven filen finns i och
		/// returnerar den aktuella arbetskatalogen inför satt åtgärd så att man t.ex. kan göra detta i en try-finally och återställa
		/// arbetskatalogen efter åtgärden.
		/// </summary>
		static string SetCurrentDirFromFileName(string fileName) {
			var oldWorkingDirectory = Directory.GetCurrentDirectory();
			var newWorkingDir = Path.GetDirectoryName(fileName);
			// An empty directory part leaves the working directory unchanged.
			if (!string.IsNullOrWhiteSpace(newWorkingDir))
				Directory.SetCurrentDirectory(newWorkingDir);
			return oldWorkingDirectory;
		}

		/// <summary>
		/// Validerar en xml-fil mot de i filen angivna Xsd-filerna.
		/// Om ett fel uppstår returneras true, annars false.
		/// </summary>
		public bool ValidateWithoutSchemaName(Stream xmlStream, string teckenuppsättning, int maxNoOfErrors = 20) {
			MaxNoOfErrors = maxNoOfErrors;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			// Warnings also reach SchemaValidationEvent and are counted like errors, for example
			// for elements that have no schema information.
			settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema | XmlSchemaValidationFlags.ProcessSchemaLocation | XmlSchemaValidationFlags.ReportValidationWarnings;
			settings.ValidationEventHandler += SchemaValidationEvent;
			settings.XmlResolver = new XmlUrlResolver();

			using (XmlReader reader = XmlReader.Create(xmlStream, settings)) {
				XmlDokument = new XmlDocument();
				try {
					XmlDokument.Load(reader);

					// No loaded schema, or unknown validity, means nothing was validated. The
					// method then returns at once and skips the declaration check.
					if (XmlDokument.Schemas.Count == 0 ||
						(XmlDokument.SchemaInfo.Validity) == System.Xml.Schema.XmlSchemaValidity.NotKnown) {
						FirstErrors.Insert(0,
							new XmlError { Message = "Filen kunde inte valideras. Kontrollera xml-huvudet, schema-referenserna och bifogade scheman." });
						ErrorCount++;
						return ErrorCount > 0;
					}
				} catch (XmlException e) {
					FirstErrors.Add(new XmlError { Message = e.Message });
					ErrorCount++;
				}
				// Also runs after a load exception has been recorded.
				CheckXmlDeclaration(teckenuppsättning);
			}
			return ErrorCount > 0;
		}

		bool ValidateXsdAndXsltsXmlDeclaration(Stream xmlStream, string teckenuppsättning) {
			XmlDokument = new XmlDocument();
			// Stylesheets and schemas are only parsed here, so nothing they refer to is resolved.
			// Only well-formedness and the declaration are checked.
			XmlDokument.XmlResolver = null;
			try {
				XmlDokument.Load(xmlStream);
			} catch (XmlException e) {
				FirstErrors.Add(new XmlError { Message = e.Message });
				ErrorCount++;
				return true;
			}
			CheckXmlDeclaration(teckenuppsättning);
			return ErrorCount > 0;
		}


		void CheckXmlDeclaration(string expectedEncoding) {
			if (XmlDokument == null)
				return;

			// The declaration, when present, is a child of the document node itself.
			XmlDeclaration xmlDeclaration = XmlDokument.ChildNodes.OfType<XmlDeclaration>().FirstOrDefault();
			if (xmlDeclaration == null) {
				FirstErrors.Insert(0, new XmlError { Message = "Filen saknar xml-deklaration." });
				ErrorCount++;
				return;
			}
			if (string.IsNullOrWhiteSpace(xmlDeclaration.Encoding)) {
				FirstErrors.Insert(0, new XmlError { Message = "Filen saknar encoding i xml-deklarationen." });
				ErrorCount++;
				return;
			}
			// The comparison runs after NormalizeEncoding, so "utf 8" and "UTF-8" match. An empty
			// expected encoding skips this check.
			if (!string.IsNullOrEmpty(expectedEncoding) && !string.IsNullOrWhiteSpace(xmlDeclaration.Encoding) &&
				NormalizeEncoding(xmlDeclaration.Encoding) != NormalizeEncoding(expectedEncoding)) {
				FirstErrors.Insert(0, new XmlError { Message = "Teckenuppsättningen i xml-deklarationen i filen överensstämmer inte med metadata." });
				ErrorCount++;
			}
		}

		private string NormalizeEncoding(string encoding) {
			return encoding?.Replace(" ", "-").ToUpper();
		}

		void ValidateWithoutDtdName(FileStream xmlStream, int maxNoOfErrors) {
			MaxNoOfErrors = maxNoOfErrors;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationEventHandler += SchemaValidationEvent;
			settings.ValidationType = ValidationType.DTD;
			settings.DtdProcessing = DtdProcessing.Parse;
			settings.XmlResolver = new XmlUrlResolver();

			using (XmlReader reader = XmlReader.Create(xmlStream, settings)) {
				try {
					// DTD errors arrive through SchemaValidationEvent while the whole file is
					// read; only well-formedness failures throw.
					while (reader.Read()) {
					}
				} catch (XmlException e) {
					FirstErrors.Add(new XmlError { Message = e.Message });
					ErrorCount++;
				}
			}
		}


		/// <summary>
		/// Validerar en xml-fil mot en given xml-schemafil.
		/// Om ett fel uppstår returneras true, annars false.
		/// </summary>
		public bool Validate(Stream xmlStream, string schemaFileName) {
			XmlReader schemaReader = XmlReader.Create(schemaFileName);
			try {
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.Schema;
				// A null target namespace takes the namespace declared by the schema file itself.
				settings.Schemas.Add(null, schemaReader);
				settings.ValidationEventHandler += SchemaValidationEvent;
				settings.XmlResolver = new XmlUrlResolver();

				// Read errors other than validation, such as malformed XML, are not caught and
				// reach the caller.
				XmlReader reader = XmlReader.Create(xmlStream, settings);
				while (reader.Read()) {
				}
				// Rewinds so the caller can read the stream again, which needs a seekable stream.
				xmlStream.Seek(0, SeekOrigin.Begin);
			} finally {
				schemaReader.Close();
			}
			// Also counts errors from earlier calls on the same instance.
			return ErrorCount > 0;
		}

		void SchemaValidationEvent(object sender, ValidationEventArgs args) {
			ErrorCount++;
			// Every event is counted, but only the first MaxNoOfErrors are stored. With the
			// default of 20, the 21st and later events only raise ErrorCount.
			if (ErrorCount <= MaxNoOfErrors)
				FirstErrors.Add(GetError(sender, args));
		}

		public static XmlError GetError(object sender, ValidationEventArgs args) {
			string name = null;
			// The reader's current node name identifies the element where the problem was found.
			if (sender is XmlReader)
				name = (sender as XmlReader).Name;

			return new XmlError {
				Row = args.Exception.LineNumber,
				Pos = args.Exception.LinePosition,
				Element = name,
				Message = args.Message
			};
		}
	}
}
