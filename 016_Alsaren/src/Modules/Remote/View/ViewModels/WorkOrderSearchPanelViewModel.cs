/*
 * Holds the work-order search form: start and stop dates, patient id and name, and whether the
 * stop date is shown. Search and reset both turn the form into a RequestWorkOrders call on the
 * remote diagnosis service. Search uses the typed filters, while reset returns to today with no
 * filters. The setters raise change notices only when the value differs.
 */
namespace Alsaren.Modules.Remote.View.ViewModels
{
    using System;
    using System.Linq.Expressions;
    using System.Windows;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.DataTypes;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Modules.ArchiveModule.View.Archive;
    using Alsaren.Modules.RemoteDiagnosis;
    using Alsaren.Services.MessageService;
    using Alsaren.Services.SystemServices;
    using Alsaren.Models.Base.Parameters;
    using PatientDbContext = Alsaren.Modules.ArchiveModule.PatientDbContext;
    using DataTypes = Alsaren.Infrastructure.DataTypes;

    public class WorkOrderSearchPanelViewModel : SearchPanelViewModel
    {
        private DateTime _startDate;
        private DateTime _stopData;
        private IRemoteDiagnosisService _rdService;
        /// <summary>
        /// System setting read once in the constructor; when it is true, Reset hides the stop date.
        /// </summary>
        private readonly BoolParameter _workOrderForceDateFormat;
        private string _patientId;
        private string _patientName;
        private bool _showStopDate;

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    RaisePropertyChanged(() => StartDate);
                }
            }
        }

        public DateTime StopDate
        {
            get { return _stopData; }
            set
            {
                if (_stopData != value)
                {
                    _stopData = value;
                    RaisePropertyChanged(() => StopDate);
                }
            }
        }

        public string PatientId
        {
            get { return _patientId; }
            set
            {
                if (_patientId != value)
                {
                    _patientId = value;
                    RaisePropertyChanged(() => PatientId);
                }
            }
        }

        public string PatientName
        {
            get { return _patientName; }
            set
            {
                if (_patientName != value)
                {
                    _patientName = value;
                    RaisePropertyChanged(() => PatientName);
                }
            }
        }

        public bool ShowStopDate
        {
            get { return _showStopDate; }
            set
            {
                if (_showStopDate == value)
                    return;
                _showStopDate = value;
                RaisePropertyChanged(() => ShowStopDate);
            }
        }

        public WorkOrderSearchPanelViewModel(WorkOrderArchivePanelViewModel parent)
        {
            var sysSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _workOrderForceDateFormat = sysSettingManager.Parameters.GetItem<BoolParameter>(DataTypes.SysSettingParamKeys.WorklistForceDateFormat);
            
            SearchCommand.Icon = IconEnum.Openfile;
            SearchResetCommand.Description = "Reset";
            SearchResetCommand.Icon = IconEnum.backup;
            _rdService = ServiceManager.Instance.GetService<IRemoteDiagnosisService>();
            // Both dates start at the current time through the fields, so no change notice is
            // raised here.
            _startDate = _stopData = DateTime.Now;
        }

        protected override void SearchCommandExecute(object e)
        {
            // Compares the dates as entered, including time of day, before the stop date is
            // widened below.
            if (StopDate < StartDate)
            {
                var msgBoxService = ServiceManager.Instance.GetService<IMessageBoxService>();
                msgBoxService.ShowMessageBox("Warning", "InvalidDateRange", MessageBoxButtonEnum.OK);
                return;
            }

            // StartDate is sent unchanged, StopDate is extended to 23:59:59 of its day, and the id
            // and name text go along as filters.
            _rdService.RequestWorkOrders(StartDate, new DateTime(StopDate.Year, StopDate.Month, StopDate.Day, 23, 59, 59), PatientId, PatientName);
        }

        protected override void SearchResetCommandExecute(object e)
        {
            Reset();
        }

        internal void Reset()
        {
            var now = DateTime.Now;
            StartDate = new DateTime(now.Year, now.Month, now.Day);
            StopDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
            ShowStopDate = !_workOrderForceDateFormat.Value;
            // The setters skip unchanged values, so a second Reset on the same day would raise
            // nothing; these explicit notices refresh the date bindings anyway.
            RaisePropertyChanged(() => StartDate);
            RaisePropertyChanged(() => StopDate);

            Condition = string.Empty;
            PatientId = string.Empty;
            PatientName = string.Empty;

            // Requests today's work orders with no id or name filter right after the form is
            // cleared.
            _rdService.RequestWorkOrders(StartDate, StopDate, null, null);
        }

        /// <summary>
        /// Empty body, so editing Condition starts no search from this panel.
        /// </summary>
        protected override void OnConditionChanged()
        {
        }
    }
}
