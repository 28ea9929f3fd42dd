using System;
using System.Diagnostics;
using System.IO;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;

namespace Soldatec.Diagnostics.Logging
{
    /// <summary>
    /// Typ för att skriva till fil i Trace/Debug-sammanhang som t.ex. Log
    /// </summary>
    public class FileTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// Namn klassmedlem som är tillagd av utvecklaren då denne använder konstruktorn med filnamn som indata
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Medlem som registrerar vilken dag som loggningen startades under. Används för att kolla ifall en ny logfil ska skapas.
        /// </summary>
        private DateTime _loggingDay;

        /// <summary>
        /// Egenskap som anger ifall vi ska skriva till loggfil med infomation om Windows-användare och tråd-användare, eller bara en tom String (utan skrivningen).
        /// </summary>
        public bool ShouldLogUserInfo { get; set; }

        /// <summary>
        /// Egenskap som hämtar aktuellt filnamn då denna klass skapas med konstruktorn som innehåller filnamnet som indata. 
        /// </summary>
        public string FileName => _fileName;

        /// <summary>
        /// En variabel som innehåller dynamisk filnamnsdel som läggs till efter namnet i loggfilens namn.
        /// </summary>
        public static string DynamicFileNamePart = "";

        /// <summary>
        /// Aktuellt datum för den logfil som skrivningarna ska ske till. Kolla denna mot <see cref="System.DateTime.Today"/> och om nödvändigt stäng denna instans.
        /// </summary> 
        public DateTime LoggingDay
        {
            get { return _loggingDay; }
            set { _loggingDay = value; }
        }

        /// <summary>
        /// Builds the day's file from fileName as name-yyyyMMdd-machine.ext; LoggingDay starts at
        /// MinValue so the first Flush never sees a stale day before SetNewLogFile sets it.
        /// </summary>
        public FileTraceListener(string fileName)
        {
            _fileName = fileName;
            _loggingDay = DateTime.MinValue;

            SetNewLogFile();
        }

        private void SetNewLogFile()
        {
            // Recorded before the file is opened, so if opening throws, Flush will not retry until
            // the next day change.
            LoggingDay = DateTime.Today;

            // The last dot splits name from extension, so "app.v2.log" gives name "app.v2" and
            // extension "log"; a name without a dot throws.
            int punktPos = FileName.LastIndexOf(".");
            if (punktPos < 0)
            {
                throw new ApplicationException("Logfilnamn för FileTraceListener måste ha formen namn.ext");
            }

            string extension = FileName.Substring(punktPos + 1);
            string name = FileName.Substring(0, punktPos);
            // Example: "C:\logs\app.log" with an empty DynamicFileNamePart on host SRV1 becomes
            // "C:\logs\app-20240131-SRV1.log". DynamicFileNamePart is read only here, so a change
            // takes effect at the next file switch.
            string fullPath = string.Format("{0}{1}-{2:yyyyMMdd}-{3}.{4}", name, DynamicFileNamePart, DateTime.Today, Environment.MachineName, extension);

            FileStream fs;

            // Append keeps earlier lines when the same day's file is reopened, and ReadWrite
            // sharing lets other processes and readers open the file meanwhile.
            fs = new FileStream(fullPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            Writer = new StreamWriter(fs);
            // CurrentLogFile is static, so with several instances it holds the path of whichever
            // opened a file last.
            CurrentLogFile = fullPath;

            // Re-read on every file switch, so a config change takes effect at the next day change
            // and overwrites any value set through the property.
            ShouldLogUserInfo = Configuration.Reader.SafeConfigBoolean("LogSettings", "LogUserInfo", false);

            if (ShouldLogUserInfo)
            {
                string loggingOnBy = "Log started/accessed by " + GetUserInfo();

                Writer.WriteLine(string.Format("{0:HH:mm:ss.fff} {1}: {2}", DateTime.Now, GetEventString(TraceEventType.Information), loggingOnBy));
                Writer.Flush();
            }
        }

        /// <summary>
        /// Returns an empty string when user info is off, so callers can append it unconditionally.
        /// </summary>
        private string GetUserInfo()
        {
            if (!ShouldLogUserInfo)
            {
                return "";
            }

            string userInfo = "Windows Identity: ";
            WindowsIdentity identity = WindowsIdentity.GetCurrent();

            if (identity != null)
            {
                userInfo += identity.Name;
            }
            else
            {
                userInfo += "<unknown>";
            }

            userInfo += ", Thread user: ";
            IPrincipal principal = Thread.CurrentPrincipal;

            // A null principal adds nothing after "Thread user: ", unlike a null identity, which
            // adds "<unknown>".
            if (principal != null)
            {
                IIdentity principalIdentity = principal.Identity;

                if (principalIdentity != null)
                {
                    userInfo += principalIdentity.Name;
                }
                else
                {
                    userInfo += "<unknown>";
                }
            }


            return "[" + userInfo + "]";
        }

        /// <summary>
        /// Skriver ev. kvarvarande i bufferten till filen samt kollar ifall dagens dagsdatum har ändrats. Byt ut filen isåfall.
        /// </summary>
        public override void Flush()
        {
            base.Flush();

            // The day change is only detected here, so without a periodic Flush lines written
            // after midnight still go to yesterday's file.
            if (DateTime.Today != _loggingDay)
            {
                // Closing flushes the old writer and releases its handle before the new day's file
                // is opened.
                Writer.Close(); // gör en Flush()   
                SetNewLogFile();
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                return;
            }

            string eventString = GetEventString(eventType);

            string newMessage = string.Format("{0} {1}", message, GetUserInfo());
            string trace = string.Format("{0:HH:mm:ss.fff} {1}: {2}", eventCache.DateTime.ToLocalTime(), eventString, newMessage);

            Writer.WriteLine(trace);
            // Every traced message is also echoed to the console, without timestamp or event type.
            Console.WriteLine(newMessage);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, format, null, null, null))
            {
                return;
            }

            // Only an exception as the first argument is used; other arguments are never
            // substituted into format.
            if (args != null && args.Length > 0 && args[0] is Exception)
            {
                Exception ex = args[0] as Exception;

                format = string.Format("{0} {1} {2}", format, ex.ToString(), GetUserInfo());
            }

            TraceEvent(eventCache, source, eventType, id, format);
        }

        private string GetEventString(TraceEventType eventType)
        {
            // Takes the first three letters of the enum name, e.g. Information gives "INF" and
            // Warning "WAR".
            return eventType.ToString().ToUpper().Substring(0, 3);
        }

        // sökväg till den loggfil som skrivningarna sker på
        public static string CurrentLogFile = "";
    }
}
