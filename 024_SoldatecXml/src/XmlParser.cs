/*
 * Reads text, integer and date values from XML nodes through XPath and records each problem as a
 * message in XmlErrors instead of throwing. Every typed getter goes through the four-argument
 * GetString, which selects with NamespaceManager and records missing or failing lookups; shorter
 * overloads default isMandatory to true and parentID to an empty string. Numbers and dates are
 * then parsed from that string, dates with Culture. Set NamespaceManager before querying prefixed
 * paths, then read XmlErrors once parsing is done.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

namespace Soldatec.Xml
{
  /// <summary>
  /// Class for parsing xml
  /// </summary>
  public class XmlParser
  {
    /// <summary>
    /// NamespaceManager with all namespace in the xml document
    /// If set this class will add namespacemanger to all XPath queries
    /// </summary>
    public XmlNamespaceManager NamespaceManager;
    /// <summary>
    /// Collects messages across all calls; nothing here clears it, so a reused parser keeps earlier
    /// messages.
    /// </summary>
    public List<string> XmlErrors = new List<string>();

    /// <summary>
    /// Culture that GetDateTime uses to read date text, so day, month and separator order follow
    /// Swedish rules.
    /// </summary>
    public CultureInfo Culture = new CultureInfo("sv-SE");

    public string GetString(System.Xml.XmlNode parentNode, string xpath)
    {
      return GetString(parentNode, xpath, true, "");
    }

    public string GetString(System.Xml.XmlNode parentNode, string xpath, bool isMandatory)
    {
      return GetString(parentNode, xpath, isMandatory, "");
    }

    /// <summary>
    /// A non-empty parentID becomes a prefix, e.g. "Order 7" and "x" give "Order 7 - x"; null or
    /// empty adds only the message.
    /// </summary>
    public void AddError(string parentID, string message)
    {
      if (parentID != null && parentID != "")
        parentID += " - ";
      else
        parentID = "";

      XmlErrors.Add(parentID + message);
    }

    public void AddMissingError(string parentID, string message)
    {
      AddError(parentID, string.Format("{0} saknas", message));
    }
    
    /// <summary>
    /// A node that exists but has empty text counts as missing, so it returns null and, if
    /// mandatory, records parentNode.Name/xpath as missing.
    /// </summary>
    public string GetString(XmlNode parentNode, string xpath, bool isMandatory, string parentID)
    {
      if (parentNode == null)
      {
        AddMissingError(parentID, string.Format("parentNode för '{0}'", xpath));
        return null;
      }

      try
      {
        XmlNode xmlNode = parentNode.SelectSingleNode(xpath, NamespaceManager);
        if (xmlNode != null && xmlNode.InnerText != "")
        {
          return xmlNode.InnerText;
        }
        if (isMandatory)
        {
          AddMissingError(parentID, string.Format("{0}/{1}", parentNode.Name, xpath));
        }
      }
      catch (Exception ex)
      {
        // Errors from the query itself, such as malformed XPath or an unknown prefix, are recorded
        // and yield null rather than reaching the caller.
        AddError(parentID, parentNode.Name + "/" + xpath + ": " + ex.Message);
      }
      return null;
    }

    public long? GetLong(XmlNode parentNode, string xpath)
    {
      return GetLong(parentNode, xpath, true, "");
    }

    public long? GetLong(XmlNode parentNode, string xpath, bool isMandatory)
    {
      return GetLong(parentNode, xpath, isMandatory, "");
    }

    public long? GetLong(XmlNode parentNode, string xpath, bool isMandatory, string parentID)
    {
      string xmlValue = GetString(parentNode, xpath, isMandatory, parentID);
      if (xmlValue == null)
      {
        return null;
      }
      long value = Int64.MinValue;
      // Text outside the long range, such as 9223372036854775808, or non-digit text fails to parse
      // and is recorded as an invalid integer.
      if (!long.TryParse(xmlValue, out value))
      {
        AddError(parentID, parentNode.Name + "/" + xpath + " är inte ett giltigt heltal '" + xmlValue + "'");
      }
      return value;
    }

    public int? GetInt(XmlNode parentNode, string xpath)
    {
      return GetInt(parentNode, xpath, true, "");
    }

    public int? GetInt(XmlNode parentNode, string xpath, bool isMandatory)
    {
      return GetInt(parentNode, xpath, isMandatory, "");
    }

    public int? GetInt(XmlNode parentNode, string xpath, bool isMandatory, string parentID)
    {
      string xmlValue = GetString(parentNode, xpath, isMandatory, parentID);
      if (xmlValue == null)
      {
        return null;
      }
      int value = Int32.MinValue;
      // "12" yields 12, while "3000000000" exceeds the int range, so an error is recorded and null
      // is returned.
      if (!int.TryParse(xmlValue, out value))
      {
        AddError(parentID, parentNode.Name + "/" + xpath + " är inte ett giltigt heltal '" + xmlValue + "'");
        return null;
      }

      return value;
    }

    public DateTime? GetDateTime(XmlNode parentNode, string xpath)
    {
      return GetDateTime(parentNode, xpath, true, "");
    }

    public DateTime? GetDateTime(XmlNode parentNode, string xpath, bool isMandatory)
    {
      return GetDateTime(parentNode, xpath, isMandatory, "");
    }

    public DateTime? GetDateTime(XmlNode parentNode, string xpath, bool isMandatory, string parentID)
    {
      string xmlValue = GetString(parentNode, xpath, isMandatory, parentID);
      if (xmlValue == null || xmlValue == "")
      {
        return null;
      }
      DateTime value = DateTime.MinValue;
      // AssumeLocal makes text without time zone information be read as local time.
      if (!DateTime.TryParse(xmlValue, Culture, DateTimeStyles.AssumeLocal, out value))
      {
        AddError(parentID, parentNode.Name + "/" + xpath + " har ogiltigt datumformat '" + xmlValue + "'");
      }

      return value;
    }

    public XmlNode GetMandatoryNode(XmlNode parentNode, string xpath)
    {
      return GetMandatoryNode(parentNode, xpath, null);
    }

    /// <summary>
    /// Unlike GetString, there is no catch, so a malformed xpath throws to the caller; a found node
    /// is returned even when empty.
    /// </summary>
    public XmlNode GetMandatoryNode(XmlNode parentNode, string xpath, string parentID)
    {
      if (parentNode == null)
      {
        AddMissingError(parentID, xpath + " föräldernod");
        return null;
      }
      XmlNode node = parentNode.SelectSingleNode(xpath, NamespaceManager);

      if (node == null)
      {
        AddMissingError(parentID, xpath);
      }
      return node;
    }
  }
}
