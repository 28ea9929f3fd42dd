/*
 * Runs an XSLT stylesheet from a file over an XML string and returns the output as a string. It
 * can first remove the first default namespace declaration, so that stylesheet patterns without a
 * prefix can match the elements.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Soldatec.Xml {
	public class SimpleTransform {
		public static string TransformXml(string xsltFileName, string xmlString, bool isFragment, bool stripDefaultNamespace) {
			XslCompiledTransform myXslTrans = new XslCompiledTransform();
			myXslTrans.Load(xsltFileName);

			XmlDocument myXmlDocument = new XmlDocument();
			// Without a resolver, LoadXml fetches no external DTDs or entities that the input
			// refers to.
			myXmlDocument.XmlResolver = null;
			if (stripDefaultNamespace)
				xmlString = StripDefaultNamespace(xmlString);
			myXmlDocument.LoadXml(xmlString);

			StringBuilder builder = new StringBuilder();

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.OmitXmlDeclaration = isFragment;
			// Fragment conformance lets the writer accept output with several top-level nodes or
			// bare text.
			if (isFragment)
				settings.ConformanceLevel = ConformanceLevel.Fragment;


			XmlWriter writer;
			writer = XmlWriter.Create(builder, settings);

			myXslTrans.Transform(myXmlDocument, writer);
			return builder.ToString();
		}

		public static string StripDefaultNamespace(string xmlString) {
			string marker = @"xmlns=""";
			int index = xmlString.IndexOf(marker);
			// Only the first match is handled, and one at position 0 is left alone. For <a
			// xmlns="u"><b/></a> the marker sits at 3, and the span through the closing quote is
			// removed, giving <a ><b/></a>.
			if (index > 0) {
				int endIndex = xmlString.IndexOf(@"""", index + marker.Length); //Index of " that ends the default namespace
				if (endIndex > 0) {
					return xmlString.Remove(index, endIndex - index + 1);
				}
			}
			return xmlString;
		}
	}
}
