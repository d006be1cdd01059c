using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using vCloud.Windows.Tests.Displayers;
using Xunit;

namespace vCloud.Windows.Tests.Views
{
    /// <summary>
    /// The remote images tab's export (ExamDatasView): its save command fetches only the chosen exam data
    /// through a display channel into their download folders and reports those folders, which the view
    /// then converts and zips.
    /// </summary>
    public class ExamDatasExportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "examexport-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            AppManager.Instance.Clear();
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public async Task SaveFetchesOnlyTheChosenExamDataAndReportsTheirFolders()
        {
            AppManager.Instance.Clear();
            var dispatcher = new InterfaceDouble<IMainDispatcher>().Answer("Invoke", args => { ((Action)args[0])(); return null; }).Object;
            AppManager.Instance.RegisterManager<IPlatformManager>(new InterfaceDouble<IPlatformManager>()
                .Answer("MainDispatcher", dispatcher).Answer("AccountIdFolder", _folder).Object);
            new ExamRecordStorage().Initialize("account1");
            var datas = new List<ExamData>
            {
                new ExamData { Id = "d1", ExamRecordId = "r1", PreviewImageBytes = new byte[0], Files = new List<ExamDataFileInfo> { new ExamDataFileInfo() } },
                new ExamData { Id = "d2", ExamRecordId = "r1", PreviewImageBytes = new byte[0], Files = new List<ExamDataFileInfo> { new ExamDataFileInfo { ImageQuality = ImageQuality.Low } } },
            };
            var fetched = new List<string>();
            var lorvizo = new InterfaceDouble<ILorvizo>()
                .Answer("GetExamDatasAsync", Task.FromResult<IEnumerable<ExamData>>(new ExamData[0]))
                .Answer("CreateDisplayChannel", args => new InterfaceDouble<IDisplayChannel>().Answer("DownloadImageDatas", _ =>
                {
                    fetched.Add(((ExamData)args[0]).Id + ":" + args[1]);
                    File.WriteAllBytes(Path.Combine((string)args[2], "1.cache"), new byte[] { 7 });
                    return null;
                }).Object).Object;
            AppManager.Instance.RegisterManager<IvCloudClientManager>(new InterfaceDouble<IvCloudClientManager>().Answer("Lorvizo", lorvizo).Object);
            AppManager.Instance.RegisterManager<ILocalDataManager>(new InterfaceDouble<ILocalDataManager>().Answer("GetMany", datas).Object);
            AppManager.Instance.RegisterManager<IExamRecordManager>(new InterfaceDouble<IExamRecordManager>().Answer("SelectedExamRecord", new ExamRecord { Id = "r1" }).Object);
            AppManager.Instance.RegisterManager<IUIManager>(new InterfaceDouble<IUIManager>().Object);
            AppManager.Instance.RegisterManager<ISystemManager>(new InterfaceDouble<ISystemManager>().Object);
            var manager = new ExamDataManager();
            AppManager.Instance.RegisterManager<IExamDataManager>(manager);
            await manager.GetSelectedExamDatasAsync();
            var viewModel = new ExamDatasViewModel();
            viewModel.InitializeDatas();
            viewModel.Groups.SelectMany(g => g.ExamDatas).Single(d => d.Id == "d2").IsSelected = true;
            var downloaded = new TaskCompletionSource<IEnumerable<string>>();
            manager.ExamDataDownLoaded += (s, folders) => downloaded.TrySetResult(folders);

            viewModel.SaveCommand.Execute(null);

            Assert.True(await Task.WhenAny(downloaded.Task, Task.Delay(5000)) == downloaded.Task);
            var folder = Path.Combine(_folder, "ExamRecords", "r1", "ExamDataFiles", "d2");
            Assert.Equal(new[] { folder }, await downloaded.Task);
            Assert.Equal(new[] { "d2:Low" }, fetched);
            Assert.Equal(new[] { "1.cache" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Assert.Equal(DownloadState.Downloaded, datas[1].DownloadState);
            Assert.NotEqual(DownloadState.Downloaded, datas[0].DownloadState);
        }
    }
}
