using System.Xml;
using Soldatec.Text;

namespace Soldatec.Xml {
	public static class XmlExtensions {
		/// <summary>
		/// Null or whitespace-only values write nothing, so no empty element is produced.
		/// </summary>
		public static void WriteElementIfNotEmpty(this XmlWriter w, string elementName, string elementValue) {
			if (string.IsNullOrWhiteSpace(elementValue))
				return;

			w.WriteElementString(elementName, elementValue);
		}

		/// <summary>
		/// Only elementValue decides whether anything is written; the attribute is written even
		/// when attributeValue is empty.
		/// </summary>
		public static void WriteElementIfNotEmpty(this XmlWriter w, string elementName, string attributeName, string attributeValue, string elementValue) {
			if (string.IsNullOrWhiteSpace(elementValue))
				return;

			w.WriteStartElement(elementName);
			w.WriteAttributeString(attributeName, attributeValue);
			w.WriteString(elementValue);
			w.WriteEndElement();
		}

		public static void WriteAttributeIfNotEmpty(this XmlWriter w, string attributeName, string attributeValue) {
			if (string.IsNullOrWhiteSpace(attributeValue))
				return;

			w.WriteAttributeString(attributeName, attributeValue);
		}

		public static bool IsEndElement(this XmlReader r, string elementName) {
			// The result is computed before the possible Read below, so it describes the node that
			// was current on entry.
			var result = r.Name == elementName && (r.NodeType == XmlNodeType.EndElement || r.IsEmptyElement);

			// If the current node is "Factory/", that is, if an empty element is encountered,
			// the next read is done so that the current node moves to "Factory" (end).
			// Otherwise, you cannot get the end of this element.
			if (result && r.IsEmptyElement)
				r.Read();

			return result;
		}

		/// <summary>
		/// Advances past one non-element node. On an element the reader stays where it is and false
		/// is returned, so a loop can skip to the next element.
		/// </summary>
		public static bool ReadNonElementNode(this XmlReader r) {
			var result = r.NodeType != XmlNodeType.Element;
			if (result)
				r.Read();
			return result;
		}

		public static string SafeReadElementContent(this XmlReader r) {
			// If "Factory/" is an empty element, the ReadElementContentAsString() method fails.
			// Also, if an empty element is read by ReadElementContentAsString(),
			// the end of the element cannot be obtained thereafter (even if IsEndElement () is called,
			// if it is determined to be an empty element).
			// the second Read () method fails because it overruns the end of the sentence.
			// So if it is an empty element, read it first.
			if (r.IsEmptyElement) {
				r.Read();
				return string.Empty;
			}
			return r.ReadElementContentAsString().SafeTrim();
		}
	}
}
