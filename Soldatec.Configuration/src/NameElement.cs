/*
 * Configuration element identified by a required name attribute that also serves as its collection
 * key.
 */
using System.Configuration;

namespace Soldatec.Configuration
{

	public class NameElement : ConfigurationElement, IElement
	{
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		public string Name
		{
			get
			{
				return (string)this["name"];
			}
			set
			{
				this["name"] = value;
			}
		}
	}
}
