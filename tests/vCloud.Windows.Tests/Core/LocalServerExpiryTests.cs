using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Server;
using vCloud.Windows.Common;
using vCloud.Windows.Tests.Common;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    /// <summary>
    /// An all-in-one client starts the local server beside it (App.OnStartup's LocalServerManager, with the client's
    /// own cloud client manager, here the one Common/CloudClientRun starts on the cloud server stand-in); the server's
    /// report that its licence ran out reaches the main window's handler (MainWindow.OnLocalServerExpired, which ends
    /// the program) with the server's text.
    /// </summary>
    public class LocalServerExpiryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "allinone-" + Guid.NewGuid().ToString("N"));
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret" } });

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void TheServersExpiryReportReachesTheWindowWithItsText()
        {
            // The local server here: it starts, then reports its licence ran out.
            var server = Path.Combine(_folder, ClientConfigurationManager.LocalServerFolder, ClientConfigurationManager.LocalServerName + ".exe");
            Directory.CreateDirectory(Path.GetDirectoryName(server));
            File.WriteAllText(server, "#!/bin/sh\necho 'Listening on 8096'\necho 'LicenseExpired: The licence ran out on 2026-01-01.'\n");
            Process.Start("chmod", "+x " + server).WaitForExit();
            var configuration = new ClientConfigurationManager(_folder);
            Assert.True(configuration.IsAllInOneVersion);

            var expired = new BlockingCollection<string>();
            using (new CloudClientRun(_server, "doctor", "secret"))
            using (new LocalServerManager(configuration, AppManager.Instance.GetManager<IvCloudClientManager>(), _folder))
            {
                configuration.ServerExpired += (s, text) => expired.Add(text);

                Assert.True(expired.TryTake(out var text, 10000));
                Assert.Equal("The licence ran out on 2026-01-01.", text);
                Assert.False(expired.TryTake(out _, 500));
            }
        }
    }
}
