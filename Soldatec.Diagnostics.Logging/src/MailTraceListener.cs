/*
 * Trace listener that turns each accepted trace event into an e-mail to the semicolon-separated
 * recipients, sent over SMTP to the server and port read from the LogSettings configuration
 * section. The format overload appends an exception passed as the first argument to the text and
 * then calls the message overload, which applies the filter and hands over to SendMail. SendMail
 * throttles itself with a count and start time of a one-minute window, and plain Write and
 * WriteLine output is dropped.
 */
using System;
using System.Diagnostics;
using System.Net.Mail;
using System.Text;

namespace Soldatec.Diagnostics.Logging
{
    public class MailTraceListener : TraceListener
    {
        private string serverAddress;
        private int serverPort;
        private string[] mailRecipients;
        private string senderDisplayName;

        /// <summary>
        /// Together these form the throttle window: firstErrorTime is when the current minute
        /// started and the count is the number of mails sent since then.
        /// </summary>
        private int numberOfErrorsInOneMinute;
        private DateTime? firstErrorTime;

        public MailTraceListener(string mailRecipients)
        {
            this.mailRecipients = mailRecipients.Split(';');
            if (mailRecipients.Length <= 0)
            {
                throw new ApplicationException("Saknar mejl-mottagare");
            }

            this.serverAddress = Configuration.Reader.SafeConfigString("LogSettings", "MailServerAddress", "localhost");
            this.serverPort = Configuration.Reader.SafeConfigNumber("LogSettings", "MailServerPort", 25);
            this.senderDisplayName = "Logger för " + Configuration.ApplicationSettings.AppName;
        }

        private void SendMail(TraceEventCache eventCache, TraceEventType eventType, string message)
        {
            // Förhindra många mejl
            if (firstErrorTime != null && numberOfErrorsInOneMinute >= 10)
            {
                // Ten mails within one minute stop sending until an hour after that window began;
                // for example, ten mails between 12:00:00 and 12:00:40 block everything until
                // 13:00:00.
                if (DateTime.Now < firstErrorTime.Value.AddHours(1))
                    return;
            }

            var mailMessage = new MailMessage();
            mailMessage.From = new MailAddress("error@logsender.example", senderDisplayName, Encoding.UTF8);
            foreach (var recipient in this.mailRecipients)
            {
                mailMessage.To.Add(new MailAddress(recipient));
            }
            mailMessage.SubjectEncoding = Encoding.UTF8;
            mailMessage.BodyEncoding = Encoding.UTF8;
            mailMessage.Subject = "Fel i " + Configuration.ApplicationSettings.AppName;

            // The count is 9 just before the tenth mail of a window, the last one before the
            // pause, so that mail carries the warning.
            if (numberOfErrorsInOneMinute == 9)
            {
                mailMessage.Body += "OBS! För många fel för att skicka mejl. Kontrollera trace-loggen istället. Drar igång mejl-skickande om ca en timme igen." + "\n";
            }

            mailMessage.Body += string.Format("Maskin: {0} ({1})", Configuration.ApplicationSettings.HostName, Configuration.ApplicationSettings.AppIp) + "\n";
            mailMessage.Body += "Typ: " + eventType.ToString() + "\n";
            mailMessage.Body += "Tid: " + eventCache.DateTime.ToLocalTime().ToString() + "\n\n";
            mailMessage.Body += message;


            SmtpClient client = new SmtpClient(this.serverAddress, this.serverPort);
            client.Send(mailMessage);


            // Counting happens only after Send returns, so a send that throws is not counted; a
            // mail more than a minute after the window start opens a new window with count 1.
            if (firstErrorTime == null || DateTime.Now > firstErrorTime.Value.AddMinutes(1))
            {
                firstErrorTime = DateTime.Now;
                numberOfErrorsInOneMinute = 1;
            }
            else
                numberOfErrorsInOneMinute += 1;

        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                return;
            }

            SendMail(eventCache, eventType, message);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            if (Filter != null && !Filter.ShouldTrace(eventCache, source, eventType, id, format, null, null, null))
            {
                return;
            }

            if (args.Length > 0 && args[0] is Exception)
            {
                Exception ex = args[0] as Exception;

                format = string.Format("{0} {1}", format, ex.ToString());
            }

            TraceEvent(eventCache, source, eventType, id, format);
        }

        public override void Write(string message)
        {
            return; // Inte implementerad - Ignorera 
        }

        public override void WriteLine(string message)
        {
            return; // Inte implementerad - Ignorera  
        }
    }
}
