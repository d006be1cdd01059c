/*
 * Exposes an IExamRecordFilter to the filter page. ExamRecordState and AssignedToMe read and write
 * the filter directly, so the filter object holds the state and this view model only adds change
 * notifications. OnExecuteSearch raises SearchHandler so a listener can run the query with the
 * current filter.
 */
using System;

using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Protocol.Infrastructures;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels
{
    public class FilterViewModel : AssignedTerminalsFilterViewModel, IFilterPageViewModel
    {
        private readonly IExamRecordFilter _examRecordFilter;

        public FilterViewModel(IExamRecordFilter examRecordFilter) : base(examRecordFilter)
        {
            _examRecordFilter = examRecordFilter;
        }

        public event EventHandler ClosedRequest;

        public bool IsClosed { get; set; }

        public event EventHandler SearchHandler;

        public RecordFilterType ExamRecordState
        {
            get => _examRecordFilter.ExamRecordState;
            set
            {
                // Writes through to the filter only on a real change, and only then raises the
                // notification.
                if (_examRecordFilter.ExamRecordState != value)
                {
                    _examRecordFilter.ExamRecordState = value;
                    OnPropertyChanged(() => ExamRecordState);
                }
            }
        }

        public bool AssignedToMe
        {
            get => _examRecordFilter.AssignedToMe;
            set
            {
                if (_examRecordFilter.AssignedToMe != value)
                {
                    _examRecordFilter.AssignedToMe = value;
                    OnPropertyChanged(() => AssignedToMe);
                }
            }
        }

        /// <summary>
        /// After the base reset runs, an AssignedToMe notification follows so bindings re-read that
        /// value from the filter.
        /// </summary>
        protected override void OnExecuteResetCommand(object o)
        {
            base.OnExecuteResetCommand(o);
            OnPropertyChanged(() => AssignedToMe);
        }

        public void OnExecuteSearch()
        {
            SearchHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
