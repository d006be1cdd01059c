/*
 * Backs one exam record row. It shows patient fields passed through GetPatientInfoByUserPermission
 * and offers Report, Finish, Recover and Share buttons. It also tracks the report upload for this
 * record: the constructor reads the current upload entry from the report uploader, then keeps it
 * current through the uploader's UploadStateChanged event, filtered by record id, until Dispose
 * detaches the handler. Finish and Recover call the exam record manager and bracket the call with
 * Started and Ended events. The IsFinished setter decides which buttons are visible, and nothing
 * in this class sets it.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Managers.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ExamRecordViewModel : ViewModel
    {
        readonly IUIManager _uiManager;
        readonly IExamRecordManager _examRecordManager;
        /// <summary>
        /// Obtained from the report manager and subscribed to in the constructor; its events carry
        /// entries for any record, so the handler compares record ids before acting.
        /// </summary>
        readonly ReportUploader _reportUploader;

        public ExamRecord ExamRecord { get; }

        public string PatientId { get; }

        public string PatientName { get; }

        public string WhereFrom { get; }

        public DateTime CreateTime { get; }

        public ButtonCommand ReportCommand { get; }

        public ButtonCommand FinishCommand { get; }


        public ButtonCommand RecoverCommand { get; }

        public ButtonCommand ShareCommand { get; }

        /// <summary>
        /// For both Finish and Recover, Started fires before the manager call and Ended fires in a
        /// finally block. A listener therefore always gets an Ended after a Started, even when the
        /// call throws.
        /// </summary>
        public event EventHandler ExamRecordFinishStarted;

        public event EventHandler ExamRecordFinishEnded;

        public event EventHandler ExamRecordRecoverStarted;

        public event EventHandler ExamRecordRecoverEnded;

        private bool _isFilterOpen;
        /// <summary>
        /// Whether the row's filter panel is open (the list opens it over the selected record).
        /// </summary>
        public bool IsFilterOpen
        {
            get { return _isFilterOpen; }
            set
            {
                _isFilterOpen = value;
                OnPropertyChanged(() => IsFilterOpen);
            }
        }

        private bool _isFinished;
        /// <summary>
        /// Button visibility follows this flag: an unfinished record shows Finish, Report and
        /// Share, and a finished one shows only Recover. RetryUploadReportCommand is left alone.
        /// The commands are created in the constructor, so they exist before any outside caller can
        /// set this.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return _isFinished;
            }
            set
            {
                _isFinished = value;

                FinishCommand.IsVisible = !_isFinished;
                ReportCommand.IsVisible = !_isFinished;
                ShareCommand.IsVisible = !_isFinished;

                RecoverCommand.IsVisible = _isFinished;

                OnPropertyChanged(() => IsFinished);
            }
        }

        /// <summary>
        /// Stays at the enum's default value until an upload entry exists for this record.
        /// </summary>
        public UploadState ReportUploadState { get; private set; }

        public ButtonCommand RetryUploadReportCommand { get; }

        /// <summary>
        /// True only when ReportUploadState is ReportUploadFailed; any other state sets it back to
        /// false, and with no entry it keeps its default of false.
        /// </summary>
        public bool IsReportUploadFailed { get; private set; }

        /// <summary>
        /// Upload entry for this record, or null when the uploader had none; replaced whenever a
        /// matching UploadStateChanged arrives.
        /// </summary>
        private UploadInfo _uploadInfo;
        public ExamRecordViewModel(ExamRecord examRecord)
        {
            _uiManager = AppManager.Instance.GetManager<IUIManager>();

            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();

            var reportManager = AppManager.Instance.GetManager<IReportManager>();
            _reportUploader = reportManager.ReportUploader;

            // Subscribed before the first read of the upload entry; the subscription is removed
            // only in Dispose.
            _reportUploader.UploadStateChanged += ReportUploadStateChanged;

            ExamRecord = examRecord;
            // PatientId and PatientName hold what GetPatientInfoByUserPermission returns for the
            // bed-number and name permissions, not the raw record fields; Share passes on this
            // PatientName.
            PatientId = ExamDataViewModel.GetPatientInfoByUserPermission(examRecord.PatientId, (int)ExamInfoProtectPermission.BedNumber);
            PatientName = ExamDataViewModel.GetPatientInfoByUserPermission(examRecord.PatientName, (int)ExamInfoProtectPermission.Name);

            WhereFrom = examRecord.WhereFrom;

            CreateTime = examRecord.CreateTime;

            ReportCommand = new ButtonCommand(OnExecuteReport, "Report");
            FinishCommand = new ButtonCommand(OnExecuteFinish, "Finish");
            RecoverCommand = new ButtonCommand(OnExecuteRecover, "Recover");
            ShareCommand = new ButtonCommand(OnExecuteShare, "Share");
            RetryUploadReportCommand = new ButtonCommand(OnRetyUploadReport, "Retry");

            // Reads the existing entry once, so a row created in the middle of an upload shows the
            // current state without waiting for the next event.
            _uploadInfo = _reportUploader.GetUploadInfoByRecordId(ExamRecord.Id);
            UpdateReportUploadInfo();

        }

        private void UpdateReportUploadInfo()
        {
            // With no entry, both upload properties keep their current values and no change
            // notification is raised.
            if (_uploadInfo == null)
            {
                return;
            }

            ReportUploadState = _uploadInfo.UploadState;
            IsReportUploadFailed =
                ReportUploadState == UploadState.ReportUploadFailed;

            OnPropertyChanged(() => ReportUploadState);
            OnPropertyChanged(() => IsReportUploadFailed);
        }

        private void OnRetyUploadReport(object obj)
        {
            // Hands the uploader a one-item list holding this record's entry; the new state comes
            // back through ReportUploadStateChanged.
            _reportUploader.Retry(new List<UploadInfo> { _uploadInfo });
        }

        private void ReportUploadStateChanged(object sender, UploadStateChangedEventArgs e)
        {
            // Events for other records are ignored; a match replaces the stored entry and
            // refreshes both upload properties with their notifications.
            if (e.UploadInfo.ReportInfo.RecordId == ExamRecord.Id)
            {
                _uploadInfo = e.UploadInfo;
                UpdateReportUploadInfo();
            }
        }

        private async void OnExecuteShare(object obj)
        {
            // The first argument is null; the record id, the permission-filtered patient name, and
            // the organization and terminal descriptions go into the share message.
            var messageParameter = new ShareExamRecordMessageParameter(
                null, ExamRecord.Id,
                PatientName,
                ExamRecord.OrgnizationDescription,
                ExamRecord.TerminalDescription);
            await _uiManager.ShowPageAsync<IShareExamRecordToFriendsPageViewModel>(new ShareExamRecordToFriendsPageViewModel(messageParameter), false, false);
        }

        private async void OnExecuteRecover(object obj)
        {
            // The method is async void, so no exception can reach the caller; failures are caught
            // here, logged and shown as a hint.
            try
            {
                RaiseExamRecordRecoverStarted();
                await _examRecordManager.RecoverFinishedRecordAsync(ExamRecord.Id);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Recover finished exam record failed, ex: {ex}");
                _uiManager.ShowHintMessage("RecoverFinishedExamRecordFailed");
            }
            finally
            {
                RaiseExamRecordRecoverEnded();
            }
        }

        private async void OnExecuteFinish(object obj)
        {
            // Same shape as Recover: failures are logged and shown as a hint, and IsFinished is
            // not changed here.
            try
            {
                RaiseExamRecordFinishStarted();
                await _examRecordManager.FinishRecordAsync(ExamRecord.Id);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Finish exam record failed, ex: {ex}");
                _uiManager.ShowHintMessage("FinishExamRecordFailed");
            }
            finally
            {
                RaiseExamRecordFinishEnded();
            }
        }

        private async void OnExecuteReport(object obj)
        {
            // Opens the report editor for this record, titled with the translated AddReport text,
            // and finishes when ShowPageAsync completes.
            var viewModel = new ReportEditorPageViewModel(ExamRecord, null, true)
            {
                Title = TranslateHelper.Translate("AddReport")
            };
            await _uiManager.ShowPageAsync<IReportEditorPageViewModel>(viewModel, true, false);
        }

        private void RaiseExamRecordFinishStarted()
        {
            ExamRecordFinishStarted?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseExamRecordFinishEnded()
        {
            ExamRecordFinishEnded?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseExamRecordRecoverStarted()
        {
            ExamRecordRecoverStarted?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseExamRecordRecoverEnded()
        {
            ExamRecordRecoverEnded?.Invoke(this, EventArgs.Empty);
        }

        public override void Dispose()
        {
            // Only the uploader handler is removed; handlers that others attached to this object's
            // events stay attached.
            _reportUploader.UploadStateChanged -= ReportUploadStateChanged;
        }
    }
}
