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
    /// the client is connected to it. Disposing stops the watch; the server keeps running.
    /// </summary>
    internal class LocalServerManager : ClientManager, ILocalServerManager
    {
        private readonly CancellationTokenSource _watch = new CancellationTokenSource();

        public LocalServerManager(ClientConfigurationManager configuration, IvCloudClientManager clientManager, string baseDirectory)
        {
            if (!configuration.IsLocalServerStarted)
            {
                Logger.WriteLineInfo("Starting the local server");
                Process.Start(new ProcessStartInfo
                {
                    FileName = Path.Combine(baseDirectory, ClientConfigurationManager.LocalServerFolder, ClientConfigurationManager.LocalServerName + ".exe"),
                    Arguments = "True",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = true
                });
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
