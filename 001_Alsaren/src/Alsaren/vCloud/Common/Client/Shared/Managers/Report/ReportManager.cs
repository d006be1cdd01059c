/*
 * Keeps an observable list of the reports that belong to the currently selected exam record, and
 * prepares the report editor and report images for that record. When the selected record changes,
 * a background task rebuilds the list from the server's reports, marked remote, followed by the
 * locally stored ones, marked local; a version counter drops the results of a fetch that a newer
 * one has overtaken. Reports saved by the shared ReportEditor and changes to the ReportUploader's
 * queue are merged into the same list, but only for the selected record. Every change to the list
 * is raised again as ReportInfosCollectionChanged. Images missing from a report are filled from
 * the local store or fetched from the cloud report service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.IUS.Common.IO;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Controls;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Report.DataSource;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Report
{
    using ImageInfo = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ImageInfo;

    /// <summary>
    /// 报告管理类，提供报告编辑的简易功能
    /// </summary>
    public class ReportManager : ClientManager, IReportManager, ILoadDataBeforeShowMainPageManager, ICacheManager
    {
        /// <summary>
        /// Raised with this manager as sender whenever _reportInfos changes, whether by a fetch, a
        /// save, an upload change, a deletion or a cache clear.
        /// </summary>
        public event EventHandler<CollectionChangedArgs<ReportInfo>> ReportInfosCollectionChanged;
        private readonly IvCloudClientManager _cloudClientManager;
        private readonly ILocalDataManager _localDataManager;

        /// <summary>
        /// Holds only the reports of the selected exam record; it is emptied whenever no record is
        /// selected.
        /// </summary>
        private readonly NotificationList<ReportInfo> _reportInfos;
        /// <summary>
        /// Serializes the clear-and-refill of _reportInfos done by GetReortInfosAsync and the clear
        /// done when no record is selected.
        /// </summary>
        private readonly object _reportInfosLock = new object();
        /// <summary>
        /// Raised by one on each fetch, so that a fetch which finishes after a newer one has
        /// started discards its result instead of overwriting newer data.
        /// </summary>
        private int _fetchVersion;
        private readonly IExamRecordManager _examRecordManager;
        private readonly IExamDataManager _examDataManager;
        private readonly ILocalExamImageManager _localExamImageManager;
        private readonly ISystemManager _systemManager;
        private readonly ReportEditor _reportEditor;
        private ReportUploader _reportUploader;

        public IEnumerable<ReportInfo> ReportInfos => _reportInfos;

        public ReportUploader ReportUploader => _reportUploader;

        public ReportManager()
        {
            // The managers are resolved at construction, so they must already be registered with
            // AppManager; the subscription to _examRecordManager below depends on it being
            // present.
            _cloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _localExamImageManager = AppManager.Instance.GetManager<ILocalExamImageManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();

            _reportEditor = new ReportEditor();
            // The uploader is built on the same editor instance, so reports saved by the editor
            // and reports queued for upload both reach UpdateReportInfos through the handlers
            // subscribed below.
            _reportUploader = new ReportUploader(_reportEditor);

            _reportInfos = new NotificationList<ReportInfo>(CollectionChangedCallback, 4);

            _examRecordManager.SelectedExamRecordChanged += OnSelectedExamRecordChanged;
            this.ReportUploader.UploadCollectionChanged += OnUploadCollectionChanged;
            _reportEditor.SavedCollectionChanged += OnSavedCollectionChanged;
        }

        private void OnSavedCollectionChanged(object sender, CollectionChangedArgs<Managers.Interfaces.Data.Report.ReportInfo> e)
        {
            UpdateReportInfos(e.AddedItems, e.RemovedItems);
        }

        private void OnUploadCollectionChanged(object sender, CollectionChangedArgs<UploadInfo> e)
        {
            // Upload entries are reduced to their ReportInfo so that saves and uploads share one
            // merge path; a null side stays null and is skipped there.
            UpdateReportInfos(e.AddedItems?.Select(i => i.ReportInfo), e.RemovedItems?.Select(i => i.ReportInfo));
        }

        private void UpdateReportInfos(IEnumerable<ReportInfo> addedItems, IEnumerable<ReportInfo> removedItems)
        {
            // Changes that arrive while no record is selected are ignored; the next selection
            // rebuilds the list anyway.
            if (_examRecordManager.SelectedExamRecord == null)
            {
                return;
            }
            if (removedItems != null)
            {
                // Changes for records other than the selected one are dropped.
                foreach (ReportInfo item in removedItems.Where(i => i.RecordId == _examRecordManager.SelectedExamRecord.Id))
                {
                    // Removal matches on Id plus the creation time down to the millisecond, so two
                    // reports with the same Id but different creation times are treated as
                    // different reports. Ticks below a millisecond are not compared.
                    ReportInfo localReportInfo = _reportInfos.FirstOrDefault(r =>
                        r.Id == item.Id &&
                        r.CreateTime.Date == item.CreateTime.Date &&
                        r.CreateTime.Hour == item.CreateTime.Hour &&
                        r.CreateTime.Minute == item.CreateTime.Minute &&
                        r.CreateTime.Second == item.CreateTime.Second &&
                        r.CreateTime.Millisecond == item.CreateTime.Millisecond);
                    if (localReportInfo != null)
                    {
                        _reportInfos.Remove(localReportInfo);
                    }
                }
            }
            if (addedItems != null)
            {
                // An added remote report replaces the first remote report in the list created by
                // the current account, so that account keeps at most one such entry after each
                // add. A local item is appended without removing anything.
                foreach (ReportInfo item in addedItems.Where(i => i.RecordId == _examRecordManager.SelectedExamRecord.Id))
                {
                    //只有上传报告成功报告才会被先从服务器上读下来然后再添加进去
                    //只有服务器报告才作为RemoteReport处理，考虑编辑后没成功上传的过程
                    ReportInfo localReportInfo =
                        _reportInfos.FirstOrDefault(
                            r =>
                                r.ReportType == ReportType.RemoteReport &&
                                item.ReportType == ReportType.RemoteReport &&
                                r.CreateUserId == _localDataManager.AccountId);
                    if (localReportInfo != null)
                    {
                        _reportInfos.Remove(localReportInfo);
                    }
                    _reportInfos.Add(item);
                }
            }
        }

        private void OnSelectedExamRecordChanged(object sender, EventArgs eventArgs)
        {
            // The fetch runs on the thread pool so that whoever raises the selection change is not
            // held up by the server call.
            Task.Run(async () =>
            {
                await GetReortInfosAsync();
            });
        }

        private async Task GetReortInfosAsync()
        {
            // The version is taken before the selected record is read and before the await, so any
            // selection change during the server call bumps _fetchVersion and makes this fetch
            // obsolete.
            int version = Interlocked.Increment(ref _fetchVersion);
            ExamRecord selectedExamRecord = _examRecordManager.SelectedExamRecord;
            if (selectedExamRecord != null)
            {
                IEnumerable<ReportInfo> serverReportInfos = await GetServerReports(selectedExamRecord.Id);
                lock (_reportInfosLock)
                {
                    // Example: fetch 1 starts, then fetch 2 starts and _fetchVersion becomes 2; if
                    // fetch 1's server reply arrives later, 1 != 2 and it returns without touching
                    // the list.
                    if (version != Volatile.Read(ref _fetchVersion))
                    {
                        return;
                    }
                    // The clear and both AddRange calls are made inside the single
                    // LockOnCollectionChanged scope.
                    using (_reportInfos.LockOnCollectionChanged())
                    {
                        _reportInfos.Clear();
                        foreach (ReportInfo reportInfo in serverReportInfos)
                        {
                            // Server reports are marked remote here, because UpdateReportInfos
                            // relies on this flag to decide which entry an uploaded report
                            // replaces.
                            reportInfo.ReportType = ReportType.RemoteReport;
                        }
                        _reportInfos.AddRange(serverReportInfos);
                        // GetLocalReports默认值为ReportType.LocalReport
                        _reportInfos.AddRange(GetLocalReports(selectedExamRecord.Id));
                    }
                }
            }
            else
            {
                lock (_reportInfosLock) _reportInfos.Clear();
            }
        }

        /// <summary>
        ///     清除报告缓存
        /// </summary>
        /// <returns></returns>
        public Alsaren.vCloud.Report.Managers.SecondaryScreensReport CreateSecondaryScreensReport(Alsaren.vCloud.Report.Models.ReportInfo reportInfo)
        {
            // A null reportInfo yields null rather than a secondary-screen report.
            return reportInfo == null ? null : new Alsaren.vCloud.Report.Managers.SecondaryScreensReport(reportInfo);
        }

        public async Task CleanReportCache()
        {
            await Task.Run(() =>
            {
                // The selection is read inside the task, so the cache cleared is that of the
                // record selected when the task runs; with no selection nothing is cleared.
                ExamRecord selectedExamRecord = _examRecordManager.SelectedExamRecord;
                if (selectedExamRecord != null)
                {
                    _reportEditor.CleanReportCache(selectedExamRecord.Id);
                }
            });
        }

        /// <summary>
        ///     根据终端记录标识获得报告信息
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        public ReportInfo GetReportInfo(string terminalRecordId)
        {
            // The editor's cached report for the record wins; otherwise the report waiting in the
            // upload queue is used, and null is returned when neither exists.
            ReportInfo reportInfo = _reportEditor.GetReportCache(terminalRecordId);
            return reportInfo ?? this.ReportUploader.GetUploadInfoByRecordId(terminalRecordId)?.ReportInfo;
        }

        public async Task DownloadReportImagesAsync(ReportInfo reportInfo)
        {
            // Only images without bytes are processed, so calling this again after a full download
            // does nothing.
            IEnumerable<ImageInfo> remoteImageInfos = reportInfo.Images.Where(i => i.ImageBuffer == null);
            foreach (ImageInfo imageInfo in remoteImageInfos)
            {
                // Local lookup key is "RecordId|dataId", with the image name used when there is no
                // exam data id; for example record "R1" with an empty ExamDataId and name "a.jpg"
                // gives "R1|a.jpg".
                string dataId = string.IsNullOrEmpty(imageInfo.ExamDataId) ? imageInfo.Name : imageInfo.ExamDataId;
                Managers.Interfaces.Data.RemoteImage localRemoteImage = _localDataManager.Get<RemoteImage>($"{reportInfo.RecordId}|{dataId}");
                if (localRemoteImage == null)
                {
                    byte[] imageBytes = await _cloudClientManager.Report.GetFileAsync(imageInfo.Name);
                    // An image the service does not return is skipped and keeps a null buffer, so
                    // a later call tries it again.
                    if (imageBytes == null) continue;
                    imageInfo.ImageBuffer = new ByteBuffer(imageBytes);
                    localRemoteImage = new RemoteImage
                    {
                        TerminalDataId = imageInfo.ExamDataId,
                        TerminalRecordId = reportInfo.RecordId,
                        ImageBytes = imageBytes
                    };
                    // Downloaded bytes are stored locally, so the next call for the same image is
                    // served from the store without a network call.
                    _localDataManager.Store(localRemoteImage);
                }
                else
                {
                    imageInfo.ImageBuffer = new ByteBuffer(localRemoteImage.ImageBytes);
                }
            }
        }

        /// <summary>
        /// Same lookup as DownloadReportImagesAsync but blocking, and bytes fetched from the
        /// service are only attached to the image, not stored locally.
        /// </summary>
        public void DownloadReportImages(ReportInfo reportInfo)
        {
            IEnumerable<ImageInfo> remoteImageInfos = reportInfo.Images.Where(i => i.ImageBuffer == null);
            foreach (ImageInfo imageInfo in remoteImageInfos)
            {
                string dataId = string.IsNullOrEmpty(imageInfo.ExamDataId) ? imageInfo.Name : imageInfo.ExamDataId;
                Managers.Interfaces.Data.RemoteImage localRemoteImage = _localDataManager.Get<RemoteImage>($"{reportInfo.RecordId}|{dataId}");
                if (localRemoteImage == null)
                {
                    byte[] imageBytes = _cloudClientManager.Report.GetFile(imageInfo.Name);
                    if (imageBytes != null)
                    {
                        imageInfo.ImageBuffer = new ByteBuffer(imageBytes);
                    }
                }
                else
                {
                    imageInfo.ImageBuffer = new ByteBuffer(localRemoteImage.ImageBytes);
                }
            }
        }

        /// <summary>
        ///     初始化报告编辑器
        /// </summary>
        /// <param name="terminalRecordId"></param>
        /// <returns></returns>
        public async Task<ReportEditor> InitializeReportEditor(string terminalRecordId)
        {
            try
            {
                // The selected record and the exam data currently loaded are used when a record is
                // selected; terminalRecordId is then used only for the cache lookup and the local
                // images. With no selection, both are loaded by terminalRecordId.
                ExamRecord terminalRecord = _examRecordManager.SelectedExamRecord;
                IEnumerable<ExamData> examDatas = _examDataManager.ExamDatas;
                if (terminalRecord == null)
                {
                    terminalRecord = await _examRecordManager.GetExamRecordByIdAsync(terminalRecordId);
                    examDatas = await _examDataManager.GetExamDatasByExamRecordIdAsync(terminalRecordId);
                }

                string orgnizationDescription = terminalRecord.OrgnizationDescription;
                // A cached report for the record is edited if present; otherwise a new one is
                // created from the record and its exam data.
                ReportInfo localReportInfo = _reportEditor.GetReportCache(terminalRecordId) ??
                                                        CreateReportInfo(terminalRecord, examDatas);

                var reportData = new ReportData
                {
                    ExamDatas = examDatas,
                    ReportInfo = localReportInfo,
                    Images = GetImages(terminalRecordId, examDatas),
                };
                // Titles come from a data source built from the local store and the record's
                // organization description.
                var titlesDataSource = new TitlesDataSource(_localDataManager, orgnizationDescription);
                reportData.Titles = titlesDataSource.Sources;
                _reportEditor.OnInitialize(reportData);
                return _reportEditor;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Initialize report error {ex}");
                return _reportEditor;
            }
        }

        public async Task<IEnumerable<ReportInfo>> GetServerReports(string terminalRecordId)
        {
            return await _cloudClientManager.Report.GetReportsAsync(terminalRecordId);
        }


        /// <summary>
        ///     清除终端记录的报告信息
        /// </summary>
        /// <param name="terminalRecordId"></param>
        public void DeleteLocalReports(string terminalRecordId)
        {
            // Removes every stored report of the record; _reportInfos is not touched, so the list
            // keeps showing them until the next fetch.
            Expression<Func<ReportInfo, bool>> predicate = m => m.RecordId == terminalRecordId;
            _localDataManager.Delete(predicate);
        }

        /// <summary>
        ///     清除上传报告信息
        /// </summary>
        /// <param name="terminalRecordId"></param>
        public void DeleteUploadInfo(string terminalRecordId)
        {
            _localDataManager.Delete<UploadInfo>(terminalRecordId);
        }

        /// <summary>
        ///     删除本地报告
        /// </summary>
        /// <param name="reportInfo"></param>
        public void DeleteLocalReport(ReportInfo reportInfo)
        {
            // Removes the report both from the local store and from _reportInfos, so listeners of
            // ReportInfosCollectionChanged see the removal.
            _localDataManager.Delete(reportInfo);
            _reportInfos.Remove(reportInfo);
        }

        public string GetReportUrl()
        {
            return _cloudClientManager.Report.GetReportUrl();
        }

        private IEnumerable<ReportInfo> GetLocalReports(string terminalRecordId)
        {
            Expression<Func<ReportInfo, bool>> predicate = m => m.RecordId == terminalRecordId;
            IEnumerable<ReportInfo> reportInfos = _localDataManager.GetMany(predicate);
            foreach (ReportInfo reportInfo in reportInfos)
            {
                // Each stored report is marked local before being returned, whatever type it was
                // saved with.
                reportInfo.ReportType = ReportType.LocalReport;
            }
            return reportInfos;
        }

        #region CreateReportInfo

        /// <summary>
        ///     创建ReportInfo实例
        /// </summary>
        /// <param name="examRecord"></param>
        /// <param name="examDatas"></param>
        private ReportInfo CreateReportInfo(ExamRecord examRecord, IEnumerable<ExamData> examDatas)
        {
            var retReportInfo = new ReportInfo();
            // With a null record an empty ReportInfo is returned, with none of the fields below
            // filled.
            if (examRecord != null)
            {
                retReportInfo.CreateTime = DateTime.Now;
                retReportInfo.UpdateTime = DateTime.Now;
                retReportInfo.AccessionNumber = examRecord.AccessionNumber;
                retReportInfo.ExamId = examRecord.ExamId;
                retReportInfo.TerminalName = examRecord.TerminalDescription;
                retReportInfo.ExamDate = examRecord.CreateTime;
                retReportInfo.RecordId = examRecord.Id;
                retReportInfo.CreateUserId = _localDataManager.AccountId;

                // The template is taken from the "DefaultReportTemplate" system parameter when
                // present; otherwise it is left as the new instance's default.
                StringParameter defaultReportTemplate = _systemManager.GetParameter<StringParameter>("DefaultReportTemplate");
                if (defaultReportTemplate != null)
                {
                    retReportInfo.Template = defaultReportTemplate.Value;
                }

                // Patient data comes from the first exam data; a clone is stored so that edits to
                // the report do not change the exam data's PatientInfo.
                PatientInfo patientInfo = examDatas.Select(q => q.PatientInfo).FirstOrDefault();
                if (patientInfo == null)
                {
                    retReportInfo.PatientInfo = new PatientInfo();
                }
                else
                {
                    retReportInfo.PatientInfo = patientInfo.Clone();
                    if (patientInfo.Birthday != null)
                    {
                        // Age counts full years, e.g. born December 2000 gives 23 until its
                        // birthday in December 2024, and a future birth year is clamped to 0.
                        int age = DateTime.Now.Year - patientInfo.Birthday.Value.Year;
                        // Today minus age years is the latest birth date that has already reached
                        // that age; a later birth date means this year's birthday is still to
                        // come.
                        if (patientInfo.Birthday.Value.Date > DateTime.Today.AddYears(-age))
                        {
                            age--;
                        }
                        retReportInfo.Age = age > 0 ? age : 0;
                    }
                }
            }
            return retReportInfo;
        }

        /// <summary>
        /// Builds remote images from the exam data first, then appends the locally captured images,
        /// so remote images always come first in the list.
        /// </summary>
        private IEnumerable<ImageInfo> GetImages(string examRecordId, IEnumerable<ExamData> examDatas)
        {
            var imageInfos = new List<ImageInfo>();
            foreach (ExamData examData in examDatas)
            {
                var remoteImageInfo = new ImageInfo
                {
                    Name = examData.PreviewFileToken.FileName,
                    Type = ImageType.Remote
                };
                // Remote images without preview bytes keep a null buffer; DownloadReportImages and
                // DownloadReportImagesAsync fill exactly these later.
                if (examData.PreviewImageBytes != null)
                {
                    remoteImageInfo.ImageBuffer = new ByteBuffer(examData.PreviewImageBytes);
                }
                imageInfos.Add(remoteImageInfo);
            }
            IEnumerable<LocalExamImage> localExamImages = _localExamImageManager.GetLocalExamImageByExamRecordId(examRecordId);
            foreach (LocalExamImage examImage in localExamImages)
            {
                var type = examImage.GetType();
                var localImageInfo = new ImageInfo
                {
                    ImageBuffer = new ByteBuffer(examImage.ImageBytes),
                    Name = examImage.Id,
                    Type = ImageType.Local,
                };
                // The exact runtime type is compared, so only WorkSheetImage and ObGraphImage
                // themselves change the type; any other LocalExamImage stays Local.
                if (type == typeof(WorkSheetImage))
                {
                    localImageInfo.Type = ImageType.WorkSheet;
                }
                else if (type == typeof(ObGraphImage))
                {
                    localImageInfo.Type = ImageType.Ob;
                }
                imageInfos.Add(localImageInfo);
            }

            return imageInfos;
        }

        #endregion

        /// <summary>
        /// Passed to NotificationList at construction; forwards its change arguments unchanged with
        /// this manager as sender.
        /// </summary>
        private void CollectionChangedCallback(object sender,
            CollectionChangedArgs<ReportInfo> collectionChangedArgs)
        {
            ReportInfosCollectionChanged?.Invoke(this, collectionChangedArgs);
        }

        //释放非托管资源
        protected override void OnDisposeUnManagedResource()
        {
            // Unsubscribing stops the record manager, uploader and editor from calling back into
            // this instance after disposal; the uploader is disposed last, after its handler is
            // removed.
            _examRecordManager.SelectedExamRecordChanged -= OnSelectedExamRecordChanged;
            this.ReportUploader.UploadCollectionChanged -= OnUploadCollectionChanged;
            _reportEditor.SavedCollectionChanged -= OnSavedCollectionChanged;
            this.ReportUploader.Dispose();
        }

        public void ClearCache()
        {
            // Empties only the in-memory list; stored and cached reports remain.
            _reportInfos.Clear();
        }

        public void LoadDataBeforeShowMainPage()
        {
            // Prepares the uploader's reports before the main page is shown.
            _reportUploader?.InitializeReports();
        }
    }
}
