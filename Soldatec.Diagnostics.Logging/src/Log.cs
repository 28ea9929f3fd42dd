/*
 * Static front for System.Diagnostics.Trace: Information, Warning and Error forward to Trace, so
 * every configured listener, such as FileTraceListener and MailTraceListener, receives the event.
 * The static constructor creates the shared writer list and starts a timer that calls Flush every
 * LogFlushInterval milliseconds. Flush first runs Trace.Flush, which lets FileTraceListener switch
 * to a new daily file, then flushes every StreamWriter registered through AddWriterToFlush, as
 * TextFileLog does for its writers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;

namespace Soldatec.Diagnostics.Logging
{
    public class Log
    {
        #region LogFlusher

        private static Timer _flushTimer;

        /// <summary>
        /// Fixed at 2000, so buffered log text reaches disk about every two seconds.
        /// </summary>
        public static int LogFlushInterval
        {
            get { return 2000; }
        }

        #endregion

        static Log()
        {
            if (_writersToFlush == null)
            {
                _writersToFlush = new List<StreamWriter>();
            }

            StartFlushTimer();
        }

        private static void StartFlushTimer()
        {
            if (_flushTimer == null)
            {
                // System.Timers.Timer raises Elapsed on a thread pool thread, so Flush can run
                // concurrently with writes; the writer list is locked against AddWriterToFlush.
                _flushTimer = new Timer(LogFlushInterval);
                _flushTimer.Elapsed += DoFlush;
                _flushTimer.AutoReset = true;
                _flushTimer.Start();
            }
        }

        private static void DoFlush(object sender, ElapsedEventArgs e)
        {
            Flush();
        }

        public static void Information(string message)
        {
            Trace.TraceInformation(message);
        }

        public static void Warning(string message)
        {
            Trace.TraceWarning(message);
        }

        public static void Error(string message)
        {
            Error(message, null, null, null);
        }

        public static void Error(string message, Exception exception)
        {
            Error(message, exception, null, null);
        }

        public static void Error(string message, Exception exception, string userName)
        {
            Error(message, exception, userName, null);
        }

        public static void Error(string message, Exception exception, string userName, string userIP)
        {
            if (message == null)
                message = "";

            // Trace.TraceError treats message as a format string with the exception, user name and
            // IP as arguments, so braces are doubled; a message like "id {5}" then prints
            // literally instead of failing on a missing argument.
            message = message.Replace("{", "{{").Replace("}", "}}");

            Trace.TraceError(message, exception, userName, userIP);
        }

        public static void Flush()
        {
            // Runs before the writer list so listener Flush overrides, including the daily file
            // switch in FileTraceListener, happen on every timer tick.
            Trace.Flush();

            lock (_writersToFlush)
            {
                if (_writersToFlush.Any())
                {
                    foreach (StreamWriter writer in _writersToFlush)
                    {
                        writer.Flush();
                    }
                }
            }
        }

        public static void AddWriterToFlush(StreamWriter writer)
        {
            lock (_writersToFlush)
            {
                _writersToFlush.Add(writer);
            }
        }

        public static void RemoveWriterToFlush(StreamWriter writer)
        {
            lock (_writersToFlush)
            {
                _writersToFlush.Remove(writer);
            }
            // Flushed after leaving the lock so the last buffered lines are written even though
            // the timer will no longer visit this writer.
            writer.Flush();
        }

        private static List<StreamWriter> _writersToFlush;
    }

    public enum LogLevel
    {
        INF,
        WNG,
        ERR
    }
}
