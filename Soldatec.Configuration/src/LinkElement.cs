/*
 * Configuration entry for a link, keyed by the inherited name, carrying a title and url that must
 * be present plus optional roles and tags.
 */
using System.Configuration;

namespace Soldatec.Configuration
{
    public class LinkElement : NameElement
    {
      /// <summary>
      /// Optional; reads as an empty string when the attribute is left out.
      /// </summary>
      [ConfigurationProperty("roles", IsRequired = false, DefaultValue = "")]
        public string Roles
        {
            get
            {
                return (string)this["roles"];
            }
            set
            {
                this["roles"] = value;
            }
        }    
        
        /// <summary>
        /// Required, so loading a link without a title attribute fails with a configuration error.
        /// </summary>
        [ConfigurationProperty("title", IsRequired = true)]
        public string Title
        {
            get
            {
                return (string)this["title"];
            }
            set
            {
                this["title"] = value;
            }
        }  

        /// <summary>
        /// Also required, though the key stays name, not url.
        /// </summary>
        [ConfigurationProperty("url", IsRequired = true)]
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

        [ConfigurationProperty("tags")]
        public string Tags
        {
            get
            {
                return (string)this["tags"];
            }
            set
            {
                this["tags"] = value;
            }
        }
    }
}
