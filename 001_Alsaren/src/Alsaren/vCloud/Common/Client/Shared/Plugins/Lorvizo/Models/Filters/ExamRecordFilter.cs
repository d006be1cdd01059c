/*
 * Filters exam records by record state, an assigned-to-me flag and a time range derived from the
 * system "SearchInterval" parameter, on top of AssignedTerminalsFilter. Changing ExamRecordState,
 * or a change to the system parameter, re-runs the filter through InternalExecute. SetDefaults
 * resets the time range and the flag before the base defaults run. The constructor subscribes to
 * the parameter's ValueChanged, and Dispose unsubscribes.
 */
#region Using Directives

using System;
using Alsaren.IUS.Common.ConfigModel.Parameters;
using Alsaren.vCloud.Common.Client.Shared.Common.Models;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;

#endregion

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Models.Filters
{
    internal class ExamRecordFilter : AssignedTerminalsFilter, IExamRecordFilter
    {
        #region Private Fields

        private RecordFilterType _examRecordState;
        private readonly EnumStringParameter _searchInterval;

        #endregion

        #region Public Properties

        /// <summary>
        /// Setting this flag does not re-run the filter by itself.
        /// </summary>
        public bool AssignedToMe { get; set; }

        public RecordFilterType ExamRecordState
        {
            get => _examRecordState;
            // Only a real change triggers InternalExecute, so assigning the current state again
            // does no work.
            set
            {
                if (_examRecordState != value)
                {
                    _examRecordState = value;
                    this.InternalExecute();
                }
            }
        }

        #endregion
        
        #region Ctors

        public ExamRecordFilter()
        {
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            // The parameter is dereferenced on the next line, so a null result throws during
            // construction.
            _searchInterval = systemManager.GetParameter<EnumStringParameter>("SearchInterval");
            _searchInterval.ValueChanged += this.OnSearchIntervalValueChanged;
            // Written to the field rather than the property, so construction does not run the
            // filter.
            _examRecordState = RecordFilterType.ToDo;
        }

        #endregion

        #region Methods

        private void OnSearchIntervalValueChanged(object sender, EventArgs eventArgs)
        {
            this.SetDefaultTimeRangeFromSystem();
            this.InternalExecute();
        }

        /// <summary>
        /// If the parameter value does not parse as a SearchInterval, StartTime and EndTime are
        /// left unchanged. Intervals are counted in fixed days, so OneMonth is always 30 days and
        /// ThreeYears is 1095.
        /// </summary>
        private void SetDefaultTimeRangeFromSystem()
        {
            SearchInterval interval;
            if (Enum.TryParse(_searchInterval.Value, out interval))
            {
                // Stays 1 for any interval not listed below, which produces a range covering today
                // only.
                var num = 1;
                switch (interval)
                {
                    case SearchInterval.OneWeek:
                        num = 7;
                        break;
                    case SearchInterval.OneMonth:
                        num = 30;
                        break;
                    case SearchInterval.OneYear:
                        num = 365;
                        break;
                    case SearchInterval.ThreeYears:
                        num = 1095;
                        break;
                }
                var now = DateTime.Today;
                // For example, with OneWeek the range runs from midnight seven days ago to today
                // at 23:59:59, which spans eight calendar days.
                EndTime = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59);
                StartTime = num > 1 ? now.AddDays(-num) : now;
            }
        }

        protected override void SetDefaults()
        {
            this.SetDefaultTimeRangeFromSystem();
            AssignedToMe = false;
            base.SetDefaults();
        }

        public override void Dispose()
        {
            _searchInterval.ValueChanged -= OnSearchIntervalValueChanged;
            base.Dispose();
        }

        #endregion
    }
}
