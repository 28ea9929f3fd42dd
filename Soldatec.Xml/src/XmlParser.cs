/*
 * Loads an XML stream with schema validation, then reads typed values out of the document by XPath
 * and collects problems as messages in the shared XmlErrors list. Callers load first, set
 * NamespaceManager if their XPaths use prefixes, and then call the Get methods. These return null
 * when a node is missing or empty, and add a "saknas" error when the value is mandatory. The
 * numeric and date readers build on GetString, so they inherit its null and error handling. The
 * optional parentID is prefixed to each message to tell which record it concerns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Soldatec.Xml {
	public class XmlParser {
		/// <summary>
		/// Filled by the validation handler, by load failures and by the Get methods. Nothing
		/// clears it, so one instance accumulates errors across calls.
		/// </summary>
		public List<string> XmlErrors = new List<string>();
		/// <summary>
		/// The culture that GetDateTime parses date text with.
		/// </summary>
		public CultureInfo Culture = new CultureInfo("sv-SE");
		/// <summary>
		/// Passed to every SelectSingleNode. It must be set before using XPaths with prefixes,
		/// otherwise selection throws.
		/// </summary>
		public XmlNamespaceManager NamespaceManager;

		public XmlDocument LoadAndValidate(Stream xmlStream, string felmeddelande = null, bool tvättaFilePrefix = false) {
			var settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			// Schemas are taken from the document's own xsi:schemaLocation attributes, which the
			// XmlUrlResolver below fetches.
			settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessSchemaLocation;
			settings.ValidationEventHandler += schemaValidationEventHandler;
			settings.XmlResolver = new XmlUrlResolver();
			if (tvättaFilePrefix)
				xmlStream = GetTvättadStream(xmlStream);
			var reader = XmlReader.Create(xmlStream, settings);

			var doc = new XmlDocument();
			try {
				// Well-formedness errors end loading with an exception, which is recorded here.
				// Schema errors do not throw, because a handler is attached.
				doc.Load(reader);
			} catch (XmlException ex) {
				XmlErrors.Add(ex.Message);
			}
			// NotKnown means no schema was applied, for example when schemaLocation is missing or
			// loading failed. The summary is inserted at index 0 so it heads the list.
			if (doc.SchemaInfo.Validity == XmlSchemaValidity.NotKnown)
				XmlErrors.Insert(0, felmeddelande ?? "Filen kunde inte valideras. Kontrollera att det finns ett schemaLocation-attribut och att schemat är tillgängligt.");

			return doc;
		}

		Stream GetTvättadStream(Stream xmlStream) {
			// ISO-8859-1 reads each byte as one character and writes it back as the same byte, so the
			// file keeps the encoding it declares.
			using (StreamReader r = new StreamReader(xmlStream, Encoding.GetEncoding("ISO-8859-1"), false, 1024, true)) {
				var xmlcontent = r.ReadToEnd();
				// Turns xlink:href="file:x.xsd" into xlink:href="x.xsd", leaving the rest of the
				// text unchanged.
				xmlcontent = xmlcontent.Replace(@"xlink:href=""file:", @"xlink:href=""");
				return GenerateStreamFromString(xmlcontent);
			}
		}

		Stream GenerateStreamFromString(string s) {
			var stream = new MemoryStream();
			// The writer is not disposed, since disposing it would also close the returned stream.
			// Flush pushes its buffer into the stream before the rewind.
			var writer = new StreamWriter(stream, Encoding.GetEncoding("ISO-8859-1"));
			writer.Write(s);
			writer.Flush();
			stream.Position = 0;
			return stream;
		}

		void schemaValidationEventHandler(object sender, ValidationEventArgs args) {
			// Same "Rad, Pos" format as XmlError.ToString, but without the element name.
			XmlErrors.Add($"Rad {args.Exception.LineNumber}, Pos {args.Exception.LinePosition}: {args.Message}");
		}

		public string GetString(XmlNode parentNode, string xpath) {
			return GetString(parentNode, xpath, true, "");
		}

		public string GetString(XmlNode parentNode, string xpath, bool isMandatory) {
			return GetString(parentNode, xpath, isMandatory, "");
		}

		public void AddError(string parentID, string message) {
			// For AddError("Order 7", "x saknas") the entry is "Order 7 - x saknas"; with a null
			// or empty parentID only the message is stored.
			if (parentID != null && parentID != "")
				parentID += " - ";
			else
				parentID = "";
			XmlErrors.Add(parentID + message);
		}

		public void AddMissingError(string parentID, string message) {
			AddError(parentID, $"{message} saknas");
		}

		/// <summary>
		/// Returns the InnerText of the first match. A node whose text is empty counts as missing,
		/// so an error is then recorded only for mandatory lookups.
		/// </summary>
		public string GetString(XmlNode parentNode, string xpath, bool isMandatory, string parentID) {
			if (parentNode == null) {
				AddMissingError(parentID, $"parentNode för '{xpath}'");
				return null;
			}
			try {
				// XPath errors, such as bad syntax or an undefined prefix, are caught below and
				// recorded instead of thrown.
				var node = parentNode.SelectSingleNode(xpath, this.NamespaceManager);
				if (node != null && !string.IsNullOrEmpty(node.InnerText))
					return node.InnerText;
				else if (isMandatory)
					AddMissingError(parentID, $"{parentNode.Name}/{xpath}");
			} catch (Exception ex) {
				AddError(parentID, parentNode.Name + "/" + xpath + ": " + ex.Message);
			}

			return null;
		}
		public string GetXml(XmlNode parentNode, string xpath) {
			return GetXml(parentNode, xpath, true, "");
		}

		public string GetXml(XmlNode parentNode, string xpath, bool isMandatory) {
			return GetXml(parentNode, xpath, isMandatory, "");
		}

		public string GetXml(XmlNode parentNode, string xpath, bool isMandatory, string parentID) {
			if (parentNode == null) {
				AddMissingError(parentID, $"parentNode för '{xpath}'");
				return null;
			}
			try {
				var node = parentNode.SelectSingleNode(xpath, this.NamespaceManager);
				// Unlike GetString, this returns the child markup, so elements inside the node are
				// kept as XML text.
				if (node != null && node.InnerXml != "")
					return node.InnerXml;
				else if (isMandatory)
					AddMissingError(parentID, $"{parentNode.Name}/{xpath}");
			} catch (Exception ex) {
				AddError(parentID, parentNode.Name + "/" + xpath + ": " + ex.Message);
			}

			return null;
		}
		public long? GetLong(XmlNode parentNode, string xpath) {
			return GetLong(parentNode, xpath, true, "");
		}

		public long? GetLong(XmlNode parentNode, string xpath, bool isMandatory) {
			return GetLong(parentNode, xpath, isMandatory, "");
		}

		public long? GetLong(XmlNode parentNode, string xpath, bool isMandatory, string parentID) {
			string xmlValue = GetString(parentNode, xpath, isMandatory, parentID);
			if (xmlValue == null)
				return null;

			long value = long.MinValue;
			// If parsing fails, TryParse sets value to 0, which is returned after the error is
			// recorded.
			if (!long.TryParse(xmlValue, out value))
				AddError(parentID, parentNode.Name + "/" + xpath + " är inte ett giltigt heltal '" + xmlValue + "'");

			return value;
		}

		public int? GetInt(XmlNode parentNode, string xpath) {
			return GetInt(parentNode, xpath, true, "");
		}

		public int? GetInt(XmlNode parentNode, string xpath, bool isMandatory) {
			return GetInt(parentNode, xpath, isMandatory, "");
		}

		public int? GetInt(XmlNode parentNode, string xpath, bool isMandatory, string parentID) {
			string xmlValue = GetString(parentNode, xpath, isMandatory, parentID);
			if (xmlValue == null)
				return null;

			int value = int.MinValue;
			// An unparsable value such as "12a" is recorded and yields null.
			if (!int.TryParse(xmlValue, out value)) {
				AddError(parentID, parentNode.Name + "/" + xpath + " är inte ett giltigt heltal '" + xmlValue + "'");
				return null;
			}
			return value;
		}

		public DateTime? GetDateTime(XmlNode parentNode, string xpath) {
			return GetDateTime(parentNode, xpath, true, "");
		}

		public DateTime? GetDateTime(XmlNode parentNode, string xpath, bool isMandatory) {
			return GetDateTime(parentNode, xpath, isMandatory, "");
		}

		public DateTime? GetDateTime(XmlNode parentNode, string xpath, bool isMandatory, string parentID) {
			var xmlValue = GetString(parentNode, xpath, isMandatory, parentID);
			if (xmlValue == null || xmlValue == "")
				return null;

			var value = DateTime.MinValue;
			// AssumeLocal treats text without a zone as local time. On failure TryParse leaves
			// DateTime.MinValue, which is returned after the error is recorded.
			if (!DateTime.TryParse(xmlValue, Culture, DateTimeStyles.AssumeLocal, out value))
				AddError(parentID, parentNode.Name + "/" + xpath + " har ogiltigt datumformat '" + xmlValue + "'");

			return value;
		}

		public XmlNode GetMandatoryNode(XmlNode parentNode, string xpath) {
			return GetMandatoryNode(parentNode, xpath, null);
		}

		public XmlNode GetMandatoryNode(XmlNode parentNode, string xpath, string parentID) {
			if (parentNode == null) {
				AddMissingError(parentID, xpath + " föräldernod");
				return null;
			}
			// Unlike the Get methods, this has no try/catch, so XPath errors reach the caller. A
			// node that is found but empty still counts as present.
			var node = parentNode.SelectSingleNode(xpath, this.NamespaceManager);
			if (node == null)
				AddMissingError(parentID, xpath);
			return node;
		}
	}
}
