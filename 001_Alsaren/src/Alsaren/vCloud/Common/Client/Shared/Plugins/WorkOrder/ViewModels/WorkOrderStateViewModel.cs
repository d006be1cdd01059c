/*
 * Represents one WorkOrderState as a checkable option that starts selected. It raises
 * IsSelectedChanged, carrying its State, only when IsSelected actually changes value.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    using global::System;
    using Common.ViewModels;
    using Protocol.Infrastructures;

    public class WorkOrderStateViewModel : ViewModel
    {
        private bool _isSelected;

        public WorkOrderState State { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnIsSelectedChanged(State);
                }
            }
        }

        public event EventHandler<WorkOrderState> IsSelectedChanged;

        public WorkOrderStateViewModel(WorkOrderState state)
        {
            State = state;
            // Starting selected through the field raises no event, so the first notification
            // listeners get is a deselection.
            _isSelected = true;
        }

        protected virtual void OnIsSelectedChanged(WorkOrderState e)
        {
            IsSelectedChanged?.Invoke(this, e);
        }
    }
}
