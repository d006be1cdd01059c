/*
 * Presents a named list of display strings as a selectable choice, with the selection held in the
 * inherited Index. UpdateValues swaps in a new list. While a guard flag is set, it pulses the
 * selected index through -1 and back so bound controls re-read it, and index writes arriving
 * during that window are dropped. Negative indexes are refused by re-raising the current selection
 * instead of storing it.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using System;

namespace Alsaren.Infrastructure.ViewModels.RedefineViewModels
{
    public class ChoicesViewModel : NamedViewModelBase, ISelector, IItemsSource
    {
        private int _rows;
        private int _columns;

        public IReadableList<string> Values { get; private set; }

        public event EventHandler SelectItemChanged;

        public int Rows
        {
            get { return _rows; }
            set
            {
                if (_rows != value)
                {
                    _rows = value;
                    RaisePropertyChanged(() => Rows);
                }
            }
        }
        public int Columns
        {
            get { return _columns; }
            set
            {
                if (_columns != value)
                {
                    _columns = value;
                    RaisePropertyChanged(() => Columns);
                }
            }
        }




        public object ItemSource { get { return Values;} }

        /// <summary>
        /// This gets and sets the index as a boxed int, not the string. Assigning a value that is
        /// not an int throws on the cast.
        /// </summary>
        public object SelectedItem
        {
            get { return Index; }
            set { Index = (int)value; }
        }
        public int SelectedIndex
        {
            get { return Index; }
            set { Index = value; }
        }

        public bool IsDisplayShort { get; private set; }

        private bool _isUpdatingItems = false;   // in update items, avoid sendback 
        public ChoicesViewModel(string name, bool isShort = false)
            : base(name)
        {
            IsDisplayShort = isShort;
        }

        public override void UpdateValues(params string[] displayValues)
        {
            // update display values in base class
            base.UpdateValues(displayValues);

            // Values use to display in combox / upDown.
            Values = new NotificationList<string>(displayValues);

            _isUpdatingItems = true;
          

            try
            {
                RaisePropertyChanged(() => Values);
                RaisePropertyChanged(() => ItemSource);
                // Setting _index directly skips the Index setter, so these two notifications only
                // force bindings to refresh: first with -1, then with the kept selection against
                // the new list.
                int selectedIndex = SelectedIndex;
                _index = -1;
                RaisePropertyChanged(() => SelectedIndex);
                _index = selectedIndex;
                RaisePropertyChanged(() => SelectedIndex);
            }
            finally { _isUpdatingItems = false; }
        }

        protected override void OnIndexChanging(int index)
        {
            if (_isUpdatingItems)
                return;

            // A negative index is not stored; raising the three properties makes bindings read the
            // unchanged value back. Only negative values are refused here, not values past the end
            // of Values.
            if (index < 0)
            {
                RaisePropertyChanged(() => Index);
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedItem);
            }
            else
            {
                base.OnIndexChanging(index);
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        protected override void OnIndexChangingToAdapter(int index)
        {
            if (_isUpdatingItems)
                return;

            // This is the same refusal as in OnIndexChanging. Non-negative values go to the
            // adapter instead of being stored here.
            if (index < 0)
            {
                RaisePropertyChanged(() => Index);
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedItem);
            }
            else
                base.OnIndexChangingToAdapter(index);
        }

        protected override void OnIndexChanged()
        {
            base.OnIndexChanged();
            // SelectItemChanged fires before the property notifications.
            OnSelectItemChanged();
            RaisePropertyChanged(() => SelectedIndex);
            RaisePropertyChanged(() => SelectedItem);
        }

        private void OnSelectItemChanged()
        {
            var handler = SelectItemChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
