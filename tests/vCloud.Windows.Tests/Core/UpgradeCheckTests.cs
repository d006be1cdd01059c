using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    /// <summary>
    /// The upgrade check, as the client runs it (Common/CloudClientRun) on the cloud server stand-in: once logged on,
    /// the client's connection asks the server for the newest version and a newer one reaches the handler the main
    /// window hangs on its upgrader before the log-on (MainWindow.OnUpgradePackageFound) as a find it shows.
    /// The server holds doctor/secret and, for the PC client, version 99.1 ("Faster reports.").
    /// </summary>
    public class UpgradeCheckTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret" } });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ANewerVersionOnTheServerIsFoundAfterLogOnAsTheWindowShowsIt()
        {
            var packages = Directory.CreateDirectory(Path.Combine(_server.Folder, "upgrade", "PC", "Client")).FullName;
            File.WriteAllBytes(Path.Combine(packages, "99.1.exe"), new byte[16]);
            File.WriteAllText(Path.Combine(packages, "99.1.txt"), "Faster reports.");
            var found = new BlockingCollection<NewVersionFoundEventArgs>();
            EventHandler<NewVersionFoundEventArgs> window = (s, e) =>
            {
                e.NeedUpgrade = false;
                found.Add(e);
            };

            using (new CloudClientRun(_server, "doctor", "secret", onLogOnPage: login =>
            {
                AppManager.Instance.GetManager<IvCloudClientManager>().Upgrader.NewVersionFound += window;
                return Task.CompletedTask;
            }))
            {
                Assert.True(found.TryTake(out var args, 10000));
                Assert.Equal(VersionCheckStatus.NewVersionCanBeDownloaded, args.VersionCheckStatus);
                Assert.True(args.IsManualCheck);
                Assert.Equal(new Version(99, 1), args.PackageInfo.Version);
                Assert.Equal("Faster reports.", args.PackageInfo.Description);
            }
        }
    }
}
