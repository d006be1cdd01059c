using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.Tests.Displayers;
using vCloud.Windows.Views;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The log export window (LogExportView) packs the client's logs of the chosen period and its settings into a
    /// zip in the folder the user picked.
    /// </summary>
    public class LogExportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "logexport-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            AppManager.Instance.Clear();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ExportZipsTheLogsOfThePeriodAndTheSettings()
        {
            var vCloud = Path.Combine(_folder, "vCloud");
            var logs = Path.Combine(vCloud, "Logs");
            var output = Path.Combine(_folder, "out");
            Directory.CreateDirectory(logs);
            Directory.CreateDirectory(output);
            File.WriteAllText(Path.Combine(logs, "today.log"), "today");
            var old = Path.Combine(logs, "old.log");
            File.WriteAllText(old, "old");
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
            File.WriteAllText(Path.Combine(vCloud, "Setting.conf"), "Host=127.0.0.1");
            File.WriteAllText(Path.Combine(vCloud, "other.txt"), "no");
            AppManager.Instance.Clear();
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("VCloudFolder", vCloud).Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);

            Assert.True(ClientLogExportHelper.CopyClientLogs(output, 7).Result);

            var zip = Directory.GetFiles(output, "*.zip").Single();
            using (var archive = ZipFile.OpenRead(zip))
            {
                var names = archive.Entries.Select(e => e.FullName).ToList();
                Assert.Contains("Logs/today.log", names);
                Assert.Contains("Setting.conf", names);
                Assert.DoesNotContain("Logs/old.log", names);
                Assert.DoesNotContain("other.txt", names);
            }
            Assert.Empty(Directory.GetDirectories(vCloud).Where(d => Path.GetFileName(d).StartsWith("FlyinsonoLog_")));
        }
    }
}
