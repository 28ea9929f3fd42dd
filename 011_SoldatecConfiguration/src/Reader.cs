using System;
using System.Reflection;
using System.Collections.Specialized;
using System.Configuration;
using System.Web;
namespace Soldatec.Configuration
{
	/// <summary>
	/// Funktioner för att utifrån sektion och nyckel läsa in värden från App.config med defaultvärden
	/// </summary>
	public class Reader
	{
		/// <summary>
		/// Returnerar en namnvärdeskollektion med värden för angiven konfigurationssektion
		/// </summary>
		/// <param name="configSection">Konfigurationssektion i App.config</param>
		/// <returns>Namnvärdeskollektion med värden ur App.Config</returns>
		public static NameValueCollection SafeConfigSection(string configSection)
		{
			// Null when the section is missing or is not a name-value section.
			return ConfigurationManager.GetSection(configSection) as NameValueCollection;
		}

		/// <summary>
		/// Returnerar ett konfigurationsvärde utifrån angiven sektion och nyckel
		/// Om värde eller sektion inte finns anges default
		/// </summary>
		/// <param name="configSection">Konfigurationssektion i App.config</param>
		/// <param name="configKey">Nyckel i App.config </param>
		/// <param name="defaultValue">Defaultvärde som returneras om konfigurationen inte innehåller något värde</param>
		/// <returns>Värde</returns>
		public static string SafeConfigString(string configSection, string configKey, string defaultValue)
		{
			NameValueCollection sectionValues = ConfigurationManager.GetSection(configSection) as NameValueCollection;
			if (sectionValues != null)
			{
				string retVal = sectionValues[configKey];
				// An empty string counts as a value and is returned rather than the default.
				if (retVal != null)	return retVal;
			}
			return defaultValue;
		}
		/// <summary>
		/// Returnerar ett tal utifrån angiven konfigurationssektion och nyckel. 
		/// Om värdet eller sektionen inte finns eller inte kan tolkas som ett tal anges defaultvärdet
		/// </summary>
		/// <param name="configSection">Konfigurationssektion i App.config</param>
		/// <param name="configKey">Nyckel i i App.config</param>
		/// <param name="defaultValue">Defaultvärde som returneras om konfigurationen inte innehåller något värde eller ett värde som inte tolkas som ett tal.</param>
		/// <returns>Tal som returneras ur App.config eller defaultvärdet om talet inte kunde tolkas som ett tal eller om det inte fanns någon konfigurationssektion eller nyckel</returns>
		public static int SafeConfigNumber(string configSection, string configKey, int defaultValue)
		{
			NameValueCollection sectionValues = ConfigurationManager.GetSection(configSection) as NameValueCollection;
			if (sectionValues != null)
			{
				try
				{
					// A missing key gives null, and int.Parse then throws, which lands in the
					// catch below and yields the default, as does any non-numeric text.
					return int.Parse(sectionValues[configKey]);
				}
				catch	
				{
				}
			}
			return defaultValue;
		}
		/// <summary>
		/// Returnerar ett boolskt värde, utifrån angiven konfigurationssektion och nyckel. Defaultvärdet anges om värdet inte kunde tolkas som ett boolskt värde (True or False).
		/// </summary>
		/// <param name="configSection">Konfigurationssektion i App.config</param>
		/// <param name="configKey">Nyckel i i App.config</param>
		/// <param name="defaultValue">Defaultvärde som returneras om konfigurationen inte innehåller något värde eller ett värde som inte tolkas som ett boolskt värde.</param>
		/// <returns>Boolskt värde</returns>
		public static bool SafeConfigBoolean(string configSection, string configKey, bool defaultValue)
		{
			NameValueCollection sectionValues = ConfigurationManager.GetSection(configSection) as NameValueCollection;
			if (sectionValues != null)
			{
				try
				{
					// bool.Parse takes only "True" or "False" in any letter case, with surrounding
					// spaces allowed; anything else, including a missing key, falls back to the
					// default.
					return bool.Parse(sectionValues[configKey]);
				}
				catch	
				{
				}
			}
			return defaultValue;			
		}
		/// <summary>
		/// Returnerar ett konfigurationsvärde utifrån angiven sektion och nyckel,  i fallet att konfigurationsnyckeln innehåller en katalog så returneras denna katalog med avslutande "\" 
		/// Om värde eller sektion inte finns anges default
		/// </summary>
		/// <param name="configSection">Konfigurationssektion i App.config</param>
		/// <param name="configKey">Nyckel i App.config </param>
		/// <param name="defaultValue">Defaultvärde som returneras om konfigurationen inte innehåller något värde</param>
		/// <returns>Katalog som slutar på "\"</returns>
		public static string SafeConfigDir(string configSection, string configKey, string defaultValue)
		{
			// A null default with no configured value reaches ForceEndSeparator as null and throws
			// there.
			return ForceEndSeparator(SafeConfigString(configSection, configKey, defaultValue));
		}
		/// <summary>
		/// Hämtar ett konfigurationsvärde in relativ fil från App.Config eller web.config
		/// </summary>
		/// <param name="configSection">Konfigurationssektion i App.config</param>
		/// <param name="configKey">Configuration key</param>
		/// <param name="defaultValue">Default value</param>
		/// <returns>An absolute file name resolved by using HttpContext.Current.Server.MapPath or 
		/// in a windows application by using the path where the executable is located and the relative path in the configuration file.</returns>
		public static string SafeRelativeFileName(string configSection, string configKey, string defaultValue)
		{
			string retVal = SafeConfigString(configSection, configKey, defaultValue);
			// Under ASP.NET the path is mapped against the web application, so a relative value
			// like "~/seq.xml" resolves inside the site.
			if( HttpContext.Current != null && retVal != null)
			{
				retVal = HttpContext.Current.Server.MapPath(retVal);
			}
			else
			{
				// Outside a web request the value is appended to the folder of this assembly; a
				// null value then becomes just that folder plus a trailing backslash.
				string applLocation = Assembly.GetExecutingAssembly().Location;
				retVal = applLocation.Substring(0,applLocation.LastIndexOf('\\')) + "\\" + retVal;
			}
			return retVal;
		}

		/// <summary>
		/// Out text string with trailing separator in the end.
		/// </summary>
		/// <param name="path">Path string to test</param>
		/// <returns>Modified path with trailing separator</returns>
		private static string ForceEndSeparator(string path)
		{
			// Only a backslash is checked, so a path ending in "/" gets "\" appended as well.
			if(!path.EndsWith("\\")) path = path + "\\";
			return path;
		}

	}
}
