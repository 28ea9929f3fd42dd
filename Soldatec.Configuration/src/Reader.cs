/*
 * Static helpers that read values from sections loaded by ConfigurationManager, treating a section
 * as usable only when it comes back as a NameValueCollection. GetString, GetBool and GetInt demand
 * the value and throw ApplicationException when the section or key is missing. The Safe* methods
 * return a supplied default instead, and the numeric and boolean ones also swallow parse errors.
 * SafeConfigDir and SafeRelativeFileName build paths on top of SafeConfigString.
 */
namespace Soldatec.Configuration
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration;

    public class Reader
    {
        public static NameValueCollection SafeConfigSection(string configSection)
        {
            // Null when the section is missing or is not a NameValueCollection.
            return ConfigurationManager.GetSection(configSection) as NameValueCollection;
        }

        public static ConfigurationSection GetSection(string configSection)
        {
            // Suits typed sections such as CORSSettings; null when the section is missing or is a
            // plain key/value section.
            return ConfigurationManager.GetSection(configSection) as ConfigurationSection;
        }

        public static string GetString(string configSection, string configKey)
        {
            var section = ConfigurationManager.GetSection(configSection) as NameValueCollection;
            
            if (section != null)
            {
                var value = section[configKey];

                if (value != null)
                {
                    return value;
                }
            }

            throw new ApplicationException(string.Format("Could not read configuration for {0}/{1}", 
                                           configSection, configKey));
        }

        public static bool GetBool(string configSection, string configKey)
        {
            var section = ConfigurationManager.GetSection(configSection) as NameValueCollection;
            
            if (section != null)
            {
                var value = section[configKey];
                
                if (value != null)
                {
                    // An unparsable value throws FormatException from bool.Parse, not
                    // ApplicationException; "True" and "false" both parse, since case is ignored.
                    return bool.Parse(value);
                }
            }

            throw new ApplicationException(string.Format("Could not read configuration for {0}/{1}",
                                           configSection, configKey));
        }

        public static int GetInt(string configSection, string configKey)
        {
            var section = ConfigurationManager.GetSection(configSection) as NameValueCollection;
            
            if (section != null)
            {
                var value = section[configKey];
            
                if (value != null)
                {
                    // Non-numeric or out-of-range values throw from int.Parse, not
                    // ApplicationException.
                    return int.Parse(value);
                }
            }

            throw new ApplicationException(string.Format("Could not read configuration for {0}/{1}",
                                         configSection, configKey));
        }

        public static T SafeAppSetting<T> (string configKey, T defaultValue)
        {
            var value = ConfigurationManager.AppSettings[configKey];

            if (value == null)
            {
                return defaultValue;
            }

            // Conversion is not guarded: "42" with T as int gives 42, but "abc" throws.
            return (T)Convert.ChangeType(value, typeof(T));
        }

        public static string SafeConfigString(string configSection, string configKey, string defaultValue)
        {
            var section = ConfigurationManager.GetSection(configSection) as NameValueCollection;
            
            if (section != null)
            {
                var value = section[configKey];

                // Only an absent key falls back; a key set to an empty string returns that empty
                // string.
                if (value != null)
                {
                    return value; 
                }
            }

            return defaultValue;
        }


        public static int SafeConfigNumber(string configSection, string configKey, int defaultValue)
        {
            var section = ConfigurationManager.GetSection(configSection) as NameValueCollection;
            if (section != null)
            {
                try
                {
                    // A missing key passes null to int.Parse, and that exception is caught like a
                    // format or overflow error, so each yields defaultValue; e.g. "12" gives 12,
                    // "12a" gives the default.
                    return int.Parse(section[configKey]);
                }
                catch (Exception)
                {
                }
            }
            return defaultValue;
        }

        public static bool SafeConfigBoolean(string configSection, string configKey, bool defaultValue)
        {
            var section = ConfigurationManager.GetSection(configSection) as NameValueCollection;
            if (section != null)
            {
                try
                {
                    // Same pattern: a missing key, "yes" or any other non-boolean text falls back
                    // to defaultValue.
                    return bool.Parse(section[configKey]);
                }
                catch (Exception)
                {
                }
            }
            return defaultValue;
        }

        public static string SafeConfigDir(string configSection, string configKey, string defaultValue)
        {
            // Guarantees a trailing separator, e.g. "logs" gains the platform separator while
            // "logs/" stays as it is.
            return ForceEndSeparator(SafeConfigString(configSection, configKey, defaultValue));
        }

        public static string SafeRelativeFileName(string configSection, string configKey, string defaultValue)
        {
            // The value is taken relative to the folder of this assembly.
            string retVal = SafeConfigString(configSection, configKey, defaultValue);
            string applLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // A null value counts as empty and gives the folder itself; an absolute value replaces
            // the base, since Path.Combine keeps the last rooted part.
            return Path.Combine(Path.GetDirectoryName(applLocation), retVal ?? string.Empty);
        }

        private static string ForceEndSeparator(string path)
        {
            // A path not ending in a separator gets the platform's separator added.
            if (!path.EndsWith("\\") && !path.EndsWith("/"))
            {
                path = path + Path.DirectorySeparatorChar;
            }
            return path;
        }
    }
}
