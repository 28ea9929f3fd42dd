namespace Soldatec.Windows.Applications.Kontrollramverk;

public static class GuiHelper
{
    public static void ShowStop(string text, string caption)
    {
        MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
    }
}
