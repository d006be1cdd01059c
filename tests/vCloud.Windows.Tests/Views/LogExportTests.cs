/*
 * Drives the client's log export against a server holding one account. After a log-on, the export
 * helper is called with a seven-day period, and the zip it writes into a fresh temporary folder is
 * opened so its entries can be checked. One test ages an extra log by ten days so that the period
 * leaves it out. The other puts a log with the same name under the program's base folder and
 * checks that it appears only once. Each test creates the output folder itself, and Dispose
 * removes it along with the server.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Views;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The log export window (LogExportView, its Submit's helper) packs the logs of the chosen period and the settings
    /// of the running client (Common/CloudClientRun, on the cloud server stand-in) into a zip in the folder picked;
    /// a log from ten days ago stays out of a week's export, and so do the account's data.
    /// </summary>
    public class LogExportTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret" } });
        /// <summary>
        /// A unique folder for each test instance, so that repeated or parallel runs never find
        /// each other's zips; Dispose deletes it recursively.
        /// </summary>
        private readonly string _output = Path.Combine(Path.GetTempPath(), "logexport-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_output, true);
        }

        [Fact]
        public void ExportZipsTheLogsOfThePeriodAndTheSettings()
        {
            Directory.CreateDirectory(_output);
            using (new CloudClientRun(_server, "doctor", "secret"))
            {
                var vCloud = AppManager.Instance.GetManager<IPlatformManager>().VCloudFolder;
                // Single asserts that the logged-on client has written exactly one log so far, and
                // that log's name is the entry expected in the zip.
                var log = Path.GetFileName(Directory.GetFiles(Path.Combine(vCloud, "Logs")).Single());
                var old = Path.Combine(vCloud, "Logs", "Log_old.log");
                File.WriteAllText(old, "old");
                // Ten days back lies outside the seven-day period passed below, so this file must
                // be missing from the archive.
                File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));

                Assert.True(ClientLogExportHelper.CopyClientLogs(_output, 7).Result);

                using (var archive = ZipFile.OpenRead(Directory.GetFiles(_output, "*.zip").Single()))
                {
                    // Ordinal order puts LoginProfile.prof first, because after the shared "Log"
                    // the 'i' sorts before the 's'.
                    Assert.Equal(new[] { "LoginProfile.prof", "Logs/" + log }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
                }
                Assert.DoesNotContain(Directory.GetDirectories(vCloud), d => Path.GetFileName(d).StartsWith("FlyinsonoLog_"));
            }
        }

        [Fact]
        public void ExportTakesALogNamedAlikeInTheProgramFolder()
        {
            Directory.CreateDirectory(_output);
            using (new CloudClientRun(_server, "doctor", "secret"))
            {
                var vCloud = AppManager.Instance.GetManager<IPlatformManager>().VCloudFolder;
                var log = Path.GetFileName(Directory.GetFiles(Path.Combine(vCloud, "Logs")).Single());
                // This file has the exact name of the client's log but sits under the base
                // directory's Logs folder, so the zip must still hold a single entry for that
                // name.
                var programLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", log);
                Directory.CreateDirectory(Path.GetDirectoryName(programLog));
                File.WriteAllText(programLog, "program");
                try
                {
                    Assert.True(ClientLogExportHelper.CopyClientLogs(_output, 7).Result);

                    using (var archive = ZipFile.OpenRead(Directory.GetFiles(_output, "*.zip").Single()))
                    {
                        Assert.Single(archive.Entries, e => e.FullName == "Logs/" + log);
                    }
                }
                finally
                {
                    // Removed even when an assertion fails, because the base directory outlives
                    // the test.
                    File.Delete(programLog);
                }
            }
        }
    }
}
