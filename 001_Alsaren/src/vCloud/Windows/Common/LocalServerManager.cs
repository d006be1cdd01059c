using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.Common
{
    /// <summary>
    /// Starts the local server an all-in-one client carries (PersonalFenritorDependencies), if it
    /// does not run yet, and tells the client configuration ServerStarted once the server runs and
    /// the client is connected to it. The server started here reports on its output; a line
    /// "LicenseExpired: text" (its licence has run out) is told as the configuration's ServerExpired
    /// with the text. Disposing stops the watch; the server keeps running.
    /// </summary>
    internal class LocalServerManager : ClientManager, ILocalServerManager
    {
        internal const string LicenseExpiredReport = "LicenseExpired:";

        private readonly CancellationTokenSource _watch = new CancellationTokenSource();

        public LocalServerManager(ClientConfigurationManager configuration, IvCloudClientManager clientManager, string baseDirectory)
        {
            if (!configuration.IsLocalServerStarted)
            {
                Logger.WriteLineInfo("Starting the local server");
                var server = Process.Start(new ProcessStartInfo
                {
                    FileName = Path.Combine(baseDirectory, ClientConfigurationManager.LocalServerFolder, ClientConfigurationManager.LocalServerName + ".exe"),
                    Arguments = "True",
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                server.OutputDataReceived += (s, e) =>
                {
                    if (!_watch.IsCancellationRequested && e.Data != null && e.Data.StartsWith(LicenseExpiredReport))
                    {
                        configuration.RaiseServerExpired(e.Data.Substring(LicenseExpiredReport.Length).Trim());
                    }
                };
                server.BeginOutputReadLine();
            }
            var token = _watch.Token;
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    if (configuration.IsLocalServerStarted && clientManager.IsConnected)
                    {
                        configuration.RaiseServerStarted();
                        return;
                    }
                    await Task.Delay(500);
                }
            }, token);
        }

        public void LoginManagement()
        {
            var profile = AppManager.Instance.GetManager<ILocalDataManager>().ProfileOfLastLogin;
            var loginSource = AppManager.Instance.GetManager<IPlatformManager>().LoginSource;
            Logger.WriteLineInfo($"Logging on to the local server again as {profile.AccountName}");
            _ = AppManager.Instance.GetManager<ILoginManager>().LoginAsync(0, profile.AccountName, profile.AccountPassord, loginSource);
        }

        protected override void OnDisposeManagedResource()
        {
            _watch.Cancel();
        }
    }
}
