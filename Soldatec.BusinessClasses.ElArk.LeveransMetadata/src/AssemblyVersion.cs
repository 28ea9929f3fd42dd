using System.Reflection;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata;

public static class AssemblyVersion
{
    public static string AppVersion
    {
        get
        {
            // Version can be null on the assembly, which would throw here.
            var version = Assembly.GetCallingAssembly().GetName().Version.ToString();
            if (version == "0.0.0.0")
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            return version;
        }
    }
}
