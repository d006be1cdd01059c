using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DownloadArgs;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Carotid3D;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid
{
    /// <summary>
    /// The carotid exam chosen for display and its 3D files. Opening an exam data of the selected record (in the carotid
    /// build) makes it the current exam and shows the carotid display; its files are handed on as the record's download
    /// puts them on disk (each file under its token's name in the exam data's download folder): the first is the
    /// surface file, the ones after it the model.
    /// </summary>
    public class CarotidManager : ClientManager, ICarotidManager
    {
        private CarotidDisplayPageViewModel _displayPage;
        private IExamDataManager _examDataManager;

        public event EventHandler SelectedExamDataChanged;

        public event EventHandler<ICarotid3DDownloadArgs> Carotid3DFileDownloaded;

        public string CurrentSelectedExamDataId => CurrentExamData?.Id;

        public CarotidExamData CurrentExamData { get; private set; }

        public async Task ShowExamDataAsync(ExamData examData)
        {
            CurrentExamData = new CarotidExamData { Id = examData.Id, ExamRecordId = examData.ExamRecordId, CarotidInfo = examData.CarotidInfo ?? new CarotidInfo() };
            SelectedExamDataChanged?.Invoke(this, EventArgs.Empty);
            await AppManager.Instance.GetManager<IUIManager>().ShowPageAsync<ICarotidDisplayPageViewModel>(
                _displayPage ?? (_displayPage = new CarotidDisplayPageViewModel()), true, false);

            if (_examDataManager == null)
            {
                _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
                _examDataManager.ExamDataDownloadInfoChanged += OnExamDataDownloadInfoChanged;
            }
            if (examData.DownloadState == DownloadState.Downloaded)
            {
                OnFilesDownloaded(examData);
            }
            else
            {
                _examDataManager.DownLoad();
            }
        }

        private void OnExamDataDownloadInfoChanged(object sender, ExamDataDownloadArgs e)
        {
            if (e.ExamData.Id != CurrentSelectedExamDataId)
            {
                return;
            }
            if (e.ExamData.DownloadState == DownloadState.Downloaded)
            {
                OnFilesDownloaded(e.ExamData);
            }
            else if (e.ExamData.DownloadState == DownloadState.DownloadFailed)
            {
                Carotid3DFileDownloaded?.Invoke(this, new Download3DFailedArgs(e.ExamData.Id));
            }
        }

        private void OnFilesDownloaded(ExamData examData)
        {
            var folder = ExamRecordStorage.GetDownloadExamDataFilesStorgeFolder(examData.ExamRecordId, examData.Id);
            var paths = examData.Files.Select(f => Path.Combine(folder, f.FileToken.FileName)).ToList();
            if (paths.Count == 0)
            {
                Carotid3DFileDownloaded?.Invoke(this, new Download3DFailedArgs(examData.Id));
                return;
            }
            Carotid3DFileDownloaded?.Invoke(this, new SurfaceDownloadArgs(examData.Id, paths[0]));
            foreach (var path in paths.Skip(1))
            {
                Carotid3DFileDownloaded?.Invoke(this, new MdlDownloadArgs(examData.Id, path));
            }
        }

        protected override void OnDisposeManagedResource()
        {
            if (_examDataManager != null)
            {
                _examDataManager.ExamDataDownloadInfoChanged -= OnExamDataDownloadInfoChanged;
            }
        }
    }
}
