/*
 * Queues remote reports for upload to the cloud and tracks the state of each one. Upload stores an
 * UploadInfo locally and adds it to a named SequenceExecutor, which calls AddReportToServer with
 * it. That method collects exam images when terminal data ids are given, uploads or reuses image
 * tokens, then adds or updates the cloud report and reports progress through UploadStateChanged
 * and UploadCollectionChanged. Entities is the in-memory pool of known uploads; InitializeReports
 * fills it from local storage, and each attempt replaces the entry for its record id. Retry
 * re-queues failed reports unless the record is already finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.IUS.Common.Utilities.Executors;
using Alsaren.IUS.Common.Log;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Report
{
    using ImageInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo;

    public class ReportUploader : IDisposable
    {
        /// <summary>
        /// 本地数据管理器
        /// </summary>
        private readonly ILocalDataManager _localDataManager;

        /// <summary>
        /// vCloud客户端管理器
        /// </summary>
        private readonly IvCloudClientManager _cloudClientManager;

        /// <summary>
        /// 系统管理器
        /// </summary>
        private readonly ISystemManager _systemManager;

        /// <summary>
        /// 报告上传队列任务
        /// </summary>
        private readonly SequenceExecutor<UploadInfo> _sequenceExecutor
            = new SequenceExecutor<UploadInfo>("ReportUploadQueue");

        /// <summary>
        /// 报告信息池 包含本地已上传
        /// </summary>
        private readonly IList<UploadInfo> Entities;

        // <summary>
        /// 报告上传更改事件
        /// </summary>
        public event EventHandler<UploadStateChangedEventArgs> UploadStateChanged;

        /// <summary>
        /// 报告上传集合（本地）更改事件
        /// </summary>
        public event EventHandler<CollectionChangedArgs<UploadInfo>> UploadCollectionChanged;

        /// <summary>
        /// 原始报告编辑器
        /// </summary>
        private readonly ReportEditor _reportEditor;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="reportEditor">原始报告编辑器</param>
        public ReportUploader(ReportEditor reportEditor)
        {
            _reportEditor = reportEditor;
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _cloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            Entities = new List<UploadInfo>();
        }

        /// <summary>
        /// 初始化报告
        /// </summary>
        public void InitializeReports()
        {
            try
            {
                // The load runs on a thread-pool task and this method returns before it completes,
                // so Entities can be empty or only partly filled right after the call.
                Task.Factory.StartNew(() =>
                {
                    // Clearing first makes a repeated call replace the pool rather than append
                    // duplicates.
                    Entities.Clear();
                    var items = _localDataManager.GetAll<UploadInfo>().ToList();
                    foreach (var item in items)
                    {
                        Entities.Add(item);
                    }

                    ImageMappingManager.SetUserId(_localDataManager.AccountId);
                });
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Load failed and successful reports failed: {ex}");
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        /// <param name="selectedExamDataIds">待上传检查数据</param>
        /// <param name="reportInfo">上传报告信息</param>
        public void Upload(List<string> selectedExamDataIds, ReportInfo reportInfo)
        {
            // Every report sent through here is marked as a remote report, including retries,
            // which pass their stored ReportInfo back in.
            reportInfo.ReportType = ReportType.RemoteReport;

            // Starts in the failed state, so the copy stored below reads as failed until an
            // attempt in AddReportToServer succeeds and stores the success state.
            var uploadReport = new UploadInfo
            {
                ReportInfo = reportInfo,
                TerminalDataIds = selectedExamDataIds,
                UploadState = UploadState.ReportUploadFailed
            };

            // 本地存储报告临时信息
            _localDataManager.Store(uploadReport);

            // 提交队列
            _sequenceExecutor.Add(AddReportToServer, uploadReport);
        }

        /// <summary>
        /// 获取某一条数据
        /// </summary>
        /// <param name="recordId">报告Id</param>
        /// <returns></returns>
        public UploadInfo GetUploadInfoByRecordId(string recordId)
        {
            // Searches only the in-memory pool, so it returns null for a record id with no entry,
            // including before InitializeReports has loaded it.
            return Entities.FirstOrDefault(e => e.ReportInfo.RecordId == recordId);
        }

        /// <summary>
        /// 添加本地和云端报告
        /// </summary>
        /// <param name="uploadInfo">报告上传信息</param>
        /// <returns>是否成功</returns>
        private bool AddReportToServer(UploadInfo uploadInfo)
        {
            string recordId = uploadInfo.ReportInfo.RecordId;
            try
            {
                // State goes to uploading first. Every later path sets success or failed, and the
                // finally block then puts the item into Entities.
                OnUploadStateChanged(uploadInfo, UploadState.ReportUploading);

                // Exam images are collected only when terminal data was selected; with an empty
                // list the report is sent with the images it already holds.
                if (uploadInfo.TerminalDataIds.Any())
                {
                    // 获取检查数据
                    var examDatas = _cloudClientManager.Lorvizo.GetExamDatas(recordId);
                    var imageInfos = LocalImageCreator.Instance.GetRemoteImages(uploadInfo, examDatas);
                    // Finding no images for the selected data counts as a failed upload; the
                    // method still returns true and the finally block still runs.
                    if (!imageInfos.Any())
                    {
                        OnUploadStateChanged(uploadInfo, UploadState.ReportUploadFailed);
                        return true;
                    }

                    // An image with the same Name replaces the existing one, so running an upload
                    // again does not duplicate images.
                    foreach (var image in imageInfos)
                    {
                        var deletedItem = uploadInfo.ReportInfo.Images.FirstOrDefault(i => i.Name == image.Name);
                        if (deletedItem != null)
                        {
                            uploadInfo.ReportInfo.Images.Remove(deletedItem);
                        }

                        uploadInfo.ReportInfo.Images.Add(image);
                    }
                }

                if (uploadInfo.ReportInfo.Images != null)
                {
                    // 文件存储 Token 替换
                    StoreReportImages(uploadInfo.ReportInfo);
                }
                //云端报告
                bool result = !string.IsNullOrEmpty(_cloudClientManager.Report.GetReports(recordId).Any(q => q.CreateUserId == _localDataManager.AccountId)
                    ? _cloudClientManager.Report.UpdateReport(recordId, uploadInfo.ReportInfo)
                    : _cloudClientManager.Report.AddReport(recordId, uploadInfo.ReportInfo));

                // result is true when the call returned a non-empty string. The call is
                // UpdateReport when the record already has a cloud report created by the current
                // account, and AddReport otherwise.
                if (result)
                {
                    // 添加到报告管理界面报告集合
                    OnUploadCollectionChanged(new List<UploadInfo> { uploadInfo }, null);

                    OnUploadStateChanged(uploadInfo, UploadState.ReportUploadSuccess);
                    uploadInfo.UploadState = UploadState.ReportUploadSuccess;

                    // The stored copy is deleted by record id and stored again, so local storage
                    // holds the success state instead of the failed state written by Upload.
                    _localDataManager.Delete<UploadInfo>(uploadInfo.ReportInfo.RecordId);
                    _localDataManager.Store(uploadInfo);

                    // 清除临时原始报告
                    _reportEditor.CleanReportCache(uploadInfo.ReportInfo.RecordId);

                    // 保存上传过图片的原始转换Token值
                    ImageMappingManager.Save();
                }
                else
                {
                    OnUploadStateChanged(uploadInfo, UploadState.ReportUploadFailed);
                    uploadInfo.UploadState = UploadState.ReportUploadFailed;
                }

                // Returns true on every path, including the failure branches and the catch below.
                return true;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Add Report To Executor failed: {exception}");
                OnUploadStateChanged(uploadInfo, UploadState.ReportUploadFailed);
                return true;
            }
            finally
            {
                // Runs after success, failure and exceptions alike, so Entities ends up holding
                // this UploadInfo for the record.
                StoreReport(uploadInfo);

                // Finishing the exam record is opt-in through the AutoFinishRecord setting, read
                // with a default of false, and follows only a successful upload. Finish is async
                // void, so it is not awaited and its work continues after this method returns.
                if (uploadInfo.UploadState == UploadState.ReportUploadSuccess
                    && _systemManager.GetValue<bool>("AutoFinishRecord", false))
                {
                    Finish(new List<UploadInfo> { uploadInfo });
                }
            }
        }

        /// <summary>
        /// 上传业务报告中所有的图片，并以Token替换
        /// </summary>
        /// <param name="reportInfo">报告</param>
        private void StoreReportImages(ReportInfo reportInfo)
        {
            // Each image name is replaced by a server token. A name already in ImageTokenMapping
            // reuses its token without uploading again; otherwise the bytes are sent through
            // StoreFile and a new mapping from the original name is added. Images with neither
            // bytes nor a mapping keep their name. The mapping is saved by
            // ImageMappingManager.Save only in the success branch of AddReportToServer.
            var fileMapping = ImageMappingManager.ImageMapping;
            foreach (var reportInfoImage in reportInfo.Images)
            {
                var mappingToken = fileMapping.ImageTokenMapping.FirstOrDefault(m => m.ImageName == reportInfoImage.Name);
                if (mappingToken != null)
                {
                    reportInfoImage.Name = mappingToken.Token;
                }
                else if (reportInfoImage.ImageBuffer?.GetBytes() != null)
                {
                    var token = _cloudClientManager.Report.StoreFile(reportInfoImage.ImageBuffer.GetBytes());
                    var tokens = token.Split('/');
                    // A token with exactly two slash-separated parts keeps the part after the
                    // slash, so "a/b" becomes "b"; a token with no slash, or with more than one,
                    // is used whole.
                    var pureToken = tokens.Length == 2 ? tokens[1] : token;
                    fileMapping.ImageTokenMapping.Add(new ImageTokenMapping(reportInfoImage.Name, pureToken));
                    reportInfoImage.Name = pureToken;
                }
            }
        }

        /// <summary>
        /// 保存报告
        /// </summary>
        /// <param name="uploadInfo"></param>
        private void StoreReport(UploadInfo uploadInfo)
        {
            // 覆盖已存在该报告上传信息
            var deletedItem = Entities.FirstOrDefault(e => e.ReportInfo.RecordId == uploadInfo.ReportInfo.RecordId);
            if (deletedItem != null)
            {
                Entities.Remove(deletedItem);
            }

            // Removing any entry with the same record id before adding keeps one entry per record,
            // holding the newest UploadInfo object.
            Entities.Add(uploadInfo);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        /// <param name="uploadInfoes">待操作的报告</param>
        public void Delete(IEnumerable<UploadInfo> uploadInfoes)
        {
            foreach (var uploadInfo in uploadInfoes)
            {
                try
                {
                    // The lookup is by record id. The pooled entry found here is what leaves
                    // Entities, while local storage and listeners receive the passed-in object.
                    UploadInfo ret = Entities.FirstOrDefault(q => q.ReportInfo.RecordId == uploadInfo.ReportInfo.RecordId);
                    if (ret == null)
                    {
                        return;
                    }

                    // Local storage is deleted first, then listeners are told, then the pool entry
                    // is removed; an exception for one item is logged by the catch below.
                    _localDataManager.Delete<UploadInfo>(uploadInfo);
                    OnUploadCollectionChanged(null, new List<UploadInfo> { uploadInfo });
                    Entities.Remove(ret);
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError($"Delete report for upload with terminal record id {uploadInfo.ReportInfo.RecordId} failed: {exception}");
                }
            }
        }

        /// <summary>
        /// 完成检查（崩溃键）
        /// </summary>
        /// <param name="uploadInfoes">待操作检查</param>
        private async void Finish(IEnumerable<UploadInfo> uploadInfoes)
        {
            // Each record is finished in turn inside its own try, so a failure is logged and the
            // remaining records are still attempted; ToList fixes the sequence before the awaits
            // start.
            var examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();

            foreach (var uploadInfo in uploadInfoes.ToList())
            {
                try
                {
                    //点击上传报告后，直接完成检查
                    await examRecordManager.FinishRecordAsync(uploadInfo.ReportInfo.RecordId);
                }
                catch (Exception exception)
                {
                    Logger.WriteLineError($"Finished {uploadInfo.ReportInfo.RecordId} record failed: {exception}");
                }
            }
        }

        /// <summary>
        /// 重试上传
        /// </summary>
        /// <param name="uploadInfoes"></param>
        public void Retry(IEnumerable<UploadInfo> uploadInfoes)
        {
            // RetryOne is async void and not awaited, so the checks for several reports run
            // concurrently and this method returns before they finish.
            foreach (var item in uploadInfoes)
            {
                RetryOne(item);
            }
        }

        /// <summary>
        /// 重试单个上传
        /// </summary>
        /// <param name="uploadInfo"></param>
        private async void RetryOne(UploadInfo uploadInfo)
        {
            //刷新上次失败报告
            OnUploadCollectionChanged(null, new List<UploadInfo> { uploadInfo });

            // The item is first announced as removed from the collection; a later successful
            // upload announces it as added again.
            bool isFinished = false;

            try
            {
                // A record that is already finished is marked failed and not queued again.
                isFinished = await this._cloudClientManager.Lorvizo.CheckRecordFinishedOrNotAsync(uploadInfo.ReportInfo.RecordId);
                if (isFinished)
                {
                    this.OnUploadStateChanged(uploadInfo, UploadState.ReportUploadFailed);
                }
                return;
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Retry upload report with terminal record id {uploadInfo.ReportInfo.RecordId} failed: {exception}");
                return;
            }
            finally
            {
                // Runs after both returns. When the record is not finished, or the check threw and
                // isFinished stayed false, the stored terminal data ids and ReportInfo go back
                // through Upload into the queue.
                if (!isFinished)
                {
                    this.Upload(uploadInfo.TerminalDataIds, uploadInfo.ReportInfo);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// 报告状态更改
        /// </summary>
        /// <param name="uploadInfo">报告上传信息</param>
        /// <param name="uploadState">报告状态</param>
        private void OnUploadStateChanged(UploadInfo uploadInfo, UploadState uploadState)
        {
            // The state is written onto the UploadInfo before listeners run, so handlers see the
            // new value.
            uploadInfo.UploadState = uploadState;
            UploadStateChanged?.Invoke(this, new UploadStateChangedEventArgs(uploadInfo));
        }

        /// <summary>
        /// 报告上传集合（本地）更改
        /// </summary>
        /// <param name="addItems">新增项</param>
        /// <param name="removeItems">移除项</param>
        private void OnUploadCollectionChanged(IEnumerable<UploadInfo> addItems, IEnumerable<UploadInfo> removeItems)
        {
            // removeItems is passed before addItems to CollectionChangedArgs; callers pass null
            // for the side they do not use.
            UploadCollectionChanged?.Invoke(this, new CollectionChangedArgs<UploadInfo>(removeItems, addItems));
        }

        #endregion

        /// <summary>
        /// 关闭队列
        /// </summary>
        public void Close()
        {
            // Dispose leaves the queue alone, so this is the only call here that closes the
            // SequenceExecutor.
            _sequenceExecutor.Close();
        }

        public void Dispose()
        {
            // nothing to do
        }
    }
}
