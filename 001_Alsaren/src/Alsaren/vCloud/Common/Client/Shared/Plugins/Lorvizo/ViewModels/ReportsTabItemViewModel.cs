/*
 * Tab view model whose report list follows the report manager's collection-changed event,
 * subscribed in the constructor and removed in Dispose. For removed items, matching rows are
 * looked up by Id and dropped. Added items are wrapped in ReportItemViewModel, and local reports
 * are skipped while IsFinished is set. Every change to Reports goes through MainDispatcher.Invoke.
 * IsFinished is read when items arrive and copied into them, so it must be set before the events
 * that should honour it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class ReportsTabItemViewModel : TabItemViewModel, IReportsPageViewModel
    {
        #region members
        private readonly IReportManager _reportManager;
        private readonly IPlatformManager _platformManager;

        private ReportItemViewModel _selectedReport;

        private bool _isHideAddCommand;
        #endregion


        #region properties

        public event EventHandler ClosedRequest;

        public bool IsClosed { get; set; }
        /// <summary>
        /// Changed only from the event handler, and then only on the main dispatcher.
        /// </summary>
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
            // On a mobile login null is ignored and the previous selection stays.
            set
            {
                var platFormManager = AppManager.Instance.GetManager<IPlatformManager>();
                if (value == null && platFormManager.LoginSource == LoginSource.MobileDevice)
                {
                    return;
                }
                _selectedReport = value;
                OnPropertyChanged(() => SelectedReport);
            }
        }

        /// <summary>
        /// Notifies only on a real change.
        /// </summary>
        public bool IsHideAddCommand
        {
            get
            {
                return _isHideAddCommand;
            }
            set
            {
                if (_isHideAddCommand == value)
                    return;
                _isHideAddCommand = value;

                OnPropertyChanged(() => IsHideAddCommand);
            }
        }

        public ExamRecordViewModel ExamViewModel { get; set; }
        /// <summary>
        /// Read at add time; changing it does not alter rows already listed.
        /// </summary>
        public bool IsFinished { get; set; }
        #endregion

        #region Constructor
        public ReportsTabItemViewModel() : base("LoadingReports")
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _reportManager = AppManager.Instance.GetManager<IReportManager>();
            Description = "Report";
            Reports = new ObservableCollection<ReportItemViewModel>();
            // The subscription is kept until Dispose, which removes it.
            _reportManager.ReportInfosCollectionChanged += OnReportInfosCollectionChanged;
        }
        #endregion

        #region private method
        /// <summary>
        /// May run on any thread. Removals are handled before additions, so an event that removes
        /// and re-adds the same Id ends with the new row listed.
        /// </summary>
        private void OnReportInfosCollectionChanged(object sender, CollectionChangedArgs<ReportInfo> e)
        {
            if (e.RemovedItems != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    // The lookup runs on the calling thread. Only the first row with the Id is
                    // removed, so a duplicate Id leaves a row behind.
                    var existItem = Reports.FirstOrDefault(x => x.ReportInfo.Id == item.Id);
                    if (existItem != null)
                    {
                        _platformManager.MainDispatcher.Invoke(() =>
                         {
                             Reports.Remove(existItem);
                         });
                    }
                }
            }

            if (e.AddedItems != null)
            {
                // Walks the added items by index, so Count and ElementAt go through the sequence
                // again on each step.
                for (var i = 0; i < e.AddedItems.Count(); i++)
                {
                    var reportInfo = e.AddedItems.ElementAt(i);
                    ReportItemViewModel reportItemVM = null;
                    switch (reportInfo.ReportType)
                    {
                        // A local report is left out entirely while IsFinished is set; otherwise
                        // it is listed as unsubmitted.
                        case ReportType.LocalReport:
                            if (!IsFinished)
                            {
                                reportItemVM = new ReportItemViewModel(reportInfo) { IsSubmited = false, IsFinished = IsFinished };
                            }
                            break;
                        // Every non-local type is listed as submitted.
                        default:
                            reportItemVM = new ReportItemViewModel(reportInfo) { IsSubmited = true, IsFinished = IsFinished };
                            break;
                    }
                    if (reportItemVM != null)
                    {
                        // Invoke waits for each add, so rows appear in the same order as
                        // AddedItems.
                        _platformManager.MainDispatcher.Invoke(() =>
                        {
                            Reports.Add(reportItemVM);
                        });
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Only removes the subscription; Reports and its rows are left as they are.
        /// </summary>
        public override void Dispose()
        {
            _reportManager.ReportInfosCollectionChanged -= OnReportInfosCollectionChanged;
        }
    }
}
