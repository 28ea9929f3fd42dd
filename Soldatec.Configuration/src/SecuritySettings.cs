/*
 * Configuration section holding role-tagged links plus logout and account URLs.
 */
using System.Configuration;

namespace Soldatec.Configuration
{
	public class SecuritySettings :
		ConfigurationSection
	{
		[ConfigurationProperty("links")]
		public ElementCollection<LinkElement> Links
		{
			get
			{
				// Direct cast, so a mismatched element type throws InvalidCastException rather
				// than yielding null.
				return (ElementCollection<LinkElement>)this["links"];
			}
		}

		[ConfigurationProperty("logout")]
		public UrlElement Logout
		{
			get
			{
				return (UrlElement)this["logout"];
			}
		}

		[ConfigurationProperty("account")]
		public UrlElement Account
		{
			get
			{
				return (UrlElement)this["account"];
			}
		}
	}
}
