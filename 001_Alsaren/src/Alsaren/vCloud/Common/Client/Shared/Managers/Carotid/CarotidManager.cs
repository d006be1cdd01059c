using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DownloadArgs;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels.Carotid3D;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid
{
    /// <summary>
    /// The carotid exam chosen for display and its 3D files. Opening an exam data of the selected record (in the carotid
    /// build) makes it the current exam and shows the carotid display; its raw files are then fetched from the storage
    /// server (by their tokens) into the exam data's download folder, each under its token's name, and handed on: the
    /// first is the surface file, the ones after it the model.
    /// </summary>
    public class CarotidManager : ClientManager, ICarotidManager
    {
        private CarotidDisplayPageViewModel _displayPage;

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
            await Task.Run(() => DownloadFiles(examData));
        }

        private void DownloadFiles(ExamData examData)
        {
            var folder = ExamRecordStorage.GetDownloadExamDataFilesStorgeFolder(examData.ExamRecordId, examData.Id);
            var paths = examData.Files.Select(f => Path.Combine(folder, f.FileToken.FileName)).ToList();
            try
            {
                var datas = AppManager.Instance.GetManager<IvCloudClientManager>().Lorvizo.GetFiles(examData.Files.Select(f => f.FileTokenString).ToList()).ToList();
                Directory.CreateDirectory(folder);
                for (var i = 0; i < paths.Count; i++)
                {
                    File.WriteAllBytes(paths[i], datas[i]);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Download carotid files of exam data {examData.Id} failed: {e}");
                paths.Clear();
            }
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
    }
}
