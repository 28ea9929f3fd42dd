/*
 * Empty internal class with only a parameterless constructor.
 */
using Soldatec.BusinessClasses.ElArk.LeveransMetadata;

namespace Soldatec.Text.Flatfiler.Konvertering
{
   internal class Globals
    {
        public Globals()
        {
        }
    }
}
