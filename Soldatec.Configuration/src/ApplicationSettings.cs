/*
 * Static accessors for application identity, environment and link settings, each looked up through
 * Reader on every access, with a fallback wherever one is given. The identity values (name,
 * comment, status) live in a section whose name itself comes from appSettings, so SectionName is
 * resolved before each of those lookups. Version and build date come from assembly metadata and
 * the file's write time, not from configuration. Host name and IPv4 address are found by one DNS
 * lookup and kept in two static fields shared by HostName and AppIp. The integer settings have no
 * fallback, because a missing key yields an empty string that int.Parse rejects.
 */
namespace Soldatec.Configuration
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;

    public static class ApplicationSettings
    {
        /// <summary>
        /// Null until the first successful DNS lookup; its non-null value is the flag that the
        /// lookup is done.
        /// </summary>
        private static volatile string hostName;
        /// <summary>
        /// First IPv4 address of this host as text, or null when the host has none.
        /// </summary>
        private static string appIp;

        public static string SectionName
        {
            get 
			{ 
				// Names the section that AppName, AppComment and AppStatus read; with no
				// appSettings entry it falls back to "ApplicationSettings".
				return Reader.SafeConfigString("appSettings", "ApplicationSettingsName", "ApplicationSettings");
			}
        }

        public static string AppName
        {
            get 
			{
				return Reader.SafeConfigString(SectionName, "Name", string.Empty);
			}
        }

        public static string AppComment
        {
            get 
			{
				return Reader.SafeConfigString(SectionName, "Comment", string.Empty); 
			}
        }

        public static string AppStatus
        {
            get 
			{
				return Reader.SafeConfigString(SectionName, "Status", string.Empty); 
			}
        }

		public static string AppVersion
		{
			get
			{
				// GetCallingAssembly gives the assembly whose code invoked this getter, so the
				// version reported belongs to the caller, not to this library.
				var ver = Assembly.GetCallingAssembly().GetName().Version.ToString();

				if (ver == "0.0.0.0")
				{
					ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				}

				return ver; 
			}
		}

		public static bool IsDeployed
		{
			// Exact, case-sensitive match, so any other status, including a missing one (empty
			// string), counts as not deployed.
			get { return (AppStatus == "Deployed"); }
		}

		public static string AppBuildDate
		{
			get 
			{
				// Uses the last write time of this library's file on disk, in local time and
				// formatted by the current culture, as the build date.
				return File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location).ToString();
			}
		}

        public static string ErrorServiceLink
        {
            get 
			{
				// Read from the DataServiceSettings section rather than appSettings; empty when
				// absent.
				return Reader.SafeConfigString("DataServiceSettings", "ErrorService", string.Empty);
			}
        }

        /// <summary>
        /// Runs until a lookup succeeds, because hostName is set only after it, so no caller sees the
        /// name before the address; if no IPv4 address is found, appIp stays null for good.
        /// </summary>
        private static void SetHostNameAndAppIp()
        {
            // Once a name is stored, later calls skip DNS entirely.
            if (hostName != null)
			{
				return;
			}

            var name = Dns.GetHostName();
            // Resolves the local name to its address list; a DNS failure propagates to the caller
            // of HostName or AppIp and leaves both fields unset.
            var addresses = Dns.GetHostEntry(name).AddressList;

            foreach (var ip in addresses)
            {
                // Only IPv4 addresses qualify, and the first one in list order wins; IPv6 entries
                // are passed over.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    appIp = ip.ToString();

                    break;
                }
            }

            hostName = name;
        }

        public static string HostName
        {
            get 
			{
				// Both getters share the same lookup, so whichever is read first fills both
				// fields.
				SetHostNameAndAppIp();
                return hostName;
			}
        }

        public static string AppIp
        {
            get 
			{
				SetHostNameAndAppIp();
                return appIp;
			}
        }

        public static string Arkis2RaportLink
        {
            get 
			{
				// Like the other link settings, an absent key yields an empty string, never null.
				return Reader.SafeConfigString("appSettings", "Arkis2RaportLink", string.Empty);
			}
        }
          
        public static string Arkis2SkarpLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2SkarpLink", string.Empty);
			}
        }

        public static string Arkis2Server
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2Server", string.Empty);
			}
        }

        public static string NADLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "NADLink", string.Empty);
			}
        }

        public static string ArkisNetLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "ArkisNetLink", string.Empty);
			}
        }

        public static string ArkisRegistreringLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "ArkisRegistreringLink", string.Empty);
			}
        }

        public static string Arkis3Link
        {
            get 
			{
				// The key read here is "Arkis3", not the property name.
				return Reader.SafeConfigString("appSettings", "Arkis3", string.Empty);
			}
        }

        public static string ArkisAmnesordLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "ArkisAmnesordLink", string.Empty);
			}
        }

        public static string Arkis2RapporterLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2RapporterLink", string.Empty);
			}
        }
        public static string Arkis2ArkivRapporterLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2ArkivRapporterLink", string.Empty);
			}
        }

        public static string Arkis2AuktoritetRapporterLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2AuktoritetRapporterLink", string.Empty);
			}
        }

        public static string Arkis2AccessionRapporterLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2AccessionRapporterLink", string.Empty);
			}
        }

        public static string Arkis2ArkivLjudLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2ArkivLjudLink", string.Empty);
			}
        }

        public static string Arkis2ArkivVideoLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2ArkivVideoLink", string.Empty);
			}
        }

        public static string Arkis2ArkivFilmLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2ArkivFilmLink", string.Empty);
			}
        }

        public static string Arkis2SokLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "Arkis2SokLink", string.Empty);
			}
        }

        public static string ArkissokLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "ArkissokLink", string.Empty);
			}
        }
        public static string ArkissokLinkAukt
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "ArkissokLinkAukt", string.Empty);
			}
        }

        public static string ElektroniskaArkivLink
        {
            get 
			{
				return Reader.SafeConfigString("appSettings", "ElektroniskaArkivLink", string.Empty);
			}
        }

        public static int PasswordBeenUsedDuringLastYears
        {
            get
            {
                    // No usable default: a missing key gives an empty string and int.Parse throws
                    // FormatException, while e.g. "5" parses to 5.
                    return int.Parse(Reader.SafeConfigString("appSettings", "PasswordBeenUsedDuringLastYears", string.Empty));
            }
        }

        public static int UserPasswordChangeIntervalInDays
        {
            get
            {
                // Same rule: the key must hold an integer, e.g. "90" gives 90.
                return int.Parse(Reader.SafeConfigString("appSettings", "UserPasswordChangeIntervalInDays", string.Empty));
            }
        }

        public static string KaktjanstKaknamn
        {
            get
            {
                return Reader.SafeConfigString("appSettings", "KaktjanstKaknamn", "");
            }
        }

        public static int AntalMissForsok
        {
            get
            {
                // Parsed like the settings above, so a missing or non-numeric value throws.
                return int.Parse(Reader.SafeConfigString("appSettings", "AntalMissForsok", string.Empty));
            }
        }

        public static string ApplicationName
        {
			get
			{
				return Reader.SafeConfigString("appSettings", "ApplicationName", string.Empty);
			}
        }

        public static string HashAlgorithm
        {
            get
            {
                // Falls back to "SHA256" when appSettings has no HashAlgorithm entry.
                return Reader.SafeConfigString("appSettings", "HashAlgorithm", "SHA256");
            }
        }
    }
}
