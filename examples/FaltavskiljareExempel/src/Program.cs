/*
 * Shows the separator-check example form on a single-threaded apartment (STA) thread with visual
 * styles on.
 */
using System.Windows.Forms;

namespace FaltavskiljareExempel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Must run before the form is built, or its controls keep the classic look.
            Application.EnableVisualStyles();
            Application.Run(new ExempelForm());
        }
    }
}
