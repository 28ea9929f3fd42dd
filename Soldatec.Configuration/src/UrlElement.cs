/*
 * Configuration element keyed by its required url, which it also reports as Name for
 * ElementCollection.
 */
using System.Configuration;

namespace Soldatec.Configuration
{
	public class UrlElement : ConfigurationElement, IElement
	{
		public string Name
		{
			get { return this.Url; }
		}

		[ConfigurationProperty("url", IsRequired = true, IsKey = true)]
		public string Url
		{
			get
			{
				return (string)this["url"];
			}
			set
			{
				this["url"] = value;
			}
		}
	}
}
