using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace Soldatec.Configuration
{
	public class ApplicationSettings
	{
		static ApplicationSettings()
		{
		}

		public static string AppName
		{
			get
			{
				return Reader.SafeConfigString("ApplicationSettings", "Name", string.Empty);	
			}
		}

		public static string AppComment
		{
			get
			{
				return Reader.SafeConfigString("ApplicationSettings", "Comment", string.Empty);
			}
		}

		public static string AppStatus
		{
			get
			{
				return Reader.SafeConfigString("ApplicationSettings", "Status", string.Empty);
			}
		}

		public static string AppVersion
		{
			get
			{
				string version = Assembly.GetCallingAssembly().GetName().Version.ToString();
				if (version == "0.0.0.0")
				{
					version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				}
				return version;
			}
		}

		public static string ErrorServiceLink
		{
			get
			{
				return Reader.SafeConfigString("DataServiceSettings", "ErrorService", string.Empty);
			}
		}

		private static volatile string hostName = null;
		private static string appIp = null;

		/*
		 * Name of host where application is running
		 */
		public static string HostName
		{
			get
			{
				SetHostNameAndAppIp();
				return hostName;
			}
		}

		/*
		 * Ip adress of host where application is running.
		 */
		public static string AppIp
		{
			get
			{
				SetHostNameAndAppIp();
				return appIp;
			}
		}
		/*
		 *  Link to Arkis2 application on the web
		 */
		public static string Arkis2Link
		{
			get
			{
				return Reader.SafeConfigString("appSettings","Arkis2Link", string.Empty);
			}
		}
		/*
		 *  Link to Arkis2 server application on the web
		 */
		public static string Arkis2Server
		{
			get
			{
				return Reader.SafeConfigString("appSettings","Arkis2Server", string.Empty);
			}
		}
		/*
		 *  Link to NAD (Name authority database) on the web
		 */
		public static string NADLink
		{
			get
			{
				return Reader.SafeConfigString("appSettings","NADLink", string.Empty);
			}
		}
		/*
		 *  Link to SNW (Systematic Name Register )  on the web
		 */
		public static string SNWLink
		{
			get
			{
				return Reader.SafeConfigString("appSettings","SNWLink", string.Empty);
			}
		}
		/*
		 *  Link to Arkis.net on the web
		 */
		public static string ArkisNetLink
		{
			get
			{
				return Reader.SafeConfigString("appSettings","ArkisNetLink", string.Empty);
			}
		}
		/*
		 *  Link to Arkis Registreing tjänstetillgång on the web
		 */
		public static string ArkisRegistreringLink
		{
			get
			{
				return Reader.SafeConfigString("appSettings","ArkisRegistreringLink", string.Empty);
			}
		}
		/// <summary>
		/// The lookup runs while hostName is still null, which it stays until a lookup succeeds; later
		/// calls reuse the cached values. Nothing guards concurrent first calls, so two threads may
		/// both resolve.
		/// </summary>
		private static void SetHostNameAndAppIp()
		{
			if (hostName == null)
			{
				string namn = Dns.GetHostName();
				IPHostEntry ipEntry = Dns.GetHostEntry(namn);
				// Only the first IPv4 address is kept; with none, appIp stays null while hostName
				// is set, so no later call retries.
				foreach (IPAddress addr in ipEntry.AddressList)
				{
					if (addr.AddressFamily ==  AddressFamily.InterNetwork)
					{
						appIp = addr.ToString();
						break;
					}
				}
				hostName = namn;
			}
		}
	}

}
