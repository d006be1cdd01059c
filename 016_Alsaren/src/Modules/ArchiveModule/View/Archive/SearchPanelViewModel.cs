/*
 * Turns one free-text search condition into two expression filters, one over patients and one over
 * exams, and announces them through PatientFilterChanged and then ExamFilterChanged. Each edit of
 * Condition schedules a delayed search; the Search command runs it at once through the message box
 * service. The filters are kept as expressions because the patient filter calls EntityFunctions,
 * which only Entity Framework can translate into a query. Subscribers read PatientFilter and
 * ExamFilter while handling the events.
 */
using System;
using System.Data.Entity.Core.Objects;
using System.Linq.Expressions;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.MessageService;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    /// <summary>
    /// The ViewModel for Search Panel
    /// </summary>
    public class SearchPanelViewModel : ViewModel
    {
        /// <summary>
        /// Backing field for Condition, assigned directly in the constructor so the setter's
        /// notification and scheduling are skipped there.
        /// </summary>
        private string _condition;

        /// <summary>
        /// Runs ExecuteSearch after a pause following an edit; ExecuteSearch cancels it, so a
        /// search already done is not repeated by a pending timed one.
        /// </summary>
        private readonly DelayAction _searchDelayAction;

        /// <summary>
        /// Gets a value indicating whether or not including exam tables
        /// </summary>
        public bool IncludeExamTables { get; private set; }

        /// <summary>
        /// Can be null once FindAllMatchedPatients returns, since that method clears it after
        /// raising its event.
        /// </summary>
        public Expression<Func<PatientInfo, bool>> PatientFilter { get; private set; }

        public Expression<Func<ExamInfo, bool>> ExamFilter { get; private set; }

        /// <summary>
        /// Occurs when patient filter changed.
        /// </summary>
        public event EventHandler PatientFilterChanged;

        /// <summary>
        /// Occurs when exam filter changed.
        /// </summary>
        public event EventHandler ExamFilterChanged;


        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>
        /// The condition.
        /// </value>
        public string Condition
        {
            get
            {
                return _condition;
            }

            // Every assignment, even of an unchanged value, notifies and schedules a search; an
            // empty value also resets both filters to match everything.
            set
            {
                _condition = value;

                RaisePropertyChanged(() => Condition);

                OnConditionChanged();
            }
        }

        /// <summary>
        /// Gets or sets the search command.
        /// </summary>
        /// <value>
        /// The search command.
        /// </value>
        public ButtonCommand SearchCommand { get; set; }

        /// <summary>
        /// Gets or sets the search reset command.
        /// </summary>
        /// <value>
        /// The search reset command.
        /// </value>
        public ButtonCommand SearchResetCommand { get; set; }

        public SearchPanelViewModel()
        {
            SearchCommand = new ButtonCommand("Search", SearchCommandExecute)
            {
                Description = "Search",
                IsEnabled = true
            };

            SearchResetCommand = new ButtonCommand("SearchIcon", SearchResetCommandExecute)
            {
                Description = "SearchIcon",
                IsEnabled = true
            };



            _condition = string.Empty;
            // Stays true except while SearchResetCommandExecute runs its immediate search.
            IncludeExamTables = true;

            // Match-all filters, so subscribers get every row before any search has run.
            PatientFilter = x => true;
            ExamFilter = x => true;

            // The key is read from the Search section, with 1000 passed as the default.
            var timeout = ResourceManager.GetValue("Search", "AutoSearchTimeout", 1000);
            _searchDelayAction = new DelayAction(timeout, DispatcherPriority.Normal, ExecuteSearch, null);
        }

        /// <summary>
        /// Controls the logic to execute.
        /// </summary>
        /// <param name="e">The command parameter.</param>

        protected virtual void SearchCommandExecute(Object e)
        {
            IMessageBoxService messageService = ServiceManager.Instance.GetService<IMessageBoxService>();
            // Unlike the timed path, the button runs ExecuteSearch right away instead of waiting
            // for the delay.
            messageService.DoModalAction(ExecuteSearch);
        }

        protected virtual void OnConditionChanged()
        {
            // An empty condition resets both filters at once; a non-empty one leaves the previous
            // filters until ExecuteSearch rebuilds them.
            if (string.IsNullOrEmpty(_condition))
            {
                PatientFilter = x => true;
                ExamFilter = x => true;
            }

            // Guards the case where no delay action exists yet.
            if (_searchDelayAction != null)
            {
                _searchDelayAction.BeginInvoke();
            }
        }

        /// <summary>
        /// Publishes an outside filter for one event only: handlers must read PatientFilter during
        /// PatientFilterChanged, because it is set to null right after and ExamFilterChanged is not
        /// raised.
        /// </summary>
        public void FindAllMatchedPatients(Expression<Func<PatientInfo, bool>> filter)
        {
            PatientFilter = filter;
            OnPatientFilterChanged();

            PatientFilter = null;
        }

        protected void OnPatientFilterChanged()
        {
            // Copied to a local so that a handler removed between the check and the call cannot
            // cause a null reference.
            var handler = PatientFilterChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void ExecuteSearch()
        {
            if (_searchDelayAction != null)
            {
                // Cancelling first means a button search also drops a pending timed one for the
                // same text.
                _searchDelayAction.Cancel();
            }

            // For an empty or whitespace condition the filters are not rebuilt, yet both events
            // still fire. Empty text was already reset to match-all by OnConditionChanged, while
            // whitespace-only text keeps whatever filters were last built.
            if (!string.IsNullOrWhiteSpace(Condition))
            {
                int intCondition;
                DateTime timeCondition;
                var isInt = int.TryParse(Condition, out intCondition);
                // The text is parsed as both a number and a date. For "42", isInt is true, and 42
                // is compared with DbAge, the year of LastDate and the year of ExamDate. The
                // lambdas reach Condition through this, so they read its value when a query runs,
                // while the parsed flags and values stay as they are here. For a date, LastDate is
                // shifted by the local base UTC offset in minutes before its calendar day is
                // compared.
                var isDateTime = DateTime.TryParse(Condition, out timeCondition);

                //病历表的过滤条件
                PatientFilter = x => x.PatientId.Contains(Condition)
                                     || isInt && x.DbAge == intCondition
                                     || x.SecondId.Contains(Condition)
                                     || x.FamilyName.Contains(Condition)
                                     || x.FirstName.Contains(Condition)
                                     || isDateTime && x.BirthDay.HasValue
                                        && x.BirthDay.Value.Year == timeCondition.Year
                                        && x.BirthDay.Value.Month == timeCondition.Month
                                        && x.BirthDay.Value.Day == timeCondition.Day
                                     || isInt && x.LastDate.HasValue
                                        && x.LastDate.Value.Year == intCondition
                                     || isDateTime && x.LastDate.HasValue
                                        && (EntityFunctions.DiffDays(EntityFunctions.AddMinutes(x.LastDate, (int)TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes), timeCondition) == 0);

                //检查表的过滤条件
                ExamFilter = x => (x.PerformingPhysician != null && x.PerformingPhysician.Contains(Condition))
                                  || (x.Operator != null && x.Operator.Contains(Condition))
                                  || (x.ReferringPhysician != null && x.ReferringPhysician.Contains(Condition))
                                  || (isInt && x.ExamDate.Year == intCondition)
                                  || (isDateTime && x.ExamDate.Year == timeCondition.Year
                                  && x.ExamDate.Month == timeCondition.Month
                                  && x.ExamDate.Day == timeCondition.Day);
            }

            // The patient event fires before the exam event, so patient subscribers update first.
            OnPatientFilterChanged();

            var handler = ExamFilterChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void SearchResetCommandExecute(Object e)
        {
            if (!string.IsNullOrWhiteSpace(Condition))
            {
                // IncludeExamTables is false only while this method runs. Setting Condition resets
                // the filters and schedules a search, which the immediate search then cancels.
                IncludeExamTables = false;
                Condition = string.Empty;
                SearchCommandExecute(e);
                IncludeExamTables = true;
            }
            else
            {
                // Whitespace-only text lands here too and is left unchanged; only a change
                // notification is raised.
                RaisePropertyChanged(() => Condition);
            }
        }
    }
}
