using Soldatec.Diagnostics.Logging;

namespace Soldatec.Windows.Applications.Kontrollramverk;

public static class ExceptionHandler
{
    /// <summary>
    /// Logs the exception and shows its message; the message loop then goes on.
    /// </summary>
    public static void HandleMainThreadException(object sender, ThreadExceptionEventArgs e)
    {
        Log.Error("Oväntat fel: " + e.Exception.Message, e.Exception);
        GuiHelper.ShowStop(e.Exception.Message, "Oväntat fel");
    }
}
