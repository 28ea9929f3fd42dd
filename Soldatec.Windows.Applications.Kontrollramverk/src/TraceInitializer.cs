/*
 * Adds a file trace listener, filtered by the configured trace level, to the global Trace
 * listeners; each call adds another listener.
 */
using System;
using System.Diagnostics;
using System.IO;
using Soldatec.Configuration;

namespace Soldatec.Windows.Applications.Kontrollramverk;

public static class TraceInitializer
{
    public static void InitializeTrace()
    {
        var traceFilePath = Path.Combine(Constants.LogPath, Constants.TraceFileName);
        // If the setting fails to parse, traceLevel stays SourceLevels.Off (0), so no events pass
        // the filter.
        Enum.TryParse(Reader.GetString("LogSettings", "TraceLevel"), out SourceLevels traceLevel);

        var traceListener = new Soldatec.Diagnostics.Logging.FileTraceListener(traceFilePath);
        traceListener.Filter = new EventTypeFilter(traceLevel);
        Trace.Listeners.Add(traceListener);
    }
}
