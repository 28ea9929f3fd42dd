/*
 * Extension methods that grow an XmlDocument tree from an existing node. Each new element or
 * attribute is created by the node's OwnerDocument. It is then appended as the last child,
 * inserted directly after the given sibling, or added to the attribute collection, and the created
 * node is returned for chaining. The element overloads differ only in whether a namespace URI and
 * prefix are passed on to CreateElement.
 */
using System.Xml;

namespace Soldatec.Xml {
	public static class XmlHelper {
		/// <summary>
		/// The parent must be a node inside a document, not the XmlDocument itself, because a
		/// document's OwnerDocument is null.
		/// </summary>
		public static XmlNode AddEmptyElement(this XmlNode parent, string nodeName) =>
			 parent.AppendChild(parent.OwnerDocument.CreateElement(nodeName));

		public static XmlNode AddEmptyElement(this XmlNode parent, string nodeName, string namespaceUri) =>
			 parent.AppendChild(parent.OwnerDocument.CreateElement(nodeName, namespaceUri));

		public static XmlNode AddEmptyElement(this XmlNode parent, string nodeName, string prefix, string namespaceUri) =>
			 parent.AppendChild(parent.OwnerDocument.CreateElement(prefix, nodeName, namespaceUri));

		/// <summary>
		/// refChild needs a parent node, and the new element becomes its next sibling.
		/// </summary>
		public static XmlNode InsertEmptyElementAfter(this XmlNode refChild, string nodeName) =>
			 refChild.ParentNode.InsertAfter(refChild.OwnerDocument.CreateElement(nodeName), refChild);

		public static XmlNode InsertEmptyElementAfter(this XmlNode refChild, string nodeName, string namespaceUri) =>
			 refChild.ParentNode.InsertAfter(refChild.OwnerDocument.CreateElement(nodeName, namespaceUri), refChild);

		public static XmlNode InsertEmptyElementAfter(this XmlNode refChild, string nodeName, string prefix, string namespaceUri) =>
			 refChild.ParentNode.InsertAfter(refChild.OwnerDocument.CreateElement(prefix, nodeName, namespaceUri), refChild);

		public static XmlNode AddSimpleElement(this XmlNode parent, string nodeName, string value) {
			var el = AddEmptyElement(parent, nodeName);
			// InnerText stores the value as escaped text, so markup characters in value do not
			// create child nodes.
			el.InnerText = value;
			return el;
		}

		public static XmlNode AddSimpleElement(this XmlNode parent, string nodeName, string value, string namespaceUri) {
			var el = AddEmptyElement(parent, nodeName, namespaceUri);
			el.InnerText = value;
			return el;
		}

		public static XmlNode AddSimpleElement(this XmlNode parent, string nodeName, string value, string prefix, string namespaceUri) {
			var el = AddEmptyElement(parent, nodeName, prefix, namespaceUri);
			el.InnerText = value;
			return el;
		}

		public static XmlAttribute AddAttribute(this XmlNode parent, string name, string value) {
			var attr = parent.Attributes.Append(parent.OwnerDocument.CreateAttribute(name));
			attr.Value = value;
			return attr;
		}

		public static XmlAttribute AddAttribute(this XmlNode parent, string name, string value, string prefix, string namespaceUri) {
			var attr = parent.OwnerDocument.CreateAttribute(prefix, name, namespaceUri);
			// Append replaces an existing attribute with the same name and namespace rather than
			// adding a second one.
			attr = parent.Attributes.Append(attr);
			attr.Value = value;
			return attr;
		}
	}
}
