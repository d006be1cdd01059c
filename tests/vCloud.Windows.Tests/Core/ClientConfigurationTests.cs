using System;
using System.IO;
using vCloud.Windows.Common;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    // The start asks the client configuration which build it runs in before any window opens.
    public class ClientConfigurationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N"));

        public ClientConfigurationTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CartSystem", null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AnInstallWithTheLocalServerIsAllInOneAndACartSetsItsVariable()
        {
            Environment.SetEnvironmentVariable("CartSystem", null);
            var cloud = new ClientConfigurationManager(_folder);
            Assert.False(cloud.IsAllInOneVersion);
            Assert.True(cloud.IsCloudVersion);
            Assert.False(cloud.IsCartSystemVersion);
            Assert.False(cloud.IsLocalServerStarted);

            var serverFolder = Path.Combine(_folder, "PersonalFenritorDependencies");
            Directory.CreateDirectory(serverFolder);
            File.WriteAllText(Path.Combine(serverFolder, "vCloud.Server.Core.exe"), string.Empty);
            Environment.SetEnvironmentVariable("CartSystem", "HasVBox");
            var allInOneCart = new ClientConfigurationManager(_folder);
            Assert.True(allInOneCart.IsAllInOneVersion);
            Assert.False(allInOneCart.IsCloudVersion);
            Assert.True(allInOneCart.IsCartSystemVersion);
        }
    }
}
