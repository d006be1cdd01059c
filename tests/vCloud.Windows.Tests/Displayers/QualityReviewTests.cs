using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.vCloudClient;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels;
using Xunit;

namespace vCloud.Windows.Tests.Displayers
{
    /// <summary>
    /// The display's image quality review page: a submitted review of five item scores is kept for the
    /// image, listed with its total, and the account's input area closes; a second new review of the
    /// same image by the same account is refused.
    /// </summary>
    public class QualityReviewTests : IDisposable
    {
        private readonly List<string> _hints = new List<string>();

        public QualityReviewTests()
        {
            AppManager.Instance.Clear();
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>().Answer("MainDispatcher", dispatcher).Object);
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>().Answer("Lorvizo", new Lorvizo()).Object);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new InterfaceDouble<ILocalDataManager>().Answer("AccountId", "account1").Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Answer("ShowHintMessage", args => { _hints.Add((string)args[0]); return null; }).Object);
            AppManager.Instance.RegisterManager<IExamDataManager>(new InterfaceDouble<IExamDataManager>()
                .Answer("GetSelectedExamDatasAsync", Task.CompletedTask).Answer("ExamDataManager_OnSubmitQCHandler", Task.CompletedTask).Object);
        }

        public void Dispose()
        {
            AppManager.Instance.Clear();
        }

        [Fact]
        public void ASubmittedReviewIsListedWithItsTotalAndASecondNewOneIsRefused()
        {
            var examData = new ExamData { Id = "image1" };
            var page = new QCScrorePageViewModel();
            page.Initialize(new InterfaceDouble<IDisplayChannel>().Answer("ExamData", examData).Object);
            page.refreshQCList();
            Assert.Empty(page.QCRecords);
            Assert.Equal("Visible", page.IfShowTextBox);

            Submit(page, "8", "7.5", "9", "10", "6");

            var record = page.QCRecords.Single();
            Assert.Equal("account1", record.Id);
            Assert.Equal(40.5, record.QCScore);
            Assert.Equal(7.5, record.ImageMarkerScore);
            Assert.Equal("fine", record.QCOpinions);
            Assert.True(examData.IfShowQCLogo);
            Assert.Equal(40.5, examData.CurrentQCScore);
            Assert.Equal("Collapsed", page.IfShowTextBox);

            _hints.Clear();
            Submit(page, "1", "1", "1", "1", "11");
            Assert.Equal(new[] { "OutOfRange" }, _hints);
            Submit(page, "1", "1", "1", "1", "1");
            Assert.Equal(new[] { "OutOfRange", "QCFailed" }, _hints);
            Assert.Equal(40.5, page.QCRecords.Single().QCScore);
        }

        private static void Submit(QCScrorePageViewModel page, params string[] scores)
        {
            page.ImageSharpnessScore = scores[0];
            page.ImageMarkerScore = scores[1];
            page.ImageBodyMarkScore = scores[2];
            page.CenterImageScore = scores[3];
            page.PositiveLesionMeasurementScore = scores[4];
            page.QCOpinion = "fine";
            page.SubmitCommand.Execute(null);
        }
    }
}
