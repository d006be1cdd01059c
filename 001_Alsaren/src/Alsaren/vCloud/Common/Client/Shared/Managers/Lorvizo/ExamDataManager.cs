/*
 * Maintains the exam data list for the exam record currently selected in IExamRecordManager by
 * merging rows from the local data store with those returned by the server. It queues
 * preview-image fetches in batches of at most four, and downloads image files through display
 * channels. Download progress is reported through ExamDataDownloadInfoChanged with the patient
 * name masked according to the current account's permission. Newly seen server items, fetched
 * preview bytes and final download states are written back to the local store. Comment create and
 * update calls go to the server and their results are copied onto the in-memory comment objects.
 * The _downloadingList dictionary and each item's DownloadState together keep an exam data item
 * from being queued for download twice.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo
{
    internal class ExamDataManager : ClientManager, IExamDataManager
    {
        #region Events

        /// <summary>
        /// Forwarded from the NotificationList callback, so it fires for the list changes made by
        /// Clear, AddRange and similar calls on _examDatas.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<ExamData>> ExamDataCollectionChanged;

        /// <summary>
        /// Carries a progress value on a 0–100 scale: floored percentages while a file downloads,
        /// 100 on success and 0 on failure.
        /// </summary>
        public event EventHandler<ExamDataDownloadArgs> ExamDataDownloadInfoChanged;

        /// <summary>
        /// Raised once per DownLoad(IEnumerable&lt;string&gt;) call with the folders of the
        /// requested items, even when some downloads failed or the list is empty.
        /// </summary>
        public event EventHandler<IEnumerable<string>> ExamDataDownLoaded;

        public event EventHandler<string> Downloading;

        #endregion

        #region Fields

        private readonly IExamRecordManager _examRecordManager;
        private readonly IvCloudClientManager _vCloudClientManager;
        private readonly ILocalDataManager _localDataManager;
        /// <summary>
        /// Backing list for ExamDatas. Its change callback re-raises ExamDataCollectionChanged.
        /// </summary>
        private readonly NotificationList<ExamData> _examDatas;
        /// <summary>
        /// Each job added here fetches the preview images of one batch of at most four exam data
        /// items. Pending jobs are cancelled when the selected record is reloaded and on dispose.
        /// </summary>
        private readonly SequenceExecutor<IList<ExamData>> _loadPreivewImages = new SequenceExecutor<IList<ExamData>>("LoadPreviewImages");
        /// <summary>
        /// Each job added here downloads every file of one exam data item.
        /// </summary>
        private readonly SequenceExecutor<ExamData> _downloadSequenceExecutor = new SequenceExecutor<ExamData>("DownloadExamData");
        /// <summary>
        /// Used as a concurrent set of exam data Ids whose download job is currently running; the
        /// key and the value are both the Id.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _downloadingList = new ConcurrentDictionary<string, string>();

        #endregion

        #region Properties

        public IEnumerable<ExamData> ExamDatas => _examDatas;

        #endregion

        #region Ctor

        public ExamDataManager()
        {
            // Wires the list's change notifications to CollectionChangedCallback, which raises
            // ExamDataCollectionChanged.
            _examDatas = new NotificationList<ExamData>(this.CollectionChangedCallback, 4);
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the server items whose Id does not appear in the local list, storing each of
        /// them in the local data store as a side effect. Neither list is modified. If the server
        /// list is empty, nothing is stored and the result is empty.
        /// </summary>
        private IList<ExamData> GetNewExamDatas(IList<ExamData> localist, IEnumerable<ExamData> serverExamDatas)
        {
            List<ExamData> newExamDatas = new List<ExamData>();
            foreach (ExamData serverExamData in serverExamDatas)//add new exam data in db
            {
                if (localist.FirstOrDefault(x => x.Id == serverExamData.Id) == null)
                {
                    _localDataManager.Store(serverExamData);
                    newExamDatas.Add(serverExamData);
                }
            }

            return newExamDatas;
        }

        private void CollectionChangedCallback(object sender,
            CollectionChangedArgs<ExamData> collectionChangedArgs)
        {
            this.OnExamDataCollectionChanged(collectionChangedArgs);
        }

        /// <summary>
        /// Splits the items into preview-load jobs of at most four. For example, ten items become
        /// jobs of 4, 4 and 2, and three items become one job through the early return. An empty
        /// input adds no job.
        /// </summary>
        private void SetLoadPreviewImagesSequenceExecutor(IEnumerable<ExamData> examDatas)
        {
            List<ExamData> list = examDatas.ToList();
            var listCount = list.Count;
            if (listCount > 0 && listCount <= 4)
            {
                this._loadPreivewImages.Add(this.LoadPreviewImages, list);
                return;
            }

            var temList = new List<ExamData>();

            foreach (var examData in list)
            {
                // The batch is copied before Clear, so each queued job keeps its own list.
                if (temList.Count >= 4)
                {
                    this._loadPreivewImages.Add(this.LoadPreviewImages, temList.ToList());
                    temList.Clear();
                }

                temList.Add(examData);
            }

            if (temList.Any())
            {
                this._loadPreivewImages.Add(this.LoadPreviewImages, temList.ToList());
            }
        }

        /// <summary>
        /// Requests all preview files of the batch in one server call and pairs the returned byte
        /// arrays with the items by position. Bytes are applied only when the counts match, and
        /// only to items that have no preview yet. Each changed item is stored locally. Errors are
        /// logged and swallowed, and the method returns true in every case.
        /// </summary>
        private bool LoadPreviewImages(IList<ExamData> examDatas)
        {
            try
            {
                var serverPaths = examDatas.Select(x => x.PreviewFileToken.FileName).ToList();
                var serverBytes = this._vCloudClientManager.Lorvizo.GetFiles(serverPaths).ToList();

                if (serverPaths.Count > 0 && serverPaths.Count == serverBytes.Count)
                {
                    for (int i = 0; i < serverPaths.Count; i++)
                    {
                        var oldBytes = examDatas[i].PreviewImageBytes;
                        if (oldBytes == null || oldBytes.Length == 0)
                        {
                            examDatas[i].PreviewImageBytes = serverBytes[i];
                            this._localDataManager.Store(examDatas[i]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"LoadPreviewImages {e}");
            }

            return true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reloads the selected record's exam data. A full load clears the list, adds the stored
        /// rows ordered by Index, then appends server items not yet known. A refresh keeps the
        /// current list and only appends new server items. With no selected record, the list is
        /// cleared. Any exception is logged rather than thrown.
        /// </summary>
        public async Task GetSelectedExamDatasAsync(bool isRefresh = false)
        {
            try
            {
                var selectedExamRecord = this._examRecordManager.SelectedExamRecord;
                if (selectedExamRecord != null)
                {
                    await Task.Run(() =>
                    {
                        // Cancels pending preview jobs from the previous load before the list is
                        // changed, so those jobs do not keep filling bytes for the old record.
                        this._loadPreivewImages.Cancel();

                        //fresh clear nofif
                        if (!isRefresh)
                        {
                            this._examDatas.Clear();
                        }
                    });

                    var examRecordId = selectedExamRecord.Id;
                    if (!isRefresh)
                    {
                        // The stored rows are added while the LockOnCollectionChanged scope is
                        // held.
                        using (this._examDatas.LockOnCollectionChanged())
                        {
                            var datasInDatabase = this._localDataManager
                                .GetMany<ExamData>(x => x.ExamRecordId == examRecordId)
                                .OrderBy(x => x.Index)
                                .ToList();
                            if (datasInDatabase.Any())
                            {
                                this._examDatas.AddRange(datasInDatabase);
                            }
                        }
                    }
                   
                    var examDatasOnServer = await this._vCloudClientManager.Lorvizo.GetExamDatasAsync(examRecordId);

                    // Compared against the whole current list, so on a refresh only items that
                    // arrived on the server since the last load are added and stored.
                    var newExamDatas = this.GetNewExamDatas(this._examDatas, examDatasOnServer);

                    if (newExamDatas.Any())
                    {
                        this._examDatas.AddRange(newExamDatas);
                    }

                    // Only items whose PreviewImageBytes is null are queued here;
                    // LoadPreviewImages also treats an empty array as missing.
                    var withoutImageQeury = this._examDatas.Where(x => x.PreviewImageBytes == null).ToList();

                    SetLoadPreviewImagesSequenceExecutor(withoutImageQeury);
                }
                else
                {
                    this._examDatas.Clear();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Get exam datas ex: {e}");
            }
        }

        /// <summary>
        /// Handler that refreshes the selected record without clearing the list first.
        /// </summary>
        public Task ExamDataManager_OnSubmitQCHandler(object sender, EventArgs e)
        {
            return GetSelectedExamDatasAsync(true);
        }

        public async Task DeleteCommentAsync(string examDataId)
        {
            await this._vCloudClientManager.Lorvizo.DeleteExamDataCommentAsync(examDataId);
        }

        /// <summary>
        /// Builds a separate list for any record id and leaves _examDatas untouched: stored rows
        /// ordered by Index, then new server items, which are also stored. Exceptions propagate to
        /// the caller.
        /// </summary>
        public async Task<IEnumerable<ExamData>> GetExamDatasByExamRecordIdAsync(string examRecordId)
        {
            var targetExamDatas = new List<ExamData>();

            var examDatasInDatabase = this._localDataManager
                .GetMany<ExamData>(x => x.ExamRecordId == examRecordId)
                .OrderBy(x => x.Index)
                .ToList();
            if (examDatasInDatabase.Any())
            {
                targetExamDatas.AddRange(examDatasInDatabase);
            }

            var examDatasOnServer = await this._vCloudClientManager.Lorvizo.GetExamDatasAsync(examRecordId);

            var newExamDatas = this.GetNewExamDatas(targetExamDatas, examDatasOnServer);

            if (newExamDatas.Any())
            {
                targetExamDatas.AddRange(newExamDatas);
            }

            // Every item is queued, including those that already have previews; LoadPreviewImages
            // leaves existing bytes unchanged.
            SetLoadPreviewImagesSequenceExecutor(targetExamDatas);

            return targetExamDatas;
        }

        /// <summary>
        /// Runs in the background and returns at once. Each item of the current list that is not
        /// yet Downloaded is either marked Downloaded, because a DownloadedExamDataInfo row exists
        /// for it, or queued for download. Items that are already running or Downloading are
        /// skipped.
        /// </summary>
        public void DownLoad()
        {
            Task.Run(() =>
            {
                var examRecord = this._examRecordManager.SelectedExamRecord;
                if (examRecord != null && this._examDatas.Any())
                {
                    var examRecordId = examRecord.Id;
                    var downloadInfos = this._localDataManager
                        .GetMany<DownloadedExamDataInfo>(x => x.ExamRecordId == examRecordId)
                        .ToList();

                    foreach (var examData in this._examDatas)
                    {
                        if (examData.DownloadState != DownloadState.Downloaded)
                        {
                            if (downloadInfos.Any(x => x.ExamDataId == examData.Id))
                            {
                                examData.DownloadState = DownloadState.Downloaded;
                            }
                            else
                            {
                                // Setting Downloading before the job is added means a second
                                // DownLoad call made before the job starts skips this item.
                                // DownloadFailed items pass this check again, so a later call
                                // retries them.
                                if (!this._downloadingList.Any(x => x.Key == examData.Id) &&
                                    examData.DownloadState != DownloadState.Downloading)
                                {
                                    examData.DownloadState = DownloadState.Downloading;

                                    this._downloadSequenceExecutor.Add(data =>
                                    {
                                        this._downloadingList[data.Id] = data.Id;

                                        // Starts as Low so the final event has a value even when
                                        // the item has no files. Otherwise it holds the quality of
                                        // the last file processed.
                                        var imageQuality = ImageQuality.Low;

                                        try
                                        {
                                            Logger.WriteLineInfo(string.Format("{0} - {1}", examData.Id, examData.DownloadState));

                                            var folder = ExamRecordStorage.GetDownloadExamDataFilesStorgeFolder(examRecordId, examData.Id);
                                            foreach (var file in examData.Files)
                                            {
                                                imageQuality = file.ImageQuality;

                                                using (IDisplayChannel displayChannel =
                                                    this._vCloudClientManager.Lorvizo.CreateDisplayChannel(
                                                        examData, imageQuality,
                                                        folder))
                                                {
                                                    // The handler turns the channel's fractional
                                                    // progress into the percentage event while this file
                                                    // downloads.
                                                    displayChannel.DownloadProgressChanged +=
                                                        this.OnExamDataDownloadInfoChanged;
                                                    displayChannel.DownloadImageDatas();
                                                    displayChannel.DownloadProgressChanged -=
                                                        this.OnExamDataDownloadInfoChanged;
                                                }
                                            }

                                            // Reached only after every file of the item has
                                            // downloaded without an exception.
                                            examData.DownloadState = DownloadState.Downloaded;

                                            this.OnExamDataDownloadInfoChanged(new ExamDataDownloadArgs(examData,
                                                imageQuality, 100, GetPatientInfoByUserPermission(examRecord.PatientName)));
                                        }
                                        catch (Exception e)
                                        {
                                            Logger.WriteLineError($"Downloading exam data with id {examData.Id} failed, ex:{e}.");
                                            examData.DownloadState = DownloadState.DownloadFailed;

                                            this.OnExamDataDownloadInfoChanged(new ExamDataDownloadArgs(examData,
                                                imageQuality, 0, GetPatientInfoByUserPermission(examRecord.PatientName)));
                                        }
                                        finally
                                        {
                                            Logger.WriteLineInfo(string.Format("{0} - {1}", examData.Id, examData.DownloadState));

                                            // Whether the download succeeded or failed, the Id is
                                            // released and the final state is stored locally.
                                            this._downloadingList.TryRemove(data.Id, out _);
                                            this._localDataManager.Store(examData);
                                        }

                                        return true;
                                    }, examData);
                                }
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Fire-and-forget, like DownLoad(): each given exam data of the selected record that is not
        /// downloaded yet is fetched into its download folder; a failure is logged and its folder is
        /// still reported, so the caller finds it empty.
        /// </summary>
        public void DownLoad(IEnumerable<string> examDataIds)
        {
            Task.Run(() =>
            {
                var folders = new List<string>();
                var examRecordId = this._examRecordManager.SelectedExamRecord?.Id;
                // The filtered list is copied first. A null record id matches nothing, so the
                // event then fires with an empty folder list.
                foreach (var examData in this._examDatas.Where(x => examRecordId != null && examDataIds.Contains(x.Id)).ToList())
                {
                    var folder = ExamRecordStorage.GetDownloadExamDataFilesStorgeFolder(examRecordId, examData.Id);
                    try
                    {
                        // Unlike DownLoad(), this path does not consult DownloadedExamDataInfo
                        // rows or _downloadingList, and it raises no progress events.
                        if (examData.DownloadState != DownloadState.Downloaded)
                        {
                            foreach (var file in examData.Files)
                            {
                                using (IDisplayChannel displayChannel = this._vCloudClientManager.Lorvizo.CreateDisplayChannel(examData, file.ImageQuality, folder))
                                {
                                    displayChannel.DownloadImageDatas();
                                }
                            }

                            examData.DownloadState = DownloadState.Downloaded;
                            this._localDataManager.Store(examData);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLineError($"Downloading exam data with id {examData.Id} for export failed, ex:{e}.");
                    }

                    // Added whether the item was already downloaded, newly downloaded or failed.
                    folders.Add(folder);
                }

                this.ExamDataDownLoaded?.Invoke(this, folders);
            });
        }

        public void RaiseDownloadingEvent(string state)
        {
            this.Downloading?.Invoke(this, state);
        }

        /// <summary>
        /// Masks a patient value unless the current account has High permission. An empty or
        /// whitespace value returns the translated "NoValue" text.
        /// </summary>
        public string GetPatientInfoByUserPermission(string patientValue, int setonlydisplayInfoLength = -1)
        {
            if (string.IsNullOrWhiteSpace(patientValue))
            {
                return TranslateHelper.Translate("NoValue");
            }

            var accountDetail = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail;
            // 管理员不做特殊处理
            if (accountDetail != null && accountDetail.UserPermission == UserPermissions.High)
            {
                return patientValue;
            }
            var orginLengh = patientValue.Length;
            // With the default length, about a third of the characters stay visible, with a
            // minimum of 1. For example, "ABCDEFGHI" (9 characters) becomes "ABC******" and "AB"
            // becomes "A*". With any non-negative argument, 3 characters stay visible unless the
            // value is shorter than 3, in which case 1 stays visible.
            var onlydisplayInfoLength = setonlydisplayInfoLength < 0 ? orginLengh / 3 == 0 ? 1 : orginLengh / 3 :
            orginLengh / 3 == 0 ? 1 : 3;
            var signChar = new string('*', orginLengh - onlydisplayInfoLength);
            return $"{patientValue.Substring(0, onlydisplayInfoLength)}{signChar}";
        }

        /// <summary>
        /// Converts a display channel's progress into ExamDataDownloadArgs. The percentage is
        /// floored, so 0.456 becomes 45. The patient name is read from the stored exam record and
        /// masked; a missing record yields the "NoValue" text.
        /// </summary>
        private void OnExamDataDownloadInfoChanged(object sender, DownloadProgressEventArgs downloadProgressEventArgs)
        {
            if (sender is IDisplayChannel displayChannel)
            {
                var examData = displayChannel.ExamData;
                var imageQuality = displayChannel.ImageQuality;
                var progress = Math.Floor((double)downloadProgressEventArgs.Progress * 100);
                var examRecord = this._localDataManager.Get<ExamRecord>(examData.ExamRecordId);
                var patientName = examRecord == null ? string.Empty : examRecord.PatientName;
                this.OnExamDataDownloadInfoChanged(new ExamDataDownloadArgs(examData, imageQuality, progress, GetPatientInfoByUserPermission(patientName)));
            }
        }

        /// <summary>
        /// Copies each downloaded file recorded for the item's exam record into cacheFolder, which
        /// is created if needed. Only examData's ExamRecordId is used.
        /// </summary>
        public void SyncExamDataCache(ExamData examData, string cacheFolder)
        {
            var examRecordId = examData.ExamRecordId;
            var downloadInfos = this._localDataManager
                .GetMany<DownloadedExamDataInfo>(x => x.ExamRecordId == examRecordId);

            if (downloadInfos != null)
            {
                if (!System.IO.Directory.Exists(cacheFolder))
                {
                    System.IO.Directory.CreateDirectory(cacheFolder);
                }

                foreach (var download in downloadInfos)
                {
                    var file = download.FilePath;
                    if (!string.IsNullOrEmpty(file))
                    {
                        // The cached copy is named after the source file with its extension
                        // removed.
                        var dicomFolder = System.IO.Path.Combine(cacheFolder, System.IO.Path.GetFileNameWithoutExtension(file));
                        if (System.IO.File.Exists(dicomFolder))  //保存新的数据
                        {
                            var cacheFileInfo = new System.IO.FileInfo(dicomFolder);
                            var fileInfo = new System.IO.FileInfo(file);
                            // An existing copy is replaced only when it is smaller than the
                            // source. Its attributes are reset first so that a read-only copy can
                            // still be deleted.
                            if (cacheFileInfo.Length < fileInfo.Length)
                            {
                                System.IO.File.SetAttributes(dicomFolder, System.IO.FileAttributes.Normal);
                                System.IO.File.Delete(dicomFolder);
                                System.IO.File.Copy(file, dicomFolder);
                            }
                        }
                        else
                        {
                            System.IO.File.Copy(file, dicomFolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the comment on the server, copies the server-assigned id, creator and times onto
        /// the given object, and appends it to the matching loaded exam data. If that exam data is
        /// not in the current list, only the server and the object are updated.
        /// </summary>
        public async Task CreateCommentAsync(ExamDataComment dataComment)
        {
            var examDataId = dataComment.ExamDataId;
            var score = dataComment.Score;
            var content = dataComment.Content;
           var res =  await this._vCloudClientManager.Lorvizo.AddExamDataCommentAsync(examDataId, score, content);
            dataComment.CreatorId = res.CreatorId;
            dataComment.CreateTime = res.CreateTime;
            dataComment.ModifyTime = res.ModifyTime;
            dataComment.Id = res.Id;
            var examData = this.ExamDatas.FirstOrDefault(x => x.Id == dataComment.ExamDataId);

            if (examData != null)
            {
               examData.Comments.Add(dataComment); 
            }
        }

        /// <summary>
        /// Only ModifyTime is taken from the server; score and content on the object are already
        /// the values that were sent.
        /// </summary>
        public async Task UpdateCommentAsync(ExamDataComment dataComment)
        {
            var commentId = dataComment.Id;
            var score = dataComment.Score;
            var content = dataComment.Content;
            var modifyTime = await  this._vCloudClientManager.Lorvizo.UpdateExamDataCommentAsync(commentId, score, content);
            dataComment.ModifyTime = modifyTime;
        }

        #endregion

        #region Overrides of ClientManager

        protected virtual void OnExamDataCollectionChanged(CollectionChangedArgs<ExamData> e)
        {
            this.ExamDataCollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Cancels both executors so that no further preview or download jobs run after disposal.
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            this._loadPreivewImages.Cancel();
            this._downloadSequenceExecutor.Cancel();
        }

        #endregion

        /// <summary>
        /// Empties the in-memory list only; the local store and any running jobs are not affected.
        /// </summary>
        public void ClearCache()
        {
            this._examDatas.Clear();
        }

        protected virtual void OnExamDataDownloadInfoChanged(ExamDataDownloadArgs e)
        {
            this.ExamDataDownloadInfoChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Event data for download progress. PatientName is already masked by
    /// GetPatientInfoByUserPermission when the manager creates it.
    /// </summary>
    public class ExamDataDownloadArgs : EventArgs
    {
        #region Properties

        public ExamData ExamData
        {
            get;
        }

       
        public ImageQuality ImageQuality
        {
            get;
        }

        public string PatientName
        {
            get;
        }

        /// <summary>
        /// On a 0–100 scale, not a fraction.
        /// </summary>
        public double Progress
        {
            get;
        }

        #endregion

        #region Ctor

        public ExamDataDownloadArgs(ExamData examData, ImageQuality imageQuality, double progress,string patientName)
        {
            this.ExamData = examData;
            this.ImageQuality = imageQuality;
            this.Progress = progress;
            this.PatientName = patientName;
        }

        #endregion
    }
}
