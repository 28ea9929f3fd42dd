namespace Soldatec.Configuration
{
    using System.Collections.Generic;
    using System.Xml;

    public class KeyValueMapping: Dictionary<string, string>
    {
        public static KeyValueMapping CreateFromFile(string fileName)
        {
            var keyValueMapping = new KeyValueMapping();

            var doc = new XmlDocument();
            // With a null resolver, external DTDs and entities are never fetched while loading.
            doc.XmlResolver = null;
            doc.Load(fileName);
            var docElem = doc.DocumentElement;

            // Every child node must carry "key" and "value" attributes; a comment or text node, or
            // a missing attribute, throws NullReferenceException.
            foreach (XmlNode node in docElem.ChildNodes)
            {
                var key = node.Attributes["key"].InnerText;
                var value = node.Attributes["value"].InnerText;

                // A duplicate key throws ArgumentException, as Dictionary.Add does.
                keyValueMapping.Add(key, value );
            }

            return keyValueMapping;
        }
    }
}
