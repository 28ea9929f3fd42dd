using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Soldatec.Xml
{
  /// <summary>
  /// Loads the stylesheet from disk on every call, so each transform pays the compile cost again.
  /// </summary>
  public class SimpleTransform
  {
    /// <summary>
    /// Transform Xml data.
    /// </summary>
    /// <param name="xsltFileName">Full path to the xsl-file</param>
    /// <param name="xmlString">XML data as string</param>
    /// <param name="isFragment">Whether the outputted xml is a full document or a fragment</param>
    /// <returns>The transformed xml</returns>
    public static string TransformXml(string xsltFileName, string xmlString, bool isFragment, bool stripDefaultNamespace)
    {
      XslCompiledTransform transformation = new XslCompiledTransform();
      transformation.Load(xsltFileName);

      XmlDocument myXPathDoc = new XmlDocument();
      // With no resolver, external DTDs and entities in the input are not fetched while loading.
      myXPathDoc.XmlResolver = null;
      if (stripDefaultNamespace)
      {
        // Stripping happens on the raw text before parsing, so only the first default namespace
        // declaration is removed.
        xmlString = StripDefaultNamespace(xmlString);
      }
      myXPathDoc.LoadXml(xmlString);

      System.Text.StringBuilder result = new System.Text.StringBuilder();
      XmlWriterSettings settings = new XmlWriterSettings();
      // A fragment gets no XML declaration and may have several top-level nodes.
      settings.OmitXmlDeclaration = isFragment;
      if (isFragment)
      {
        settings.ConformanceLevel = ConformanceLevel.Fragment;
      }
      XmlWriter writer = XmlWriter.Create(result, settings);

      transformation.Transform(myXPathDoc, writer);
      // The writer is never flushed or closed here, so any output it still buffers is not in the
      // returned text.
      return result.ToString();
    }

    /// <summary>
    /// Removes the default namespace from xml text
    /// This is necessary when XPath queries are applied to namespaced xml that has a default namespace
    /// It is not possible to use XPath queries on namespace 'without a name'
    /// </summary>
    /// <param name="xmlString">The xml text that will be changed</param>
    /// <returns>The changed xml text with the default namespace removed</returns>
    public static string StripDefaultNamespace(string xmlString)
    {
      // namespaces both have start and end string so we have to remove both - start,
      // by searching for the index of the end/close of the initial namespace 
      // there is no need to specify the start tag as the search starts there 
      string xmlnsStart = "xmlns=\"";

      // A match at index 0 is ignored, so text that begins with xmlns=" is returned unchanged.
      int nsIndex = xmlString.IndexOf(xmlnsStart);

      // searh for the first instance / start of namespace 
      if (nsIndex > 0)
      {
        // grab the index of the end tag 
        int endTag = xmlString.IndexOf("\"", (nsIndex + xmlnsStart.Length));

        // make sure we have a legit namespace (tag)
        if (endTag > 0)
        {
          // return the xmlstring without the namespace - this is likely not the 
          // fastest way to do this but its simple and functional 
          return xmlString.Remove(nsIndex, endTag - nsIndex + 1);
        }
      }

      // no namespace found return original string 
      return xmlString;
    }
  }
}
