// Stand-in for the Radar.Arkis.Api HTTP service: starts ArkisApiServer on the address, port and
// data file given in App.config and serves until the process is ended (Ctrl+C).
using System.Configuration;
using System.Threading;

namespace ArkisApi
{
    public static class Program
    {
        public static void Main()
        {
            string address = ConfigurationManager.AppSettings["Address"];
            string port = ConfigurationManager.AppSettings["Port"];
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["DataFile"]);
            string prefix = "http://" + address + ":" + port + "/";

            var server = new ArkisApiServer(prefix, dataFile);
            server.Start();
            Console.WriteLine("Arkis API stand-in listening on " + prefix + " (data: " + dataFile + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
