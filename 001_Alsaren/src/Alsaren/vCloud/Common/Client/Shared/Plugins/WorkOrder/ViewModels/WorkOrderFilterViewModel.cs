/*
 * Binds a work-order filter to the UI. The text properties write straight through to the
 * IWorkOrderFilter. One selectable option is built for each WorkOrderState and WorkOrderSource
 * name. Toggling an option raises IsSelectedChanged, which adds that value to, or removes it from,
 * the filter's WorkOrderStates or WorkOrderSources without creating duplicates. Reset re-announces
 * the text properties after the base reset, and Dispose unhooks every option handler.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    using global::System;
    using global::System.Collections.Generic;
    using Common.ViewModels;
    using Managers.Interfaces;
    using Protocol.Infrastructures;

    public class WorkOrderFilterViewModel : AssignedTerminalsFilterViewModel
    {
        /// <summary>
        /// Redeclared with new to hold the constructor's filter typed as IWorkOrderFilter, which
        /// gives access to the work-order specific members.
        /// </summary>
        private new readonly IWorkOrderFilter _filter;

        public string PatientName
        {
            get => _filter.PatientName;
            set
            {
                if (_filter.PatientName != value)
                {
                    _filter.PatientName = value;
                    OnPropertyChanged(() => PatientName);
                }
            }
        }

        public string PatientIdentityCardId
        {
            get => _filter.PatientIdentityCardId;
            set
            {
                if (_filter.PatientIdentityCardId != value)
                {
                    _filter.PatientIdentityCardId = value;
                    OnPropertyChanged(() => PatientIdentityCardId);
                }
            }
        }

        public string SourceName
        {
            get => _filter.SourceName;
            set
            {
                if (_filter.SourceName != value)
                {
                    _filter.SourceName = value;
                    OnPropertyChanged(() => SourceName);
                }
            }
        }

        public IReadOnlyList<WorkOrderStateViewModel> StateOptions { get; }

        public IReadOnlyList<WorkOrderSourceViewModel> SourceOptions { get; }

        public WorkOrderFilterViewModel(IWorkOrderFilter filter) : base(filter)
        {
            _filter = filter;
            // Options start selected through their backing field, so no event fires while they are
            // built. Nothing is added to the filter here, and its initial collections are left as
            // they are.
            var states = new List<WorkOrderStateViewModel>();
            foreach (var name in Enum.GetNames(typeof(WorkOrderState)))
            {
                // Each name is parsed back to its value. Two names that share one value would
                // produce two options for that value.
                var viewModel = new WorkOrderStateViewModel((WorkOrderState)Enum.Parse(typeof(WorkOrderState), name));
                viewModel.IsSelectedChanged += OnStateIsSelectedChanged;
                states.Add(viewModel);
            }
            StateOptions = states;

            var sources = new List<WorkOrderSourceViewModel>();
            foreach (var name in Enum.GetNames(typeof(WorkOrderSource)))
            {
                var viewModel = new WorkOrderSourceViewModel((WorkOrderSource)Enum.Parse(typeof(WorkOrderSource), name));
                viewModel.IsSelectedChanged += OnSourceIsSelectedChanged;
                sources.Add(viewModel);
            }
            SourceOptions = sources;
        }

        private void OnSourceIsSelectedChanged(object sender, WorkOrderSource workOrderSource)
        {
            // A sender that is not a WorkOrderSourceViewModel is treated like a deselection and
            // removes the value.
            var viewModel = sender as WorkOrderSourceViewModel;
            if (viewModel != null && viewModel.IsSelected)
            {
                // The Contains check keeps the collection free of duplicates when a value is
                // selected again.
                if (!_filter.WorkOrderSources.Contains(workOrderSource))
                {
                    _filter.WorkOrderSources.Add(workOrderSource);
                }

                return;
            }

            // Deselecting a value that is not present does nothing.
            if (_filter.WorkOrderSources.Contains(workOrderSource))
            {
                _filter.WorkOrderSources.Remove(workOrderSource);
            }
        }

        private void OnStateIsSelectedChanged(object sender, WorkOrderState workOrderState)
        {
            var viewModel = sender as WorkOrderStateViewModel;
            if (viewModel != null && viewModel.IsSelected)
            {
                if (!_filter.WorkOrderStates.Contains(workOrderState))
                {
                    _filter.WorkOrderStates.Add(workOrderState);
                }
                return;
            }

            if (_filter.WorkOrderStates.Contains(workOrderState))
            {
                _filter.WorkOrderStates.Remove(workOrderState);
            }
        }

        protected override void OnExecuteResetCommand(object o)
        {
            base.OnExecuteResetCommand(o);
            // After the base reset, these three properties are re-announced so bound views read
            // them again from the filter. The option lists are not touched here.
            OnPropertyChanged(() => PatientName);
            OnPropertyChanged(() => PatientIdentityCardId);
            OnPropertyChanged(() => SourceName);
        }

        public override void Dispose()
        {
            // Handlers are detached from every option so that no option calls back into this view
            // model after disposal.
            base.Dispose();
            foreach (var option in StateOptions)
            {
                option.IsSelectedChanged -= OnStateIsSelectedChanged;
            }

            foreach (var option in SourceOptions)
            {
                option.IsSelectedChanged -= OnSourceIsSelectedChanged;
            }
        }
    }
}
