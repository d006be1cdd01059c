// Stand-in for the print service program (not in the sources) that the workstation's local printing
// and printer dialog call over WCF (012 IO/RemotePrintService). Started once on the workstation, it
// hosts IPrinteSerivice at the address of its App.config until it is closed.
using System;
using System.ServiceModel;
using System.Windows;

namespace PrintService
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            ServiceHost host = null;
            // Opened on the application's thread, so the calls run on it (WPF printing needs it).
            app.Startup += (sender, e) =>
            {
                host = new ServiceHost(new PrintServiceHost());
                host.Open();
            };
            app.Exit += (sender, e) => host?.Close();
            app.Run();
        }
    }
}
