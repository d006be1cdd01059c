/*
 * Modal page for a shared exam record, showing patient details and four buttons whose visibility
 * depends on whether the record is finished. Initialize asks the Lorvizo part of the client
 * manager whether the record is finished. An unfinished record shows write report, share and
 * finish; a finished one shows only review report. Finishing goes through the exam record manager.
 * The buttons switch when that manager raises ExamRecordFinished for this record id, not inside
 * the finish command itself.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    internal class ShareExamRecordPageViewModel : ModalPageViewModel, IShareExamRecordPageViewModel
    {
        private readonly string _examRecordId;
        private readonly IUIManager _uiManager;
        private readonly IExamRecordManager _recordManager;
        private readonly IReportManager _reportManager;
        /// <summary>
        /// Kept whole so the share page receives the same parameter. Only its ExamRecordId is read
        /// here.
        /// </summary>
        private readonly ShareExamRecordMessageParameter _shareExamRecordMessageParameter;
        public PatientPageViewModel PatientPageViewModel { get; }
        public ButtonCommand WriteReportCommand { get; }
        public ButtonCommand ShareExamRecordCommand { get; }
        public ButtonCommand ReviewReportCommand { get; }
        public ButtonCommand FinishCommand { get; }

        public ShareExamRecordPageViewModel(ShareExamRecordMessageParameter shareExamRecordMessageParameter)
        {
            _shareExamRecordMessageParameter = shareExamRecordMessageParameter;
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _recordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            _reportManager = AppManager.Instance.GetManager<IReportManager>();
            _examRecordId = shareExamRecordMessageParameter.ExamRecordId;

            WriteReportCommand = new ButtonCommand(OnWriteReportCommandExecute, "", null) { Description = "AddReport" };
            ShareExamRecordCommand = new ButtonCommand(OnShareExamRecordCommandExecute, "", null) { Description = "Share" };
            ReviewReportCommand = new ButtonCommand(OnReviewReportExecute, "ReviewReport");
            FinishCommand = new ButtonCommand(OnExecuteFinish, "Finish");

            PatientPageViewModel = new PatientPageViewModel(_examRecordId);
            _recordManager.ExamRecordFinished += OnExamRecordFinished;
            // Runs without being awaited. Until it completes, IsBusy is true and the buttons keep
            // the visibility they were created with.
            Initialize();
        }

        private async void Initialize()
        {
            try
            {
                IsBusy = true;
                var isFinished = await AppManager.Instance.GetManager<IvCloudClientManager>().Lorvizo
                    .CheckRecordFinishedOrNotAsync(_examRecordId);
                // Exactly one set is visible: the three editing buttons when the record is not
                // finished, or review alone when it is. If the check throws, the error is logged
                // and visibility is left untouched.
                WriteReportCommand.IsVisible = !isFinished;
                ShareExamRecordCommand.IsVisible = !isFinished;
                ReviewReportCommand.IsVisible = isFinished;
                FinishCommand.IsVisible = !isFinished;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"ExamRecordInfoViewModel - Initialize ex:{e}");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnExecuteFinish(object obj)
        {
            try
            {
                IsBusy = true;
                // Changes no buttons here, because success shows up through ExamRecordFinished. A
                // failure is logged and shows a hint, and IsBusy is cleared in both cases.
                await _recordManager.FinishRecordAsync(_examRecordId);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Finish exam record failed, ex: {e}");
                _uiManager.ShowHintMessage("FinishExamRecordFailed");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void OnReviewReportExecute(object obj)
        { 
           var examRecord = await _recordManager.GetExamRecordByIdAsync(_examRecordId);
           // The reports page opens with its add command hidden and the record wrapped in an
           // ExamRecordViewModel.
           var parameters = new ReportsTabItemViewModel { IsHideAddCommand = true, ExamViewModel = new ExamRecordViewModel(examRecord) };
           await _uiManager.ShowPageAsync<IReportsPageViewModel>(parameters, false, true);
           // Set once the reports window is shown (modelessly): the record's reports then fill its list.
           _recordManager.SelectedExamRecord = examRecord;
        }

        private async void OnShareExamRecordCommandExecute(object obj)
        {
            // Opens the friends picker with the same share parameter this page received.
            await _uiManager.ShowPageAsync<IShareExamRecordToFriendsPageViewModel>(new ShareExamRecordToFriendsPageViewModel(_shareExamRecordMessageParameter));
        }

        private async void OnWriteReportCommandExecute(object obj)
        {
            var examRecord = await _recordManager.GetExamRecordByIdAsync(_examRecordId);
            // If no record is found for the id, nothing is opened.
            if (examRecord != null)
            {
                var parameters = new ReportEditorPageViewModel(examRecord, null, true);
                await _uiManager.ShowPageAsync<IReportEditorPageViewModel>(parameters, true);
            }
        }

        /// <summary>
        /// Raised for any finished record; only this page's record switches the buttons.
        /// </summary>
        private void OnExamRecordFinished(object sender, ExamRecordFinishedArgs eventArg)
        {
            if (eventArg.ExamRecordId != _examRecordId)
            {
                return;
            }

            // Gives the same layout that Initialize sets for a finished record, so a page open at
            // finish time ends like one opened afterwards.
            WriteReportCommand.IsVisible = false;
            ShareExamRecordCommand.IsVisible = false;
            FinishCommand.IsVisible = false;
            ReviewReportCommand.IsVisible = true;
        }
    }
}
