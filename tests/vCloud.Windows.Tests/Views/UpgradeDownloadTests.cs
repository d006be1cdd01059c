using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Storage;
using Alsaren.vCloud.Common.Storage.Download;
using Alsaren.vCloud.Protocol.Messages.Upgrade;
using Newtonsoft.Json;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Utilities;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// Downloading a new version (NewVersionNoteWindow's Download, MainWindow.DownloadUpgradePackage) from the cloud
    /// server stand-in: for the version the upgrader finds after log-on, the main window's CheckVersion sends the
    /// install's file list (FileList.json's form) to the package's server on a connection that does not log on, and
    /// AddFilesInStep fetches each file to add by its MD5 code into the download folder. The package 99.1 holds a new
    /// client exe, an unchanged readme and a new help file; the install also has a file the package lacks.
    /// </summary>
    public class UpgradeDownloadTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret" } });
        private readonly string _download = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vcloud-update-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_download, true);
        }

        [Fact]
        public void ThePackagesNewAndChangedFilesDownloadOneByOne()
        {
            var packages = Path.Combine(_server.Folder, "upgrade", "PC", "Client");
            Directory.CreateDirectory(Path.Combine(packages, "99.1", "Commons"));
            File.WriteAllBytes(Path.Combine(packages, "99.1.exe"), new byte[16]);
            File.WriteAllText(Path.Combine(packages, "99.1", "vCloud.Windows.exe"), "new client");
            File.WriteAllText(Path.Combine(packages, "99.1", "Readme.txt"), "readme");
            File.WriteAllText(Path.Combine(packages, "99.1", "Commons", "Help.txt"), "help");
            var install = JsonConvert.SerializeObject(new Dictionary<string, UpgradeFileInfo>
            {
                [@"RootPath\vCloud.Windows.exe"] = new UpgradeFileInfo { Md5Code = Md5("old client") },
                [@"RootPath\Readme.txt"] = new UpgradeFileInfo { Md5Code = Md5("readme") },
                [@"RootPath\Old.dll"] = new UpgradeFileInfo { Md5Code = Md5("old") }
            });
            var found = new BlockingCollection<PackageInfo>();
            EventHandler<NewVersionFoundEventArgs> window = (s, e) => found.Add(e.PackageInfo);

            using (new CloudClientRun(_server, "doctor", "secret", onLogOnPage: login =>
            {
                AppManager.Instance.GetManager<IvCloudClientManager>().Upgrader.NewVersionFound += window;
                return Task.CompletedTask;
            }))
            {
                Assert.True(found.TryTake(out var package, 10000));
                Dictionary<string, UpgradeFileInfo> files;
                using (var agency = new SimpleLeafAgency(package.Url))
                {
                    var result = CompareFileVersionsResult.Convert(agency.AgencySend(new CompareFileVersionsRequest { CompareRequestData = install }));
                    files = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(result.CompareResultData);
                }
                Assert.Equal(UpgradeOperateType.Remove, files[@"RootPath\Old.dll"].Type);
                var adds = files.Where(f => f.Value.Type == UpgradeOperateType.Add).ToList();
                Assert.Equal(new[] { @"RootPath\Commons\Help.txt", @"RootPath\vCloud.Windows.exe" }, adds.Select(f => f.Key).OrderBy(k => k));
                foreach (var add in adds)
                {
                    var path = Path.Combine(_download, add.Key.Substring(@"RootPath\".Length).Replace('\\', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    StorageHelper.GetFile(new TcpCreator(package.Url), add.Value.Md5Code, path);
                }
                Assert.Equal("new client", File.ReadAllText(Path.Combine(_download, "vCloud.Windows.exe")));
                Assert.Equal("help", File.ReadAllText(Path.Combine(_download, "Commons", "Help.txt")));
            }
        }

        private static string Md5(string text) => BitConverter.ToString(MD5.GetHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
    }
}
