/*
 * One selectable numeric option in an optional-value list, which reports its own selection to the
 * owning IOptionalVM.
 */
using System.Linq.Expressions;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Results;
using Alsaren.Modules.MeasureModule.View.Specifics;

namespace Alsaren.Modules.MeasureModule.View.Specifics
{
    public class OptionalValueVM : ViewModel
    {
        private bool _isSelected;
        private IOptionalVM _parentVM;
        private double _value;

        public OptionalValueVM(double value, IOptionalVM parent)
        {
            Value = value;
            _parentVM = parent;
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            // Notifies on every set, even when the value is unchanged.
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                // Only selecting reports to the parent; clearing the flag does not, and the parent
                // must be non-null when it is selected.
                if (_isSelected)
                {
                    //update others' status.
                    _parentVM.UpdateSelecteValue(this);
                }
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }
    }
}
