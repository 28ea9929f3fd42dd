/*
 * Reads the LDAP server address, port, base and credentials from the LdapSettings section on every
 * access. A missing section or key throws ApplicationException, and a non-numeric port makes
 * GetInt throw.
 */
namespace Soldatec.Configuration
{
    public class LdapSettings
	{
		public static string ServerAddress
		{
			get
			{
				return Reader.GetString("LdapSettings", "Server");
			}
		}

		public static int ServerPort
		{
			get
			{
				return Reader.GetInt("LdapSettings", "Port");
			}
		}

		public static string ConnectionBase
		{
			get
			{
				return Reader.GetString("LdapSettings", "ConnectionBase");
			}
		}

		public static string UserName
		{
			get
			{
				return Reader.GetString("LdapSettings", "UserName");
			}
		}

		public static string Password
		{
			get
			{
				return Reader.GetString("LdapSettings", "Password");
			}
		}
	}
}
