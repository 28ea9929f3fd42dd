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

            // Every child element must carry "key" and "value" attributes; comments are skipped, and
            // a missing attribute throws NullReferenceException.
            foreach (XmlNode node in docElem.SelectNodes("*"))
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
