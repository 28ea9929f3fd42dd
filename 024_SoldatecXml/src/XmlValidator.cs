/*
 * Checks an XML stream against one XSD file by reading it to the end through a validating reader.
 * Each problem raises SchemaValidationEvent, which clears isValid and adds row, position and
 * message to Errors. ValidateXml makes a fresh validator per call and returns that list, while
 * Validate returns the flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Soldatec.Xml
{
  public class XmlValidator
  {
    #region public methods

    public bool Validate(Stream xmlStream, string schemaFileName)
    {
      XmlReader schemaReader = XmlReader.Create(schemaFileName);
      try
      {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.ValidationType = ValidationType.Schema;
        // A null target namespace makes the reader take it from the schema file.
        settings.Schemas.Add(null, schemaReader);
        settings.ValidationEventHandler += new ValidationEventHandler(SchemaValidationEvent);

        XmlReader xmlReader = XmlReader.Create(xmlStream, settings);
        while (xmlReader.Read()) { }
        // Rewinds so the caller can read the stream again; the stream must support seeking.
        xmlStream.Seek(0, System.IO.SeekOrigin.Begin);
      }
      finally
      {
        schemaReader.Close();
      }

      return isValid;
    }

    #endregion

    #region private methods
    /// <summary>
    /// Filled by the event handler during the Read loop.
    /// </summary>
    private List<string> Errors = new List<string>();
    private bool isValid = true;

    // Validator event when there is a abnormality in validation
    private void SchemaValidationEvent(Object sender, ValidationEventArgs args)
    {
      isValid = false;
      Errors.Add(string.Format("Row {0}, Pos {1}: {2}", args.Exception.LineNumber, args.Exception.LinePosition, args.Message));
    }
    #endregion
    public static List<string> ValidateXml(Stream xmlStream, string schemaFileName)
    {
      XmlValidator validator = new XmlValidator();
      validator.Validate(xmlStream, schemaFileName);
      return validator.Errors;
    }
  }
}
