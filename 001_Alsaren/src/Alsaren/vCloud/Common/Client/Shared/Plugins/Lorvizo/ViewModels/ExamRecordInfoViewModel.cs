/*
 * Shows the exam data of one exam record, identified by the id in the share parameter, with
 * commands to close, finish, write, share or review the report. The constructor resolves the
 * managers, builds the commands and subscribes to ExamRecordFinished. It then starts Initialize
 * without awaiting it, which loads the record's exam data and sets command visibility from its
 * finished state. Finishing goes through the record manager, and visibility changes only in
 * Initialize and in OnExamRecordFinished for this record's id. Closing unsubscribes and raises
 * ClosedRequest.
 */
using System;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Lorvizo;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ExamRecordInfoViewModel : ExamRecordInfoViewModelBase, IShareExamRecordPageViewModel
    {
        /// <summary>
        /// Taken from the share parameter at construction. Every manager call and event check in
        /// this class uses it.
        /// </summary>
        private readonly string _examRecordId;
        private readonly ShareExamRecordMessageParameter _shareExamRecordMessageParameter;
        private readonly IExamRecordManager _recordManager;
        private readonly IReportManager _reportManager;
        public event EventHandler ClosedRequest;

        public bool IsClosed { get; set; }

        public ButtonCommand CloseCommand { get; }

        public ButtonCommand WriteReportCommand { get; }

        public ButtonCommand ShareExamRecordCommand { get; }

        public ButtonCommand ReviewReportCommand { get; }

        public ButtonCommand FinishCommand { get; }

        public ExamRecordInfoViewModel(
            ShareExamRecordMessageParameter shareExamRecordMessageParameter)
        {
            this._reportManager = AppManager.Instance.GetManager<IReportManager>();

            this._shareExamRecordMessageParameter = shareExamRecordMessageParameter;
            this._examRecordId = shareExamRecordMessageParameter.ExamRecordId;
            this.CloseCommand = new ButtonCommand(this.OnExecuteClose, "Close");
            this.WriteReportCommand = new ButtonCommand(OnWriteReportCommandExecute, "WriteReport");
            this.ShareExamRecordCommand = new ButtonCommand(OnShareExamRecordCommandExecute, "ShareReport");
            this.ReviewReportCommand = new ButtonCommand(OnReviewReportExecute, "ReviewReport");
            this.FinishCommand = new ButtonCommand(OnExecuteFinish, "Finish");

            this._recordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            // This handler stays attached until OnExecuteClose removes it.
            this._recordManager.ExamRecordFinished += this.OnExamRecordFinished;
            // Initialize is async void, so the constructor returns before any data is loaded, and
            // IsBusy covers the load. The commands already exist by this point, which matters
            // because Initialize sets their visibility.
            this.Initialize();
        }

        /// <summary>
        /// Does not touch command visibility itself. On failure it logs, shows a hint and leaves
        /// the buttons unchanged, and IsBusy is reset in every case.
        /// </summary>
        private async void OnExecuteFinish(object obj)
        {
            try
            {
                IsBusy = true;
                await this._recordManager.FinishRecordAsync(this._examRecordId);
            }
            catch (Exception exception)
            {
                Logger.WriteLineError($"Finish exam record failed, ex: {exception}");
                UiManager.ShowHintMessage("FinishExamRecordFailed");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async void Initialize()
        {
            try
            {
                this.IsBusy = true;
                var examDatas = await ExamDataManager.GetExamDatasByExamRecordIdAsync(_examRecordId);
                this.AddItems(examDatas);

                // Queried only after the exam data has been added. If either await throws, the
                // catch logs the error and the commands keep their constructed visibility.
                var isFinished = await AppManager.Instance.GetManager<IvCloudClientManager>().Lorvizo
                          .CheckRecordFinishedOrNotAsync(_examRecordId);

                // A finished record shows only the review command, while an unfinished one shows
                // write, share and finish. The close command is never changed.
                WriteReportCommand.IsVisible = !isFinished;
                ShareExamRecordCommand.IsVisible = !isFinished;
                ReviewReportCommand.IsVisible = isFinished;
                FinishCommand.IsVisible = !isFinished;
                

            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ExamRecordInfoViewModel - Initialize ex:{ex}");
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void OnShareExamRecordCommandExecute(object obj)
        {
            // The share page receives the same parameter object this view model was built with.
            await
                UiManager.ShowPageAsync<IShareExamRecordToFriendsPageViewModel>(
                    new ShareExamRecordToFriendsPageViewModel(this._shareExamRecordMessageParameter), false, false);
        }

        private async void OnWriteReportCommandExecute(object obj)
        {
            // If the record lookup returns null, nothing happens and no hint is shown. Exceptions
            // here are not caught by this method.
            var examRecord = await this._recordManager.GetExamRecordByIdAsync(_examRecordId);
            if (examRecord != null)
            {
                var reportInfo = this._reportManager.GetReportInfo(examRecord.Id);
                var pageViewModel = new ReportEditorPageViewModel(examRecord, reportInfo, true);
                await UiManager.ShowPageAsync<IReportEditorPageViewModel>(pageViewModel, true, true);
            }
        }

        private async void OnReviewReportExecute(object obj)
        {
            await UiManager.ShowPageAsync<IReportsListViewModel>(new ReportsListViewModel(_examRecordId), false, true);
        }

        /// <summary>
        /// Applies the finished-state visibility only when the finished record is this page's
        /// record.
        /// </summary>
        private void OnExamRecordFinished(object sender, ExamRecordFinishedArgs eventArg)
        {
            // Events for other records are ignored. The ids are compared with ordinal string
            // equality.
            if (eventArg.ExamRecordId != _examRecordId)
            {
                return;
            }

            WriteReportCommand.IsVisible = false;
            ShareExamRecordCommand.IsVisible = false;
            FinishCommand.IsVisible = false;
            ReviewReportCommand.IsVisible = true;
        }

        protected virtual void OnExecuteClose(object o)
        {
            // Unsubscribing before raising ClosedRequest keeps a later finish event from updating
            // a page that is closing.
            this._recordManager.ExamRecordFinished -= this.OnExamRecordFinished;
            this.OnClosedRequest();
        }

        protected virtual void OnClosedRequest()
        {
            this.ClosedRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Left empty, so toggling the grouping mode does not rebuild this page's items, unlike
        /// ExamDatasViewModel.
        /// </summary>
        protected override void OnIsGroupbyApplicationValueChanged(object sender, EventArgs eventArgs)
        {
        }
    }
}
