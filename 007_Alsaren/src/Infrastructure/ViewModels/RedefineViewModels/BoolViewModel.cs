/*
 * Exposes a two-state check value whose state follows the inherited Index: index 0 maps to
 * unchecked and 1 to checked through the values table. Invoking it as an ICommand toggles the
 * index. Each real change of IsChecked raises PreIsCheckedChange, then IsCheckedChanged, then the
 * property notification.
 */
using System.Windows.Input;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.Enums;
using System;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.ViewModels.RedefineViewModels
{
    public class BoolViewModel : NamedViewModelBase, IIconHost, IIsCheckedAware, ICommand
    {
        private static readonly bool[] DefaultValues = new[] {false, true};
        private bool _isChecked;
        private bool[] _values;
        private IconEnum _icon;

        public event EventHandler IsCheckedChanged;
        public event EventHandler CanExecuteChanged;
        public event EventHandler PreIsCheckedChange;

        public IconEnum Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    RaisePropertyChanged(() => Icon);
                }
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    // This is raised before the field changes, so handlers still read the old
                    // value.
                    OnPreIsCheckedChange();
                    _isChecked = value;
                    OnIsCheckedChanged();
                    RaisePropertyChanged(()=>IsChecked);
                }
            }
        }

        public BoolViewModel(string name):base(name)
        {
            _values = DefaultValues;
        }

        protected virtual void OnIsCheckedChanged()
        {
            var handler = IsCheckedChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnPreIsCheckedChange()
        {
            var handler = PreIsCheckedChange;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public override void UpdateValues(params string[] items)
        {
            base.UpdateValues(items);
        }

        #region overrides of RedefinedViewModelBase

        protected override void OnIndexChanged()
        {
            // Index must be 0 or 1 here, because the table has only two entries.
            IsChecked = _values[Index];
        }
        #endregion

        #region Implementation of ICommand

        void ICommand.Execute(object parameter)
        {
            // Any index above 0 goes to 0, otherwise to 1. With an Adapter attached or
            // CanChangeIndex false, Index may not change right away, so the next line reassigns
            // IsChecked from whatever Index now holds.
            Index = (Index > 0) ? 0 : 1;
            IsChecked = _values[Index];
        }
        bool ICommand.CanExecute(object parameter)
        {
            return true;
        }

        #endregion
    }
}
