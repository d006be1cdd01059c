/*
 * Keeps an in-memory list of exam records that the remote client fills page by page through one
 * shared filter. Every record fetched from the server is also stored locally. When the server call
 * throws, the same filter is run against local storage instead. Lookups by id try the in-memory
 * list, then local storage, then the server. GetLatestExamRecordsAsync and
 * GetMoreExamReocordsAsync(int) both write StartIndex on _examRecordFilter, so each call
 * overwrites the paging position the other left behind. Finishing a record, changing the selection
 * and completing a fresh search each raise their own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Models.Filters;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo
{
    internal class ExamRecordManager : ClientManager, IExamRecordManager
    {
        private readonly ILocalDataManager _localDataManager;
        private readonly IvCloudClientManager _vCloudClientManager;
        /// <summary>
        /// Backing list behind ExamRecords; AsReadOnly wraps this same list, so every Clear and
        /// AddRange here is visible through ExamRecords.
        /// </summary>
        private readonly List<ExamRecord> _examRecords; 

        /// <summary>
        /// Set only by OnSearchExamRecordsDone and never cleared afterwards, so it records whether
        /// a first full search has completed.
        /// </summary>
        private bool _examRecordsloaded;
        private ExamRecord _selectedExamRecord;
        /// <summary>
        /// Shared by the paging methods, which change its StartIndex in place before each load.
        /// </summary>
        private readonly IExamRecordFilter _examRecordFilter = new ExamRecordFilter();

        public event EventHandler SearchExamRecordsDone;
        public event EventHandler SelectedExamRecordChanged;
        public event EventHandler<ExamRecordFinishedArgs> ExamRecordFinished;
        public event EventHandler OnGotoReportListHandler;

        public event EventHandler OnIfShowQCScoreCommandChangedHandler;


        public event EventHandler OnChangeQCScoreCommandDiscriptionHandler;


        public string ExamRecordIdOfChat { get; set; }


        public ExamRecord examRecordOfChat { get; set; }


        public bool IfFromRemoteDiagnosis { get; set; }

        public ExamRecord SelectedExamRecord
        {
            get
            {
                return _selectedExamRecord;
            }
            set
            {
                // Uses the != operator, so assigning the record that is already selected neither
                // logs nor raises SelectedExamRecordChanged.
                if (_selectedExamRecord != value)
                {
                    _selectedExamRecord = value;
                    OnSelectedExamRecordChanged();
                }
            }
        }

        /// <summary>
        /// 指示是否已经加过已完成的检测记录
        /// </summary>
        public bool ExamRecordsLoaded  => _examRecordsloaded;

        public IExamRecordFilter ExamRecordFilter => _examRecordFilter;

        public IReadOnlyList<ExamRecord> ExamRecords { get; }

        public ExamRecordManager()
        {
            _examRecords = new List<ExamRecord>();
            ExamRecords = _examRecords.AsReadOnly();
            _vCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
        }
        public async Task GetLatestExamRecordsAsync(bool force = true)
        {
            // With force false the list is loaded only until the first search completes; the
            // default of true reloads every time.
            if (force || !_examRecordsloaded)
            {
                _examRecordFilter.StartIndex = 0;
                var content = await LoadExamRecordsAsync(_examRecordFilter);
                // Clearing after the await replaces the whole list with the first page, and this
                // also happens when the page came from the local fallback.
                _examRecords.Clear();
                if (content.Count > 0)
                {
                    _examRecords.AddRange(content);
                }
                OnSearchExamRecordsDone();
            }
        }

        public async Task GetMoreExamReocordsAsync(int startIndex)
        {
            // Appends the next page without raising SearchExamRecordsDone; for example, startIndex
            // 20 adds the records after the first 20 to the end of the list.
            _examRecordFilter.StartIndex = startIndex;
            var content = await LoadExamRecordsAsync(_examRecordFilter);
            if (content.Count > 0)
            {
                _examRecords.AddRange(content);
            }
        }
        public async Task GetMoreExamReocordsAsync(IExamRecordFilter filter)
        {
            // Uses the caller's filter exactly as given, so its StartIndex decides the page, and
            // the shared filter is left untouched.
            var content = await LoadExamRecordsAsync(filter);
            if (content.Count > 0)
            {
                _examRecords.AddRange(content);
            }
        }
        public async Task FinishRecordAsync(string examRecordId)
        {
            // If the server call throws, the exception propagates, and no local reports are
            // deleted and no event is raised.
            await _vCloudClientManager.Lorvizo.FinishExamRecordAsync(examRecordId);
            var reportManager = AppManager.Instance.GetManager<IReportManager>();
            // The setting defaults to false, so local reports and their upload info are removed
            // unless the setting is explicitly true.
            if (!AppManager.Instance.GetManager<ISystemManager>().GetValue<bool>("RetainLocalReportsAfterFinishRecord", false))
            {
                reportManager.DeleteLocalReports(examRecordId);
                reportManager.DeleteUploadInfo(examRecordId);
            }

            ExamRecordFinished?.Invoke(this, new ExamRecordFinishedArgs(examRecordId));
        }

        public async Task RecoverFinishedRecordAsync(string examRecordId)
        {
            await _vCloudClientManager.Lorvizo.RecoverFinishedExamRecordAsync(examRecordId);
        }

        public ExamRecord GetExamRecordById(string examRecordId)
        {
            // Lookup order is the cached list, then local storage, then a blocking server request.
            // GetExamRecordByIdAsync follows the same order but awaits the server.
            var result = ExamRecords.FirstOrDefault(m => m.Id == examRecordId);

            // 本地已完成的检查记录没有缓存到ExamRecords中
            if (result == null)
            {
                result = _localDataManager.Get<ExamRecord>(examRecordId);
            }
            
            if (result == null)
            {
                result = _vCloudClientManager.Lorvizo.GetExamRecord(examRecordId);
            }

            return result;
        }

        public async Task<ExamRecord> GetExamRecordByIdAsync(string examRecordId)
        {
            var result = ExamRecords.FirstOrDefault(m => m.Id == examRecordId);
         
            // 本地已完成的检查记录没有缓存到ExamRecords中
            if (result == null)
            {
                result = _localDataManager.Get<ExamRecord>(examRecordId);
            }

            if (result == null)
            {
                result = await _vCloudClientManager.Lorvizo.GetExamRecordAsync(examRecordId);
            }

            return result;
        }

        public async Task<IEnumerable<ExamRecord>> GetExamRecordsAsync(IExamRecordFilter filter)
        {
            // Resets the caller's filter to the first page and returns the result without touching
            // the cached list or the loaded flag.
            filter.StartIndex = 0;
            return await LoadExamRecordsAsync(filter);
        }

        private async Task<IList<ExamRecord>> LoadExamRecordsAsync(IExamRecordFilter filter)
        {
            IList<ExamRecord> result = new List<ExamRecord>();
            // Separates a successful call that returned nothing from a failed call: an empty
            // server result is returned as is and does not trigger the local fallback.
            bool sucessGetFromServer = false;
            try
            {
                result = (await _vCloudClientManager.Lorvizo.GetExamRecordsAsync(filter)).ToList();
                sucessGetFromServer = true;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"get exam records exception: {ex}");
            }

            if (sucessGetFromServer)
            {
                if (result.Count > 0)
                {
                    foreach (var item in result)
                    {
                        // Each fetched record is written to local storage so that GetDataFromLocal
                        // and the id lookups can find it after a later server failure.
                        _localDataManager.Store(item);
                    }
                }
            }
            else
            {
                AppManager.Instance.GetManager<IUIManager>().ShowHintMessage("FailedToGetExamRecordFromServer");
                // The fallback ignores StartIndex, so it returns the whole matching local set on
                // every page request.
                result = GetDataFromLocal(filter);
            }
            return result;
        }

        private IList<ExamRecord> GetDataFromLocal(IExamRecordFilter examRecordFilter)
        {
            var assignToMe = examRecordFilter.AssignedToMe;
            var keyword = examRecordFilter.Keyword;
            var organDescs = examRecordFilter.OrganizationDescriptions;
            var terminalDescs = examRecordFilter.TerminalDescriptions;
            // Every branch filters on CreateTime between StartTime and EndTime, inclusive at both
            // ends. AssignedToMe adds a match of ExpertId against the local account id.
            if (string.IsNullOrEmpty(keyword))
            {
                if (assignToMe)
                {
                    // Without a keyword, a record qualifies when either its organization
                    // description or its terminal description is in the filter's lists.
                    return _localDataManager.GetMany<ExamRecord>(
                        x =>
                            x.CreateTime >= examRecordFilter.StartTime && x.CreateTime <= examRecordFilter.EndTime && x.ExpertId == _localDataManager.AccountId &&
                            (organDescs.Contains(x.OrgnizationDescription) || terminalDescs.Contains(x.TerminalDescription))).ToList();
                }
                else
                {
                    return _localDataManager.GetMany<ExamRecord>(
                        x =>
                            x.CreateTime >= examRecordFilter.StartTime  && x.CreateTime <= examRecordFilter.EndTime && 
                            (organDescs.Contains(x.OrgnizationDescription) || terminalDescs.Contains(x.TerminalDescription))).ToList();
                }
            }

            if (assignToMe)
            {
                // With a keyword, the patient id, first name or last name must contain it, and
                // both the organization and the terminal descriptions must be listed.
                return _localDataManager.GetMany<ExamRecord>(
                        x =>
                            x.CreateTime >= examRecordFilter.StartTime && x.CreateTime <= examRecordFilter.EndTime &&
                            x.ExpertId == _localDataManager.AccountId &&
                            (x.PatientId.Contains(keyword) || x.PatientFirstName.Contains(keyword) ||
                             x.PatientLastName.Contains(keyword)) && organDescs.Contains(x.OrgnizationDescription) &&  terminalDescs.Contains(x.TerminalDescription)).ToList();
            }

            return _localDataManager.GetMany<ExamRecord>(
                        x =>
                            x.CreateTime >= examRecordFilter.StartTime && x.CreateTime <= examRecordFilter.EndTime &&
                            (x.PatientId.Contains(keyword) || x.PatientFirstName.Contains(keyword) ||
                             x.PatientLastName.Contains(keyword)) && organDescs.Contains(x.OrgnizationDescription) && terminalDescs.Contains(x.TerminalDescription)).ToList();
        }

        protected override void OnDisposeManagedResource()
        {
        }

        protected virtual void OnSearchExamRecordsDone()
        {
            // The flag is set before the event is raised, so handlers already see
            // ExamRecordsLoaded as true.
            _examRecordsloaded = true;
            SearchExamRecordsDone?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSelectedExamRecordChanged()
        {
            Logger.WriteLineInfo($"ExamRecord with PatientId:{SelectedExamRecord?.PatientId}, PatientName: {SelectedExamRecord?.PatientName} CreateTime: {SelectedExamRecord?.CreateTime} is selected");
            SelectedExamRecordChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ClearCache()
        {
            // Only the list is emptied; ExamRecordsLoaded keeps its value, so
            // GetLatestExamRecordsAsync(false) will not reload afterwards.
            _examRecords.Clear();
        }
    }

    /// <summary>
    /// Carries the id of the record that FinishRecordAsync just closed to ExamRecordFinished
    /// handlers.
    /// </summary>
    internal class ExamRecordFinishedArgs : EventArgs
    {
        public ExamRecordFinishedArgs(string examRecordId)
        {
            ExamRecordId = examRecordId;
        }

        public string ExamRecordId { get; }
    }
}
