namespace Soldatec.Reflection
{
    public static class Execution
    {
        public static string GetFileNameRelativeToExe(string fileName)
        {
            // Gives the assembly holding this class, which may not be the started executable.
            string fullPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // Only backslashes count; if there are none, Substring throws.
            int lastSlash = fullPath.LastIndexOf('\\');
            fileName = fullPath.Substring(0, lastSlash) + "\\" + fileName;
            return fileName;
        }
    }
}
