using System.Xml;
using System.Collections.Generic;
namespace Soldatec.Configuration
{
	public class KeyValueMapping : Dictionary<string, string>
	{
		public static KeyValueMapping CreateFromFile(string fileName)
		{
			KeyValueMapping map = new KeyValueMapping();
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			string key;
			string value;
			foreach(XmlNode mapping in doc.DocumentElement.SelectNodes("*"))
			{
				// Every child element must carry both key and value attributes, and a duplicate key
				// makes Add throw, so one bad entry aborts the whole load.
				key = mapping.Attributes["key"].InnerText;
				value = mapping.Attributes["value"].InnerText;
				map.Add(key,value);
			}
			return map;
		}
	}
}
