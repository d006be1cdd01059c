/*
 * Lists the server reports of one exam record. The constructor starts the download without
 * waiting, so Reports starts empty and fills when the server call returns. Each item is forced to
 * RemoteReport and marked submitted and finished, which makes Open show a read-only preview.
 */
using System.Collections.ObjectModel;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ReportsListViewModel : BasePageViewModel, IReportsListViewModel
    {
        #region members
        private readonly string _examRecordId;
        private readonly IReportManager _reportManager;

        private ReportItemViewModel _selectedReport;

        #endregion


        #region properties

        public ObservableCollection<ReportItemViewModel> Reports { get; private set; }

        /// <summary>
        /// Obtain the Selected report in ReportsViewList
        /// </summary>
        public ReportItemViewModel SelectedReport
        {
            get
            {
                return _selectedReport;
            }
            set
            {
                var platFormManager = AppManager.Instance.GetManager<IPlatformManager>();
                // On a mobile login an attempt to clear the selection is ignored and the previous
                // report stays selected; on other logins null is accepted.
                if (value == null && platFormManager.LoginSource == LoginSource.MobileDevice)
                {
                    return;
                }

                _selectedReport = value;
                OnPropertyChanged(() => SelectedReport);
            }
        }
        #endregion

        #region Constructor
        public ReportsListViewModel(string examRecordId)
        {
            _examRecordId = examRecordId;
            Reports = new ObservableCollection<ReportItemViewModel>();
            _reportManager = AppManager.Instance.GetManager<IReportManager>();
            GetServerReports();
        }
        #endregion

        #region private method
        private async void GetServerReports()
        {
            var serverReportInfos = await _reportManager.GetServerReports(_examRecordId);

            foreach (var item in serverReportInfos)
            {
                // The type is overwritten before the item is built, so its constructor sees
                // RemoteReport: Delete hidden, marked submitted, and a QR image on PC logins.
                item.ReportType = ReportType.RemoteReport;
                // IsFinished true sends Open down the preview path for every server report.
                var reportVm = new ReportItemViewModel(item) { IsSubmited = true, IsFinished = true };
                Reports.Add(reportVm);
            }
        }

        #endregion
    }
}
