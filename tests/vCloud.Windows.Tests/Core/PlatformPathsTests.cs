using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace vCloud.Windows.Tests.Core
{
    // The start hands the platform manager the drive root; the common layer keeps its data, the
    // account's downloads and the report template where the platform manager says.
    public class PlatformPathsTests : IDisposable
    {
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("CartSystem", null);
        }

        private static PlatformManager Create(string root, List<bool> wakeCalls)
        {
            return new PlatformManager(() => { }, () => { }, () => { }, root, () => { }, () => { }, null, null, null, null, null, null, null, () => { }, null, wakeCalls.Add);
        }

        [Fact]
        public void DataFoldersHangOffTheRootAndTheAccountAndTheScreenLockFollowsChanges()
        {
            var root = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);
            var wakeCalls = new List<bool>();
            var platform = Create(root, wakeCalls);

            Assert.Equal(Path.Combine(root, "Alsaren.VCloud"), platform.VCloudFolder);
            platform.AccountIdFolder = Path.Combine(platform.VCloudFolder, "acc-1");
            Assert.Equal(Path.Combine(root, "Alsaren.VCloud", "acc-1", "DownloadFileCache"), platform.DownloadFileCacheFolder);
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefaultReportTemplate", "Default.json"), platform.DefaultReportTemplatePath);
            Assert.Equal(Path.Combine(root, "Alsaren.VCloud", "DiagnosticTerms", "US"), platform.TermsFolder);

            platform.LockScreenBright = true;
            platform.LockScreenBright = true;
            platform.LockScreenBright = false;
            Assert.Equal(new[] { true, false }, wakeCalls);
        }

        [Fact]
        public void OnlyACartWithItsVBoxSaysSo()
        {
            var platform = Create(Path.GetTempPath(), new List<bool>());
            Environment.SetEnvironmentVariable("CartSystem", "HasVBox");
            Assert.True(platform.HasVBox());
            Environment.SetEnvironmentVariable("CartSystem", "NoVBox");
            Assert.False(platform.HasVBox());
            Environment.SetEnvironmentVariable("CartSystem", null);
            Assert.False(platform.HasVBox());
        }
    }
}
