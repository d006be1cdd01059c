/*
 * Holds the worklist query fields (date range, patient id and name) for the DICOM archive panel
 * and sends the query to the DICOM service. Two system settings are looked up once at
 * construction: auto-load decides whether Reset queries or closes the request, and
 * force-date-format hides the stop date. The search command queries with the typed id and name up
 * to the end of the stop day. Reset restores today's range and clears the fields. The patients
 * panel calls Reset whenever it becomes active.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Dicom.Network.Scu;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.Dicom.View.ViewModels
{
    public class DicomSearchPanelViewModel : SearchPanelViewModel
    {
        #region fields

        private DateTime _startDate;
        /// <summary>
        /// Backing field of StopDate.
        /// </summary>
        private DateTime _stopData;
        private IDicomService _dicomService;
        /// <summary>
        /// Only the parameter object is stored; its Value is read at each Reset.
        /// </summary>
        private readonly BoolParameter _worklistAutoLoad;
        private readonly BoolParameter _worklistForceDateFormat;

        private string _patientId;
        private string _patientName;
        private bool _showStopDate;
        #endregion 

        #region public property
        /// <summary>
        /// Each property setter raises a change only when the value differs, which is why Reset
        /// raises the dates again explicitly.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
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
            get
            {
                return _stopData;
            }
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
            get
            {
                return _patientId;
            }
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
            get
            {
                return _patientName;
            }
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
            get
            {
                return _showStopDate;
            }
            set
            {
                if (_showStopDate != value)
                {
                    _showStopDate = value;
                    RaisePropertyChanged(() => ShowStopDate);
                }
            }
        }
        #endregion public property

        #region public methods

        /// <summary>
        /// The start and stop dates begin at the current time of day; Reset later moves them to the
        /// start and end of the day.
        /// </summary>
        public DicomSearchPanelViewModel(DicomArchivePanelViewModel parent)
        {
            var systemSettingManager = ServiceManager.Instance.GetService<ISystemSettingManager>();
            _worklistAutoLoad = systemSettingManager.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.WorklistAutoLoad);
            _worklistForceDateFormat = systemSettingManager.Parameters.GetItem<BoolParameter>(SysSettingParamKeys.WorklistForceDateFormat);

            SearchCommand.Icon = IconEnum.Refresh;
            SearchResetCommand.Description = "Reset";
            SearchResetCommand.Icon = IconEnum.Reset;

            _dicomService = ServiceManager.Instance.GetService<IDicomService>();
            var now = DateTime.Now;
            _startDate = now;
            _stopData = now;
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// The start date is sent as it is, but the stop date is moved to 23:59:59 of its day. A
        /// stop date at 09:15 therefore still covers the whole day.
        /// </summary>
        protected override void SearchCommandExecute(object e)
        {
            _dicomService.RequestWorklist(StartDate, new DateTime(StopDate.Year, StopDate.Month, StopDate.Day, 23, 59, 59), PatientId, PatientName, "US");
        }

        protected override void SearchResetCommandExecute(object e)
        {
            Reset();
        }

        /// <summary>
        /// Sets the range to midnight through 23:59:59 of today and shows the stop date only when
        /// the force-date-format setting is off. With auto-load on it queries that range with no id
        /// or name filter. Otherwise it closes any pending request.
        /// </summary>
        internal void Reset()
        {
            var now = DateTime.Now;
            StartDate = new DateTime(now.Year, now.Month, now.Day);
            StopDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
            ShowStopDate = !_worklistForceDateFormat.Value;

            // The setters stay silent when the date is unchanged, so these raises make the view
            // refresh both dates on every reset.
            RaisePropertyChanged(() => StartDate);
            RaisePropertyChanged(() => StopDate);
            Condition = string.Empty;
            PatientId = string.Empty;
            PatientName = string.Empty;
            if (_worklistAutoLoad.Value)
            {
                _dicomService.RequestWorklist(StartDate, StopDate, null, null, "US");
            }
            else
            {
                _dicomService.CloseWorklistRequest();
            }
        }

        /// <summary>
        /// Changes to Condition start no query here; queries run only through the search command or
        /// Reset.
        /// </summary>
        protected override void OnConditionChanged()
        {
        }
        #endregion 
    }
}
