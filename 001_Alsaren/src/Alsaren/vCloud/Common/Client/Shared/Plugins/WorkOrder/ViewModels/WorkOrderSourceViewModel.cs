/*
 * Represents one WorkOrderSource as a checkable option that starts selected. It raises
 * IsSelectedChanged, carrying its Source, only when IsSelected actually changes value.
 */
namespace Alsaren.vCloud.Common.Client.Shared.Plugins.WorkOrder.ViewModels
{
    using global::System;
    using Common.ViewModels;
    using Protocol.Infrastructures;

    public class WorkOrderSourceViewModel : ViewModel
    {
        private bool _isSelected;

        public WorkOrderSource Source { get;  }

        public event EventHandler<WorkOrderSource> IsSelectedChanged;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnIsSelectedChanged(Source);
                }
            }
        }
        
        public WorkOrderSourceViewModel(WorkOrderSource source)
        {
            Source = source;
            // Setting the field instead of the property means the initial selection raises no
            // event, so the first notification listeners get is a deselection.
            _isSelected = true;
        }

        protected virtual void OnIsSelectedChanged(WorkOrderSource e)
        {
            IsSelectedChanged?.Invoke(this, e);
        }

    }
}
