/*
 * Lazily reads the cap on example log lines from appSettings, with a default of 3, and caches it.
 * -1 means not yet read, so setting -1 forces a reload.
 */
using Soldatec.Configuration;

namespace Soldatec.Kram.Kontroll;

public static class Globals
{
    private static int maxAntalLoggRader = -1;

    public static int MaxAntalLoggRader
    {
        get
        {
            if (maxAntalLoggRader == -1)
            {
                maxAntalLoggRader = Reader.SafeConfigNumber("appSettings", "MaxAntalExempelLoggRader", 3);
            }
            return maxAntalLoggRader;
        }

        set
        {
            maxAntalLoggRader = value;
        }
    }
}
