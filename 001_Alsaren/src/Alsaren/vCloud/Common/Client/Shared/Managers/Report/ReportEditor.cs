/*
 * Keeps locally stored reports for an exam record in sync with listeners and a per-record draft
 * file. Save stores a report as a local report, raises SavedCollectionChanged, then deletes that
 * record's draft cache. Delete removes the report held in ReportData and raises the same event.
 * SaveReportCache, GetReportCache and CleanReportCache all build the same path under the account
 * folder, so a draft lasts until the next save of that record. Delete relies on OnInitialize
 * having set the report data first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Local;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Report
{
    public class ReportEditor
    {
        private readonly ILocalDataManager _localDataManager;
        private ReportData _reportData;
        public event EventHandler<CollectionChangedArgs<ReportInfo>> SavedCollectionChanged;

        public ReportData ReportData
        {
            get { return _reportData; }
            // While _reportData is still null, assigning this property does nothing, so the first
            // value must come through OnInitialize.
            set
            {
                if (_reportData != null && !ReferenceEquals(_reportData, value))
                {
                    _reportData = value;
                }
            }
        }

        public ReportEditor()
        {
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
        }

        public void OnInitialize(ReportData reportData)
        {
            this._reportData = reportData;
        }

        public void Save(ReportInfo reportInfo)
        {
            var recordId = reportInfo.RecordId;
            // Matches the stored report with the same Id and a CreateTime equal down to the
            // millisecond, so 10:05:03.250 and 10:05:03.2504 on the same date count as equal.
            var originalReport = _localDataManager.GetMany<ReportInfo>(m => m.RecordId == recordId).FirstOrDefault(
                r => r.Id == reportInfo.Id &&
                     r.CreateTime.Date == reportInfo.CreateTime.Date
                     && r.CreateTime.Hour == reportInfo.CreateTime.Hour &&
                     r.CreateTime.Minute == reportInfo.CreateTime.Minute &&
                     r.CreateTime.Second == reportInfo.CreateTime.Second &&
                     r.CreateTime.Millisecond == reportInfo.CreateTime.Millisecond);

            reportInfo.ReportType = ReportType.LocalReport;
            _localDataManager.Store(reportInfo);


            // A matched earlier copy is sent as removed alongside the new one as added, so
            // listeners can treat the save as a replacement; with no match the removed list is
            // null.
            this.OnSaveCollectionChanged(new List<ReportInfo> { reportInfo }, originalReport != null ? new List<ReportInfo> { originalReport } : null);

            // Runs after Store, so the record's draft file is deleted only once the report itself
            // is stored.
            CleanReportCache(recordId);
        }

        public void SaveReportCache(ReportInfo reportInfo)
        {
            // The path is AccountIdFolder/ExamRecords/recordId/ReportFolder/ReportCache.json, one
            // file per record, overwritten on each call.
            var localPath = Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder,
                "ExamRecords", reportInfo.RecordId, ReportStorage.ReportFolder);
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }
            var path = Path.Combine(localPath, "ReportCache.json");
            FileHelper.SaveToJsonFile(reportInfo, path);
        }
        public void CleanReportCache(string recordId)
        {
            // Errors are only logged, so a failed cleanup never stops Save after the report was
            // stored.
            try
            {
                var localPath = Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder,
                    "ExamRecords", recordId, ReportStorage.ReportFolder);
                if (!Directory.Exists(localPath))
                {
                    Directory.CreateDirectory(localPath);
                }
                var path = Path.Combine(localPath, "ReportCache.json");
                FileHelper.DeleteFile(path);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("CleanReportCache exception: {0}", ex));
            }
        }

        public ReportInfo GetReportCache(string recordId)
        {
            var path = Path.Combine(Path.Combine(AppManager.Instance.GetManager<IPlatformManager>().AccountIdFolder,
                "ExamRecords", recordId, ReportStorage.ReportFolder), "ReportCache.json");
            // Returns null when no draft file exists for the record.
            if (File.Exists(path))
            {
                return JsonHelper.GetModelFromJsonFile<ReportInfo>(path);
            }
            return null;
        }
        public void Delete()
        {
            _localDataManager.Delete(_reportData.ReportInfo);
            this.OnSaveCollectionChanged(null, new List<ReportInfo> { _reportData.ReportInfo });
        }

        private void OnSaveCollectionChanged(IEnumerable<ReportInfo> addItems, IEnumerable<ReportInfo> removeItems)
        {
            // CollectionChangedArgs takes the removed items first and the added items second, the
            // reverse of this method's parameters.
            SavedCollectionChanged?.Invoke(this, new CollectionChangedArgs<ReportInfo>(removeItems, addItems));
        }
    }
}
