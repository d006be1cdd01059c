using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Vid2;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Server;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using vCloud.Windows.Tests.Common;
using Xunit;
using Record = vCloud.Server.Record;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// The display's image quality review column, in the client Common/CloudClientRun starts on the cloud server
    /// stand-in: doctor/secret's exam data d1 (record r1) opened from the records page gives the display its channel,
    /// and the review page the display panel's view model makes is shown on it as its QC button does
    /// (MultiDisplayPanelViewModel.OnClickQCScore: Initialize on the channel, refreshQCList). A submitted review of five
    /// item scores is kept for the image, counted once on its exam data, listed with its total, and the account's input
    /// area closes; a review with a score over 10 before it, and a second new review by the same account after it, are
    /// refused. The panel's view model itself can't be made under Mono (the display's probe manager, LorvizoScanImage,
    /// needs PresentationFramework).
    /// </summary>
    public class QualityReviewTests : IDisposable
    {
        private readonly CloudServerRun _server = new CloudServerRun(
            new[] { new Account { Id = "acc-1", Name = "doctor", Password = "secret", Features = { "Lorvizo" }, Terminals = { "t-a" } } },
            new[] { new Terminal { Id = "t-a", Name = "A" } },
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
            _server.Dispose();
        }

        [Fact]
        public void ASubmittedReviewIsListedWithItsTotalAndASecondNewOneIsRefused()
        {
            File.WriteAllBytes(Path.Combine(_server.Folder, "files", "preview-1"), new byte[] { 9 });
            using (var vid = new AlsarenImageData(Path.Combine(_server.Folder, "files", "vid-1"), OperationMode.Create))
            {
                vid.AddProbe(new AlsarenProbe("C5-2", AlsarenProbeType.Convex, new AlsarenApplication("abd", "abd0", "Abdomen", "General", false), 25));
                vid.AddImage(new AlsarenImage(0, 2, 2, new byte[] { 0xFF, 0xD8, 1 }));
            }
            // The client keeps the display server's address for the process (Lorvizo's static, from the first log-on).
            typeof(Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient.Lorvizo).GetField("_displayServerUrl", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            using (var doctor = new CloudClientRun(_server, "doctor", "secret"))
            {
                var records = doctor.WaitShown<ILorvizoPageViewModel, LorvizoTabViewModel>();
                ExamRecordViewModel row = null;
                Assert.True(doctor.Until(() => (row = records.ExamRecords.SingleOrDefault()) != null));
                doctor.Ui(() => records.SelectedExamRecord = row);
                ExamDataViewModel data = null;
                Assert.True(doctor.Until(() => (data = records.ExamRecordDetail.ExamDatasViewModel.Groups.SelectMany(g => g.ExamDatas).SingleOrDefault()) != null));
                doctor.Ui(() => data.OpenCommand.Execute(null));
                var channels = AppManager.Instance.GetManager<IDisplayChannelManager>();
                Assert.True(doctor.Until(() => channels.CurrentDisplayChannel?.ExamData.Id == "d1"));
                var examData = channels.CurrentDisplayChannel.ExamData;
                QCScrorePageViewModel page = null;
                doctor.Ui(() =>
                {
                    page = new QCScrorePageViewModel();
                    page.Initialize(channels.CurrentDisplayChannel);
                    page.refreshQCList();
                });
                Assert.True(doctor.Until(() => !page.QCRecords.Any() && page.IfShowTextBox == "Visible"));

                Submit(doctor, page, "1", "1", "1", "1", "11");
                Submit(doctor, page, "8", "7.5", "9", "10", "6");

                Assert.True(doctor.Until(() => page.QCRecords.Count == 1 && page.IfShowTextBox == "Collapsed"));
                doctor.Ui(() =>
                {
                    var record = page.QCRecords.Single();
                    Assert.Equal("acc-1", record.Id);
                    Assert.Equal(40.5, record.QCScore);
                    Assert.Equal(7.5, record.ImageMarkerScore);
                    Assert.Equal("fine", record.QCOpinions);
                    Assert.True(examData.IfShowQCLogo);
                    Assert.Equal(40.5, examData.CurrentQCScore);
                    Assert.Equal(1, examData.QualityControlCount);
                });

                Submit(doctor, page, "1", "1", "1", "1", "1");
                doctor.Ui(() => page.refreshQCList());
                Assert.True(doctor.Until(() => page.QCRecords.Count == 1));
                doctor.Ui(() =>
                {
                    Assert.Equal(40.5, page.QCRecords.Single().QCScore);
                    Assert.Equal(40.5, examData.CurrentQCScore);
                });
            }
        }

        private static void Submit(CloudClientRun doctor, QCScrorePageViewModel page, params string[] scores)
        {
            doctor.Ui(() =>
            {
                page.ImageSharpnessScore = scores[0];
                page.ImageMarkerScore = scores[1];
                page.ImageBodyMarkScore = scores[2];
                page.CenterImageScore = scores[3];
                page.PositiveLesionMeasurementScore = scores[4];
                page.QCOpinion = "fine";
                page.SubmitCommand.Execute(null);
            });
        }
    }
}
