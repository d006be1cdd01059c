// Stand-in for the cloud server the cloud client (projects/vCloud.Windows) logs on to (another program, not in the
// sources). Start: vCloud.Server.exe <data folder> [--server host:port]; without --server it listens where the
// client's shipped Setting.conf points the client.
using System;
using System.Linq;
using System.Threading;
using Alsaren.IUS.Common;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Parameter;
using vCloud.Windows.Helpers;

namespace vCloud.Server
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length == 0 || args[0].StartsWith("--"))
            {
                Console.WriteLine("vCloud.Server.exe <data folder> [--server host:port]");
                return;
            }
            var option = Array.IndexOf(args, "--server");
            var server = (option > 0 && option + 1 < args.Length ? args[option + 1] : ShippedServer()).Split(':');
            CommonInitializer.Initialize(args[0]);
            using (var cloud = new CloudServer(args[0], server[0], int.Parse(server[1])))
            {
                cloud.Start();
                Console.WriteLine($"vCloud server stand-in on {server[0]}:{cloud.Port}, data in {args[0]}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// The server named by the Setting.conf the client reads (Settings/Client/Setting.conf beside this program,
        /// else the one the client ships), read by the client's own settings helper.
        /// </summary>
        private static string ShippedServer()
        {
            var setting = (SectionParameters)new SettingFileHelper().Read();
            return setting.Sections.SelectMany(s => s.Parameters).First(p => p.Name == "Server").Value.ToString();
        }
    }
}
