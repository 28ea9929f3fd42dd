/*
 * Joins a file name onto the directory that holds the assembly containing this code.
 */
namespace Soldatec.Reflection
{
    public static class Execution
    {
        public static string GetFileNameRelativeToExe(string fileName)
        {
            // This is the location of the assembly holding this class, which may differ from the
            // process executable.
            string fullPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            // If fileName is an absolute path, Path.Combine returns it unchanged.
            return Path.Combine(Path.GetDirectoryName(fullPath), fileName);
        }
    }
}
