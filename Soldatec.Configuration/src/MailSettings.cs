/*
 * Mail settings made of a process-wide SMTP server and port plus a per-instance set of addresses
 * read from a section chosen at construction. Server and port come from the MailSettings section
 * and are cached in static fields, so every instance shares the first values read. Each address
 * getter reads its key from SectionName on first use, falls back to a built-in address, and keeps
 * the result in an instance field. InstitutionAddress instead picks its key from
 * LevererandeInstitutionAddress on every read, so AddInstitutionAddress changes what later reads
 * return.
 */
using System;
using System.Configuration;


namespace Soldatec.Configuration
{
  public class MailSettings
    {
        /// <summary>
        /// Shared by all instances; null until Server is first read.
        /// </summary>
        private static String server;
        private static int? serverPort;

        private string receiverAddress;
        private string institutionAddress;
        private string senderAddress;
        private string senderDisplayName;
        private string defaultToAddress;
        private string replyAddress;
        private string nadAdminAddress;

        public static string Server
        {
            get
            {
                if (server == null)
                    server = Reader.SafeConfigString("MailSettings", "Server", "localhost");
                return server;
            }
        }

        public static int ServerPort
        {
            get
            {
                // Reads Port once; a missing or non-numeric value yields 25 through
                // SafeConfigNumber.
                if (!serverPort.HasValue)
                    serverPort = Reader.SafeConfigNumber("MailSettings", "Port", 25);
                return serverPort.Value;
            }
        }

        public override string ToString()
        {
            // Gives "host:port", e.g. "localhost:25" when there is no MailSettings section.
            return Server + ":" + ServerPort.ToString();
        }

        public string SectionName { get; private set; }
        public string LevererandeInstitutionAddress { get; private set; }

        public MailSettings(string sectionName, string levererandeInstitution = null)
        {
            SectionName = sectionName;
            LevererandeInstitutionAddress = levererandeInstitution;
        }

        public string AddInstitutionAddress(string Institution)
        {
            // Assignment expression that stores the institution and returns the same string.
            return LevererandeInstitutionAddress = Institution;
        }

        public string ReceiverAddress
        {
            get
            {
                // SafeConfigString returns the non-null default rather than null, so the value is
                // cached after the first read.
                if (receiverAddress == null)
                    receiverAddress = Reader.SafeConfigString(SectionName, "ReceiverAddress", "receiver.test@archive.example");
                return receiverAddress;
            }
        }

        public string InstitutionAddress
        {
            get
            {
                // Only "MKC" and "SVAR" select a key; for any other value the field keeps what the
                // last matching read stored, or null if none did.
                if (LevererandeInstitutionAddress == "MKC")
                    institutionAddress = Reader.SafeConfigString(SectionName, "MkcReceiverAddress", "receiver.test@archive.example");
                if (LevererandeInstitutionAddress == "SVAR")
                    institutionAddress = Reader.SafeConfigString(SectionName, "SvarReceiverAddress", "receiver.test@archive.example");

                return institutionAddress;
            }
        }
        public string SenderAddress
        {
            get
            {
                if (senderAddress == null)
                    senderAddress = Reader.SafeConfigString(SectionName, "SenderAddress", "no-reply@archive.example");
                return senderAddress;
            }
        }

        public string SenderDisplayName
        {
            get
            {
                if (senderDisplayName == null)
                    senderDisplayName = Reader.SafeConfigString(SectionName, "SenderDisplay", "Soldatec");
                return senderDisplayName;
            }
        }

        public string DefaultToAddress
        {
            get
            {
                if (defaultToAddress == null)
                    defaultToAddress = Reader.SafeConfigString(SectionName, "DefaultToAddress", "arkis@archive.example");
                return defaultToAddress;
            }
        }

        public string ReplyAddress
        {
            get
            {
                if (replyAddress == null)
                    replyAddress = Reader.SafeConfigString(SectionName, "ReplyAddress", "no-reply@archive.example");
                return replyAddress;
            }
        }

        public string NadAdminAddress
        {
            get
            {
                if (nadAdminAddress == null)
                    nadAdminAddress = Reader.SafeConfigString(SectionName, "NadAdminAddress", "nad@archive.example");
                return nadAdminAddress;
            }
        }
    }
}
