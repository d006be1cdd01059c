using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Protocol.Messages.Client.Login;
using Alsaren.vCloud.Protocol.Messages.Login;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using ClientManager = Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.vCloudClientManager;

namespace vCloud.Windows.Tests.Core
{
    /// <summary>
    /// The upgrade check: once logged on, the client's connection asks the server for the newest version and a newer
    /// one reaches the main window's handler as a find it shows (MainWindow.OnUpgradePackageFound).
    /// </summary>
    public class UpgradeCheckTests : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentDictionary<string, ServerLeaf> _leaves = new ConcurrentDictionary<string, ServerLeaf>();
        private readonly Thread _acceptor;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "upgrade-" + Guid.NewGuid().ToString("N"));
        private readonly ClientManager _client;

        public UpgradeCheckTests()
        {
            _listener.Start();
            _acceptor = new Thread(Accept) { IsBackground = true };
            _acceptor.Start();
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("VCloudFolder", _folder).Answer("OSType", OSType.Windows).Object);
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>()
                .Answer("ServerAddress", "127.0.0.1").Answer("Port", ((IPEndPoint)_listener.LocalEndpoint).Port).Object);
            AppManager.Instance.RegisterManager<ITrainingManager>(new InterfaceDouble<ITrainingManager>().Object);
            AppManager.Instance.RegisterManager<ITeachingManager>(new InterfaceDouble<ITeachingManager>().Object);
            _client = new ClientManager();
            AppManager.Instance.RegisterManager<IvCloudClientManager>(_client);
        }

        public void Dispose()
        {
            _client.Dispose();
            _listener.Stop();
            _acceptor.Join();
            foreach (var leaf in _leaves.Values) leaf.Close();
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

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var context = ChannelContext.Accept(new TcpConnection(_listener.AcceptTcpClient()));
                    if (_leaves.TryGetValue(context.LeafId, out var leaf))
                    {
                        if (context is InputChannelContext input) leaf.AddInputChannel(input);
                        else leaf.UpdateOutputChannel((OutputChannelContext)context);
                        continue;
                    }
                    _leaves[context.LeafId] = new UpgradeServerLeaf(context);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The server: doctor logs on; the newest PC client is 99.1, described as "Faster reports.".
        /// </summary>
        private class UpgradeServerLeaf : ServerLeaf
        {
            public UpgradeServerLeaf(ChannelContext context) : base(context.LeafId, context.Mode, context)
            {
            }

            protected override void OnMessageArrived(MessageArrivedEventArgs e)
            {
                var version = GetUpgradeVersionRequest.Convert(e.Message);
                if (LoginRequest.Convert(e.Message) != null)
                {
                    e.Reply(new ClientLoginResult(LoginStatus.Success, "acc-1", "session-1"));
                }
                else if (version != null && version.Platform == UpgradePlatform.PC)
                {
                    e.Reply(new GetUpgradeVersionResult("127.0.0.1:1", new Version(99, 1), new ByteBuffer(new byte[16]), DateTime.UtcNow));
                }
                else if (GetVersionDescriptionRequest.Convert(e.Message)?.Version == new Version(99, 1))
                {
                    e.Reply(new GetVersionDescriptionResult("Faster reports."));
                }
                else base.OnMessageArrived(e);
            }
        }
    }
}
