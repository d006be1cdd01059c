using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Display;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The remote images tab's export (ExamDatasView) on the records page of the running client
    /// (Common/CloudClientRun, on the cloud server stand-in): its save command fetches only the chosen exam data through
    /// a display channel into their download folders and reports those folders, which the view then converts and zips;
    /// its download reports on the page's download status. Record r1 holds d1 (a high quality file) and d2 (a low
    /// quality file), each an image data file of one frame.
    /// </summary>
    public class ExamDatasExportTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Lorvizo" }, Terminals = { "t-a" } } },
            new[] { new Terminal { Id = "t-a", Name = "A", OrganizationId = "o-a", OrganizationDescription = "org-a" } },
            new[]
            {
                new Record
                {
                    Id = "r1", CreateTime = DateTime.UtcNow.AddHours(-1), TerminalId = "t-a",
                    Datas =
                    {
                        new RecordData { Id = "d1", DataType = VidType.AlsarenVidSingle, Application = "Abdomen", Preview = "preview", Files = { new RecordFile { Name = "vid-1", Quality = ImageQuality.High } } },
                        new RecordData { Id = "d2", DataType = VidType.AlsarenVidSingle, Application = "Abdomen", Preview = "preview", Files = { new RecordFile { Name = "vid-2", Quality = ImageQuality.Low } } }
                    }
                }
            });

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public async Task SaveFetchesOnlyTheChosenExamDataAndReportsTheirFolders()
        {
            WriteFiles();
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                ExamRecordViewModel row = null;
                Assert.True(doctor.Until(() => (row = records.ExamRecords.SingleOrDefault()) != null));
                var datas = records.ExamRecordDetail.ExamDatasViewModel;
                doctor.Ui(() => records.SelectedExamRecord = row);
                Assert.True(doctor.Until(() => datas.Groups.SelectMany(g => g.ExamDatas).Count() == 2));
                var downloaded = new TaskCompletionSource<IEnumerable<string>>();
                AppManager.Instance.GetManager<IExamDataManager>().ExamDataDownLoaded += (s, folders) => downloaded.TrySetResult(folders);

                doctor.Ui(() =>
                {
                    datas.Groups.SelectMany(g => g.ExamDatas).Single(d => d.Id == "d2").IsSelected = true;
                    datas.SaveCommand.Execute(null);
                });

                Assert.True(await Task.WhenAny(downloaded.Task, Task.Delay(10000)) == downloaded.Task);
                var account = AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder;
                var folder = Path.Combine(account, "ExamRecords", "r1", "ExamDataFiles");
                Assert.Equal(new[] { Path.Combine(folder, "d2") }, await downloaded.Task);
                // d2's one file, its low quality one, is cached there with its frame; d1 is not fetched.
                var fetched = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Single();
                Assert.Equal(Path.Combine(folder, "d2", "vid-2"), fetched);
                using (var cache = ImageCache.OpenCache(fetched))
                using (var vid = new AlsarenImageData(Path.Combine(_server.Folder, "files", "vid-2")))
                {
                    Assert.Equal(vid.GetImage(0).ToBytes(), cache.GetImageData(0));
                }
            }
        }

        /// <summary>
        /// The records page's Download (all of the selected record's data) of r1, then of r2, whose file the server lacks:
        /// the records page's download status shows the failure.
        /// </summary>
        [Fact]
        public void ADownloadFailingAfterAnotherRecordsDownloadShowsAsFailed()
        {
            WriteFiles();
            _server.Server.Data.Records.Add(new Record
            {
                Id = "r2", CreateTime = DateTime.UtcNow.AddHours(-2), TerminalId = "t-a",
                Datas = { new RecordData { Id = "d3", DataType = VidType.AlsarenVidSingle, Application = "Abdomen", Preview = "preview", Files = { new RecordFile { Name = "vid-3", Quality = ImageQuality.Low } } } }
            });
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                var datas = records.ExamRecordDetail.ExamDatasViewModel;
                foreach (var (record, ended) in new[] { ("r1", DownloadState.Downloaded), ("r2", DownloadState.DownloadFailed) })
                {
                    ExamRecordViewModel row = null;
                    Assert.True(doctor.Until(() => (row = records.ExamRecords.SingleOrDefault(r => r.ExamRecord.Id == record)) != null));
                    doctor.Ui(() => records.SelectedExamRecord = row);
                    Assert.True(doctor.Until(() => datas.Groups.SelectMany(g => g.ExamDatas).Any(d => d.Id == (record == "r1" ? "d1" : "d3"))));
                    doctor.Ui(() => datas.DownloadCommand.Execute(null));
                    Assert.True(doctor.Until(() => records.DownloadStatus.RecordInfoes.Any(r => r.ExamRecordId == record
                        && r.DataInfoes.All(d => d.FileInfoes.All(f => f.Status == ended)))));
                }

                Assert.Equal(DownloadState.DownloadFailed, records.DownloadStatus.TotalStatus);
            }
        }

        private void WriteFiles()
        {
            File.WriteAllBytes(Path.Combine(_server.Folder, "files", "preview"), new byte[] { 9 });
            foreach (var name in new[] { "vid-1", "vid-2" })
            {
                using (var vid = new AlsarenImageData(Path.Combine(_server.Folder, "files", name), OperationMode.Create))
                {
                    vid.AddProbe(new AlsarenProbe("C5-2", AlsarenProbeType.Convex, new AlsarenApplication("abd", "abd0", "Abdomen", "General", false), 25));
                    vid.AddImage(new AlsarenImage(0, 2, 2, new byte[] { 0xFF, 0xD8, 1 }));
                }
            }
            // The client keeps the display server's address for the process (Lorvizo's static, from the first log-on);
            // other tests' servers came first in this one.
            typeof(Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Lorvizo).GetField("_displayServerUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
