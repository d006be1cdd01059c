using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// Manages the image data of the selected exam record and its comments.
    /// </summary>
    public interface IExamDataManager : IClientManager
    {
        event EventHandler<CollectionChangedArgs<ExamData>> ExamDataCollectionChanged;

        event EventHandler<ExamDataDownloadArgs> ExamDataDownloadInfoChanged;

        /// <summary>
        /// Raised once the exam data asked for by DownLoad(examDataIds) are on disk, with their
        /// download folders.
        /// </summary>
        event EventHandler<IEnumerable<string>> ExamDataDownLoaded;

        /// <summary>
        /// An export tells of its downloading ("downloading", then "downloaded").
        /// </summary>
        event EventHandler<string> Downloading;

        IEnumerable<ExamData> ExamDatas { get; }

        void DownLoad();

        /// <summary>
        /// Downloads the given exam data of the selected record, then raises ExamDataDownLoaded.
        /// </summary>
        void DownLoad(IEnumerable<string> examDataIds);

        void RaiseDownloadingEvent(string state);

        Task CreateCommentAsync(ExamDataComment dataComment);

        Task UpdateCommentAsync(ExamDataComment dataComment);

        /// <summary>
        /// Deletes by exam data id, since each exam data item has at most one comment.
        /// </summary>
        Task DeleteCommentAsync(string examDataId);

        Task<IEnumerable<ExamData>> GetExamDatasByExamRecordIdAsync(string examRecordId);

        /// <summary>
        /// Pass true to reload from the server instead of reusing loaded data.
        /// </summary>
        Task GetSelectedExamDatasAsync(bool isRefresh = false);

        /// <summary>
        /// A quality review was submitted: the selected record's exam data is fetched again.
        /// </summary>
        Task ExamDataManager_OnSubmitQCHandler(object sender, EventArgs e);

        /// <summary>
        /// Keeps the local cache folder in step with the exam data item.
        /// </summary>
        void SyncExamDataCache(ExamData examData, string cacheFolder);
    }
}
