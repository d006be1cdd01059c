/*
 * Wraps one ReportInfo as a row in a report list. The constructor copies the id, physician name,
 * local update time and type text into display properties. It marks remote reports as submitted
 * and shows Delete only for local ones. On PC logins it adds a QR command and, for non-local
 * reports, builds the QR image from the report URL. Open downloads a remote report's images, then
 * previews read-only or opens the editor depending on the creator and IsFinished. The list view
 * models override IsSubmited and IsFinished after construction.
 */
using System;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Common.Client.Shared.Common.Utilities;
using ReportKind = Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report.ReportType;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// Represents Report for Pdf.
    /// </summary>
    public class ReportItemViewModel : DeletedViewModel
    {
        #region members

        /// <summary>
        /// Used only in the constructor, to check the login source.
        /// </summary>
        private readonly IPlatformManager _platformManager;
        /// <summary>
        /// Assigned as the last step of the constructor; Open and Delete use it.
        /// </summary>
        private readonly IReportManager _reportManager;

        private bool _isSelected;
        private bool _isSubmited;
        #endregion


        #region Properties

        /// <summary>
        /// Declared with new, so it hides the base member of the same name; it holds the ReportInfo
        /// passed to the constructor.
        /// </summary>
        public new ReportInfo ReportInfo { get; private set; }

        /// <summary>
        /// QR image bytes. Null for local reports and on non-PC logins.
        /// </summary>
        public byte[] ReportCorn { get; private set; }

        public string ReportType { get; private set; }

        public string Name { get; private set; }

        public string DownloadCode { get; private set; }

        public string Id { get; private set; }

        public DateTime UpdateTime { get; private set; }


        /// <summary>
        /// Raises the change on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;

                OnPropertyChanged(() => IsSelected);
            }
        }

        public string ReportName { get; private set; }

        public bool IsSubmited
        {
            get
            {
                return _isSubmited;
            }
            set
            {
                if (_isSubmited == value)
                {
                    return;
                }
                _isSubmited = value;

                OnPropertyChanged(() => IsSubmited);
            }
        }

        /// <summary>
        /// Is examRecord locked?
        /// </summary>
        public bool IsFinished { get; set; }

        public ICommand OpenCommand { get; }

        /// <summary>
        /// Null unless the login source is PersonalComputer.
        /// </summary>
        public ICommand CopyCommand { get; }
        #endregion


        #region Constructor

        public ReportItemViewModel(ReportInfo reportInfo)
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();

            ReportInfo = reportInfo;
            Id = reportInfo.Id;
            // Holds the enum name as text; ReportName is the translation of that same text.
            ReportType = reportInfo.ReportType.ToString();
            Name = reportInfo.PerformingPhysician;
            // ToLocalTime treats an Unspecified-kind value as UTC, so the shown time is shifted to
            // local time either way.
            UpdateTime = reportInfo.UpdateTime.ToLocalTime();
            // Only RemoteReport starts as submitted; callers may still override this through an
            // object initializer.
            IsSubmited = reportInfo.ReportType == ReportKind.RemoteReport;
            //default name 
            ReportName = TranslateHelper.Translate(reportInfo.ReportType.ToString());

            OpenCommand = new ButtonCommand(OnExecuteOpen, "Open", null);
            DeleteCommand.IsVisible = reportInfo.ReportType == ReportKind.LocalReport;
            if (_platformManager.LoginSource == LoginSource.PersonalComputer)
            {
                CopyCommand = new ButtonCommand(OnExecuteCopy, "GetReportQrCode", null);

                if (reportInfo.ReportType != ReportKind.LocalReport)
                {
                    // The URL is GetReportUrl() followed by "/" and the Id, so Id "42" gives base
                    // + "/42".
                    string url = AppManager.Instance.GetManager<IReportManager>().GetReportUrl() + $"/{Id}";
                    ReportCorn = QrCodeGenerator.GenerateImage(url);
                    OnPropertyChanged(() => ReportCorn);
                }
            }
            _reportManager = AppManager.Instance.GetManager<IReportManager>();
        }



        #endregion

        #region private methods
        /// <summary>
        /// Passes ReportCorn as it is, which is null for a local report.
        /// </summary>
        private async void OnExecuteCopy(object o)
        {
            await AppManager.Instance.GetManager<IUIManager>()
                .ShowPageAsync<IReportQrCodePageViewModel>(new ReportQrCodePageViewModel(ReportCorn), false);
        }

        private async void OnExecuteOpen(object o)
        {
            try
            {
                ILocalDataManager localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
                IExamRecordManager examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
                // The exam record currently selected in the manager wins. Lookup by RecordId
                // happens only when none is selected.
                var examRecord = examRecordManager.SelectedExamRecord ?? examRecordManager.GetExamRecordById(ReportInfo.RecordId);
                // Remote report images are downloaded before either page is built.
                if (ReportInfo.ReportType == ReportKind.RemoteReport)
                    await _reportManager.DownloadReportImagesAsync(ReportInfo);
                // A report created by another account, or any report once IsFinished is set, opens
                // as a read-only preview. Only the creator's unfinished report opens as an
                // editable page titled with the physician name.
                if (ReportInfo.CreateUserId != localDataManager.AccountId || IsFinished)
                {
                    var reportpageVm = new ReportEditorPageViewModel(examRecord, ReportInfo, false);
                    reportpageVm.Preview(true);
                }
                else
                {
                    var reportpageVm = new ReportEditorPageViewModel(examRecord, ReportInfo, true);
                    reportpageVm.Title = Name;
                    await AppManager.Instance.GetManager<IUIManager>()
                        .ShowPageAsync<IReportEditorPageViewModel>(reportpageVm);
                }
            }

            catch (Exception ex)
            {
                Logger.WriteLineError($"Open Report Exception :{ex}");
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Hands the report to the manager for deletion, and does nothing when ReportInfo is null.
        /// </summary>
        public override void OnExecuteDelete(object obj)
        {
            if (ReportInfo != null)
            {
                _reportManager.DeleteLocalReport(ReportInfo);
            }
        }
        #endregion

    }
}
