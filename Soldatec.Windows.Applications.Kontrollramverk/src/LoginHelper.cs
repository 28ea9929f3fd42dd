/*
 * Authenticates the current Windows user and keeps the outcome in static properties. LogIn
 * requires a domain account and membership in the ElArk group. It then either reuses the account
 * name as the full name or fetches the user's id and name from the Arkis client. A failing step
 * leaves its message in ErrorMessage.
 */
using Microsoft.Extensions.DependencyInjection;
using Soldatec.Diagnostics.Logging;
using Soldatec.Radar.Arkis.Client;
using System;
using System.DirectoryServices.AccountManagement;
using System.Security;

namespace Soldatec.Windows.Applications.Kontrollramverk
{
    public static class LoginHelper
    {
        /// <summary>
        /// UserName is overwritten first in LogIn, even when later checks fail.
        /// </summary>
        public static string UserName { get; private set; } = "ingen";
        public static string FullName { get; private set; } = "ej inloggad";
        public static string UserGuid { get; private set; }
        private static UserPrincipal principal;
        public static string ErrorMessage { get; private set; }
        /// <summary>
        /// Read once and cached, so LogIn and IsLoggedInUserInGroup check the same principal.
        /// </summary>
        private static UserPrincipal Principal
        {
            get
            {
                if (principal == null)
                {
                    principal = UserPrincipal.Current;
                }
                return principal;
            }
        }

        /// <summary>
        /// The first failing check sets ErrorMessage and returns false.
        /// </summary>
        internal static bool LogIn()
        {
            UserName = Principal.SamAccountName;
            Log.Information("Användarnamn: " + UserName);
            if (Principal.ContextType != ContextType.Domain)
            {
                ErrorMessage = "Du måste ha ett AD konto för att köra applikationen";
                return false;
            }

            if (!IsLoggedInUserInGroup("ElArk"))
            {
                ErrorMessage = "Du finns inte i AD-gruppen ElArk.";
                return false;
            }
            Log.Information("Autentisering klar.");

            // With this flag set, Arkis is never called and UserGuid stays unset.
            if (Globals.EndastImportTillLeveransdatabas == true)
            {
                FullName = UserName;
                return true;
            }

            return HämtaAnvändardataFrånArkis();
        }

        public static bool IsLoggedInUserInGroup(string groupName)
        {
            Log.Information("Före PrincipalContext");
            using var context = new PrincipalContext(ContextType.Domain, Constants.DomainName);
            Log.Information("Context: " + context.Name);
            Log.Information("Före group");
            // A missing group throws rather than returning false, so the exception leaves LogIn
            // uncaught.
            using var elArkGroup = GroupPrincipal.FindByIdentity(context, groupName) ?? throw new SecurityException("Hittar inte gruppen " + groupName);
            Log.Information("Group: " + elArkGroup.Name);
            Log.Information("Före IsMemberOf");
            return Principal.IsMemberOf(elArkGroup);
        }
        
        private static bool HämtaAnvändardataFrånArkis()
        {
            try
            {
                var radarArkisClient = Program.ServiceProvider.GetService<IRadarArkisClient>();
                // Blocks on the async call; any exception here ends in the catch below.
                var result = radarArkisClient.GetAnvändare(UserName).Result;
                if (result != null)
                {
                    UserGuid = result.Id.ToString();
                    FullName = result.Name;
                    return true;
                }

                // A null result means no Arkis account; FullName and UserGuid keep their earlier
                // values.
                ErrorMessage = "Du har behörighet för KRAM, men du saknar ett användarkonto i Arkis.";
            }
            catch (Exception ex)
            {
                ErrorMessage = "Något gick fel vid kommunikation med Radar.Arkis.Api.";
                Log.Error(ErrorMessage, ex);
            }
            return false;
        }
    }
}
