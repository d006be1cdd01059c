using System;
using System.Collections.Concurrent;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Login;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Core
{
    /// <summary>
    /// The upgrade check: once logged on, the client's connection asks the cloud server stand-in for the newest
    /// version and a newer one reaches the main window's handler as a find it shows (MainWindow.OnUpgradePackageFound).
    /// The server holds doctor/secret and, for the PC client, version 99.1 ("Faster reports.").
    /// </summary>
    public class UpgradeCheckTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret" } });
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N"));
        private readonly ClientManager _client;

        public UpgradeCheckTests()
        {
            var packages = Directory.CreateDirectory(Path.Combine(_server.Folder, "upgrade", "PC", "Client")).FullName;
            File.WriteAllBytes(Path.Combine(packages, "99.1.exe"), new byte[16]);
            File.WriteAllText(Path.Combine(packages, "99.1.txt"), "Faster reports.");
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("VCloudFolder", _folder).Answer("OSType", OSType.Windows).Object);
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>()
                .Answer("ServerAddress", "127.0.0.1").Answer("Port", _server.Server.Port).Object);
            AppManager.Instance.RegisterManager<ITrainingManager>(new InterfaceDouble<ITrainingManager>().Object);
            AppManager.Instance.RegisterManager<ITeachingManager>(new InterfaceDouble<ITeachingManager>().Object);
            _client = new ClientManager();
            AppManager.Instance.RegisterManager<IvCloudClientManager>(_client);
        }

        public void Dispose()
        {
            _client.Dispose();
            _server.Dispose();
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ANewerVersionOnTheServerIsFoundAfterLogOnAsTheWindowShowsIt()
        {
            var found = new BlockingCollection<NewVersionFoundEventArgs>();
            _client.Upgrader.NewVersionFound += (s, e) =>
            {
                e.NeedUpgrade = false;
                found.Add(e);
            };

            Assert.Equal(LoginStatus.Success, _client.Login("doctor", "secret", LoginSource.PersonalComputer));

            Assert.True(found.TryTake(out var args, 10000));
            Assert.Equal(VersionCheckStatus.NewVersionCanBeDownloaded, args.VersionCheckStatus);
            Assert.True(args.IsManualCheck);
            Assert.Equal(new Version(99, 1), args.PackageInfo.Version);
            Assert.Equal("Faster reports.", args.PackageInfo.Description);
        }
    }
}
