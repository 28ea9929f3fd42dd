namespace Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll
{
    /// <summary>
    /// Strongly typed access to Resource.resx (logg = blank placeholder image).
    /// </summary>
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Soldatec.Windows.Applications.Kontrollverktyg.Faltavskiljarkontroll.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap logg
        {
            get
            {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("logg", null)));
            }
        }
    }
}
