using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Helpers;
using vCloud.Windows.Tests.Common;
using vCloud.Windows.Tests.Displayers;
using Xunit;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The report editor (ReportEditorWindow, opened by a record row's Report) on the client's own start and shipped
    /// settings and report template, on the cloud server stand-in: doctor/secret's record r1 holds one exam data, an
    /// image data file of one frame. A report given that image, the shipped liver term and a dictated summary is
    /// committed; the server then holds it, its image stored by the client, and gives it back.
    /// </summary>
    public class ReportCommitTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N"));
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Terminals = { "t-a" } } },
            new[] { new Terminal { Id = "t-a", Name = "A", OrganizationId = "o-a", OrganizationDescription = "org-a" } },
            new[]
            {
                new Record
                {
                    Id = "r1", CreateTime = DateTime.UtcNow.AddHours(-1), TerminalId = "t-a", PatientId = "p-7",
                    Datas = { new RecordData { Id = "d1", DataType = VidType.AlsarenVidSingle, Preview = "preview-1", Files = { new RecordFile { Name = "vid-1", Quality = ImageQuality.High } } } }
                }
            });

        public void Dispose()
        {
            AppManager.Instance.DisposeAllManagers();
            AppManager.Instance.Start();
            _server.Dispose();
            Directory.Delete(_root, true);
        }

        [Fact]
        public async Task AReportWithAnImageAndATermIsCommittedToTheServerAndReadBack()
        {
            var frame = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(_server.Folder, "files", "preview-1"), new byte[] { 9 });
            using (var vid = new AlsarenImageData(Path.Combine(_server.Folder, "files", "vid-1"), OperationMode.Create))
            {
                vid.AddProbe(new AlsarenProbe("C5-2", AlsarenProbeType.Convex, new AlsarenApplication("abd", "abd0", "Abdomen", "General", false), 25));
                vid.AddImage(new AlsarenImage(0, 2, 2, frame));
            }
            // The client keeps the display server's address for the process (Lorvizo's static, from the first log-on);
            // other tests' servers came first in this one.
            typeof(Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Lorvizo).GetField("_displayServerUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            AppManager.Instance.Start();
            // No UI thread here: what the views hand to the main dispatcher runs at once.
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.Initialize(new PlatformManager(() => { }, () => { }, () => { }, _root, () => { }, () => { }, dispatcher, new DbHelper(), null, null, null, null, null, () => { }, null));
            var app = AppManager.Instance;
            // The server setting points the client at the stand-in, which it then connects to.
            app.GetManager<ISystemManager>().GetParameter<IntParameter>("Port").Value = _server.Server.Port;
            // The auto-finish choice (a page of its own) was made once and is not asked again.
            app.GetManager<ISystemManager>().GetParameter<BoolParameter>("NoLongerShownSettingPage").Value = true;
            var client = app.GetManager<IvCloudClientManager>();
            client.ResetClientLeafWithLock();
            Assert.True(SpinWait.SpinUntil(() => client.IsConnected, 10000));
            await app.GetManager<ILoginManager>().LoginAsync(Process.GetCurrentProcess().Id, "doctor", "secret", LoginSource.PersonalComputer);
            app.GetManager<ILocalDataManager>().LoadDataBeforeShowMainPage();
            var reports = app.GetManager<IReportManager>();
            reports.LoadDataBeforeShowMainPage();
            // The records page resets its filter (the last week), lists the record, and selecting it loads its exam data.
            var records = app.GetManager<IExamRecordManager>();
            records.ExamRecordFilter.Reset();
            await records.GetLatestExamRecordsAsync();
            records.SelectedExamRecord = Assert.Single(records.ExamRecords);
            await app.GetManager<IExamDataManager>().GetSelectedExamDatasAsync();
            // Opened again, its exam data is read back from the account's folder, where the first open stored it.
            await app.GetManager<IExamDataManager>().GetSelectedExamDatasAsync();
            var uploads = new BlockingCollection<UploadState>();
            reports.ReportUploader.UploadStateChanged += (s, e) => uploads.Add(e.UploadInfo.UploadState);

            var editor = new ReportEditorPageViewModel(records.SelectedExamRecord, null, false);
            await editor.InitializeAsync();
            Assert.Single(editor.ImagesSection.RemoteImages.Groups.SelectMany(g => g.ExamDatas)).IsSelected = true;
            var liver = editor.TermDiagnose.TermTemplate.Categories.Single().Applications.Single();
            liver.ShowItems.Single().IsSelected = true;
            liver.FinishCommand.Execute(null);
            // The summary view's dictation (its dialog, as ReportSummartyTextView opens it) adds to the summary.
            var summary = editor.SummaryText;
            var dictation = new AudioInputDialogViewModel(summary.Element.Tag.Name, summary.Value ?? string.Empty, AudioToTextMode.FULL, s => summary.Value = s, true);
            dictation.Text += " Dictated.";
            dictation.SubmitCommand.Execute(null);
            editor.CommitCommand.Execute(null);

            Assert.True(uploads.TryTake(out var state, 10000) && state == UploadState.ReportUploading);
            Assert.True(uploads.TryTake(out state, 10000));
            Assert.Equal(UploadState.ReportUploadSuccess, state);
            var stored = Assert.Single(await client.Report.GetReportsAsync("r1"));
            Assert.Equal("acc-1", stored.CreateUserId);
            Assert.Equal("p-7", stored.PatientInfo.PatientId);
            Assert.Equal(liver.ShowItems.Single().ItemDescription, stored.Descriptions);
            Assert.Equal(liver.ShowItems.Single().ItemSummary + " Dictated.", stored.Summaries);
            var image = Assert.Single((await client.Report.DownloadReportByIdAsync(stored.Id)).Images);
            Assert.Equal("d1", image.ExamDataId);
            Assert.Equal(frame, image.ImageBuffer.GetBytes());
        }
    }
}
