using System;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Carotid.DownloadArgs;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// The carotid exams: which one is chosen for display, and its 3D files as they are downloaded.
    /// </summary>
    public interface ICarotidManager : IClientManager
    {
        event EventHandler SelectedExamDataChanged;

        event EventHandler<ICarotid3DDownloadArgs> Carotid3DFileDownloaded;

        string CurrentSelectedExamDataId { get; }

        CarotidExamData CurrentExamData { get; }

        /// <summary>
        /// Makes the exam data of the selected record the current carotid exam, shows the carotid display and hands
        /// on its 3D files once the record's download has them.
        /// </summary>
        Task ShowExamDataAsync(ExamData examData);
    }
}
