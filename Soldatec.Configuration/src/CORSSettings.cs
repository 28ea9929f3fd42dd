/*
 * Configuration section that lists allowed CORS origins, methods and headers, each as a keyed
 * element collection.
 */
using System.Configuration;


namespace Soldatec.Configuration
{
    public class CORSSettings:
       ConfigurationSection
    {
        [ConfigurationProperty("AllowedOrigins")]
        public ElementCollection<UrlElement> AllowedOrigins 
		{
			get
			{
				// Origins are UrlElement entries keyed by url; the as cast gives null if the
				// stored element has another type.
				return base["AllowedOrigins"] as ElementCollection<UrlElement>;
			}
		}

		[ConfigurationProperty("AllowedMethods")]
        public ElementCollection<NameElement> AllowedMethods
        {
			get
			{
				return base["AllowedMethods"] as ElementCollection<NameElement>;
			}
        }

		[ConfigurationProperty("AllowedHeaders")]
        public ElementCollection<NameElement> AllowedHeaders
        {
			get
			{
				return base["AllowedHeaders"] as ElementCollection<NameElement>;
			}
		}
    }
}
