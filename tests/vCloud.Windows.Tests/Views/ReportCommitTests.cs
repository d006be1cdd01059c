using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.AudioInput;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels.Messages.My;
using Alsaren.vCloud.Common.Client.Shared.Plugins.DiagnosisTerm.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Tests.Common;
using Xunit;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// A report written on the records page (LorvizoView, its row's Report opening ReportEditorWindow), as the client
    /// runs it (Common/CloudClientRun) with its shipped settings and report template, on the cloud server stand-in:
    /// doctor/secret's record r1 holds one exam data, an image data file of one frame. Selected, the record shows its
    /// data; shared with nurse and clicked in the chat, the record (ExamRecordWindow) shows its data, not finished. A
    /// report given that image, the shipped liver term and a dictated summary is committed through the auto-finish page
    /// (AutoFinishRecordSettingWindow) answered Yes: it reaches success, its record is finished and leaves the page's
    /// list, the page's reports tab lists it, and the server holds it, its image stored by the client, and gives it back.
    /// Clicked again in the chat, the finished record's review (ReportsListWindow) lists the report, whose QR code
    /// (ReportQrCodeWindow) carries the report's address.
    /// </summary>
    public class ReportCommitTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[]
            {
                new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Lorvizo", "Community" }, Terminals = { "t-a" }, Friends = { "acc-2" } },
                new Account { Id = "acc-2", Name = "nurse", Password = "pass", Friends = { "acc-1" } }
            },
            new[] { new Terminal { Id = "t-a", Name = "A", OrganizationId = "o-a", OrganizationDescription = "org-a" } },
            new[]
            {
                new Record
                {
                    Id = "r1", CreateTime = DateTime.UtcNow.AddHours(-1), TerminalId = "t-a", PatientId = "p-7",
                    Datas = { new RecordData { Id = "d1", DataType = VidType.AlsarenVidSingle, Application = "Abdomen", Preview = "preview-1", Files = { new RecordFile { Name = "vid-1", Quality = ImageQuality.High } } } }
                }
            });

        public void Dispose()
        {
            // The remote images' creator keeps the managers of the client that first used it, for the process.
            typeof(Alsaren.vCloud.Common.Client.Shared.Managers.Report.LocalImageCreator).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            _server.Dispose();
        }

        /// <summary>
        /// Writes r1's preview and its image data file of one frame, and gives the frame.
        /// </summary>
        private byte[] WriteRecordFiles()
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
            return frame;
        }

        [Fact]
        public async Task AReportWithAnImageAndATermIsCommittedFromTheRecordsPageListedThereAndReviewed()
        {
            var frame = WriteRecordFiles();
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                // The records page, the menu's first entry, lists the record; selected, it shows its exam data.
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                ExamRecordViewModel row = null;
                Assert.True(doctor.Until(() => (row = records.ExamRecords.SingleOrDefault()) != null));
                var datas = records.ExamRecordDetail.ExamDatasViewModel;
                doctor.Ui(() => records.SelectedExamRecord = row);
                Assert.True(doctor.Until(() => datas.Groups.SelectMany(g => g.ExamDatas).Any()));
                // Opened again, its exam data is read back from the account's folder, where the first open stored it.
                doctor.Ui(() => records.SelectedExamRecord = null);
                Assert.True(doctor.Until(() => !datas.Groups.SelectMany(g => g.ExamDatas).Any()));
                doctor.Ui(() => records.SelectedExamRecord = row);
                Assert.True(doctor.Until(() => datas.Groups.SelectMany(g => g.ExamDatas).Select(d => d.Id + ":" + d.Application).SingleOrDefault() == "d1:Abdomen"));

                // The row's Share sends the record to nurse; clicked in the doctor's chat with nurse, it opens with its data.
                var sent = new BlockingCollection<MessageStatus>();
                AppManager.Instance.GetManager<IMessageManager>().MessageSended += (s, e) => sent.Add(e.Status);
                doctor.Ui(() => row.ShareCommand.Execute(null));
                var share = doctor.WaitShown<IShareExamRecordToFriendsPageViewModel, ShareExamRecordToFriendsPageViewModel>();
                Assert.True(doctor.Until(() => share.Addresses.Any()));
                doctor.Ui(() =>
                {
                    ((UserAddressViewModel)share.Addresses.Single()).Checked = true;
                    share.SendShareCommand.Execute(null);
                });
                Assert.True(sent.TryTake(out var status, 10000) && status == MessageStatus.SendSuccess);
                ContactsTabViewModel contacts = null;
                Assert.True(doctor.Until(() => (contacts = doctor.MainPage.ChatPage?.ContactsTab)?.Addresses.Any(a => a.Id == "acc-2") == true));
                doctor.Ui(() => contacts.Addresses.Single(a => a.Id == "acc-2").TouchCommand.Execute(null));
                var profile = doctor.WaitShown<IContactProfilePageViewModel, ContactProfilePageViewModel>();
                doctor.Ui(() => profile.SendMessageCommand.Execute(null));
                var chat = doctor.WaitShown<IChatTablePageViewModel, ChatTablePageViewModel>();
                MyExamRecordMessageViewModel shared = null;
                Assert.True(doctor.Until(() => (shared = chat.Messages?.OfType<MyExamRecordMessageViewModel>().SingleOrDefault()) != null));
                doctor.Ui(() => shared.TouchCommand.Execute(null));
                var info = doctor.WaitShown<IShareExamRecordPageViewModel, ExamRecordInfoViewModel>();
                Assert.True(doctor.Until(() => !info.ReviewReportCommand.IsVisible && info.Groups.SelectMany(g => g.ExamDatas).SingleOrDefault()?.Id == "d1"));
                doctor.Ui(() => info.CloseCommand.Execute(null));

                doctor.Ui(() => row.ReportCommand.Execute(null));
                var editor = doctor.WaitShown<IReportEditorPageViewModel, ReportEditorPageViewModel>();
                Assert.True(doctor.Until(() => !editor.IsBusy && editor.ImagesSection?.RemoteImages.Groups.SelectMany(g => g.ExamDatas).Count() == 1));
                TermApplicationViewModel liver = null;
                doctor.Ui(() =>
                {
                    liver = editor.TermDiagnose.TermTemplate.Categories.Single().Applications.Single();
                    editor.ImagesSection.RemoteImages.Groups.SelectMany(g => g.ExamDatas).Single().IsSelected = true;
                    liver.ShowItems.Single().IsSelected = true;
                    liver.FinishCommand.Execute(null);
                    // The summary view's dictation (its dialog, as ReportSummartyTextView opens it) adds to the summary.
                    var summary = editor.SummaryText;
                    var dictation = new AudioInputDialogViewModel(summary.Element.Tag.Name, summary.Value ?? string.Empty, AudioToTextMode.FULL, s => summary.Value = s, true);
                    dictation.Text += " Dictated.";
                    dictation.SubmitCommand.Execute(null);
                    editor.CommitCommand.Execute(null);
                });
                // Before the upload the PC asks whether a reported record is to be finished: Yes. Uploaded, the record is
                // finished and leaves the records page's list.
                var autoFinish = doctor.WaitShown<IAutoFinishRecordSettingViewModel, AutoFinishRecordSettingViewModel>();
                doctor.Ui(() => autoFinish.YesCommand.Execute(null));
                Assert.True(doctor.Until(() => row.ReportUploadState == UploadState.ReportUploadSuccess && !records.ExamRecords.Any()));
                Assert.True(doctor.Until(() => records.ExamRecordDetail.ReportsTabItemViewModel.Reports.SingleOrDefault()?.IsSubmited == true));
                var client = AppManager.Instance.GetManager<IvCloudClientManager>();
                var stored = Assert.Single(await client.Report.GetReportsAsync("r1"));
                Assert.Equal("acc-1", stored.CreateUserId);
                Assert.Equal("p-7", stored.PatientInfo.PatientId);
                Assert.Equal(liver.ShowItems.Single().ItemDescription, stored.Descriptions);
                Assert.Equal(liver.ShowItems.Single().ItemSummary + " Dictated.", stored.Summaries);
                var image = Assert.Single((await client.Report.DownloadReportByIdAsync(stored.Id)).Images);
                Assert.Equal("d1", image.ExamDataId);
                Assert.Equal(frame, image.ImageBuffer.GetBytes());

                // Clicked again in the chat, the finished record's review lists the report; its QR code (Copy) carries
                // the report's address: the report server's, then its id.
                doctor.Ui(() => { doctor.Shown.Remove(typeof(IShareExamRecordPageViewModel)); shared.TouchCommand.Execute(null); });
                info = doctor.WaitShown<IShareExamRecordPageViewModel, ExamRecordInfoViewModel>();
                Assert.True(doctor.Until(() => info.ReviewReportCommand.IsVisible));
                doctor.Ui(() => info.ReviewReportCommand.Execute(null));
                var review = doctor.WaitShown<IReportsListViewModel, ReportsListViewModel>();
                Assert.True(doctor.Until(() => review.Reports.SingleOrDefault()?.Id == stored.Id));
                doctor.Ui(() => review.Reports.Single().CopyCommand.Execute(null));
                var qr = doctor.WaitShown<IReportQrCodePageViewModel, ReportQrCodePageViewModel>();
                Assert.Equal(vCloud.Windows.Helpers.ImageHelper.CreateQrCodePng($"127.0.0.1:{_server.Server.Port}/{stored.Id}", 300), qr.QrCodeData);
            }
        }

        /// <summary>
        /// A report sent with its template's digital signature is given back with the signature.
        /// </summary>
        [Fact]
        public async Task AReportsDigitalSignatureIsGivenBackWithIt()
        {
            using (new CloudClientRun(_server, "doctor", "secret"))
            {
                var report = AppManager.Instance.GetManager<IvCloudClientManager>().Report;
                var sent = new ReportInfo { PatientInfo = new PatientInfo(), DigitalSignature = new ImageInfo { Name = "sign-1", Type = ImageType.DigitalSignature } };
                Assert.NotEmpty(await report.AddReportAsync("r1", sent));
                Assert.Equal("sign-1", Assert.Single(await report.GetReportsAsync("r1")).DigitalSignature?.Name);
            }
        }

        [Fact]
        public void APrintedReportOfANewEditorHoldsTheSelectedRemoteImage()
        {
            var frame = WriteRecordFiles();
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                ExamRecordViewModel row = null;
                Assert.True(doctor.Until(() => (row = records.ExamRecords.SingleOrDefault()) != null));
                doctor.Ui(() => records.SelectedExamRecord = row);
                Assert.True(doctor.Until(() => records.ExamRecordDetail.ExamDatasViewModel.Groups.SelectMany(g => g.ExamDatas).Any()));
                doctor.Ui(() => row.ReportCommand.Execute(null));
                var editor = doctor.WaitShown<IReportEditorPageViewModel, ReportEditorPageViewModel>();
                Assert.True(doctor.Until(() => !editor.IsBusy && editor.ImagesSection?.RemoteImages.Groups.SelectMany(g => g.ExamDatas).Count() == 1));
                doctor.Ui(() => editor.ImagesSection.RemoteImages.Groups.SelectMany(g => g.ExamDatas).Single().IsSelected = true);
                // Print prepares the report with the selected remote images downloaded.
                editor.PrepareReport(true);
                Assert.Equal(frame, editor.ReportViewModel.ImageSectionData.Single().ImageBuffer?.GetBytes());
            }
        }

        [Fact]
        public void FinishingOneSharedRecordLeavesAnotherOpenRecordOpen()
        {
            _server.Server.Data.Records.Add(new Record { Id = "r2", CreateTime = DateTime.UtcNow.AddHours(-2), TerminalId = "t-a", PatientId = "p-8" });
            typeof(Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Lorvizo).GetField("_displayServerUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                // Both records open as a click on their message in the chat opens one (ExamRecordWindow), not finished.
                ExamRecordInfoViewModel first = null, second = null;
                doctor.Ui(() =>
                {
                    first = new ExamRecordInfoViewModel(new ShareExamRecordMessageParameter(null, "r1", "", "", ""));
                    second = new ExamRecordInfoViewModel(new ShareExamRecordMessageParameter(null, "r2", "", "", ""));
                });
                Assert.True(doctor.Until(() => !first.IsBusy && !second.IsBusy && !first.ReviewReportCommand.IsVisible && !second.ReviewReportCommand.IsVisible));

                // The first one's Finish finishes r1: its page turns to review, r2's stays open for a report.
                doctor.Ui(() => first.FinishCommand.Execute(null));
                Assert.True(doctor.Until(() => first.ReviewReportCommand.IsVisible && !first.FinishCommand.IsVisible));
                Assert.True(second.WriteReportCommand.IsVisible && second.FinishCommand.IsVisible && !second.ReviewReportCommand.IsVisible);
            }
        }
    }
}
