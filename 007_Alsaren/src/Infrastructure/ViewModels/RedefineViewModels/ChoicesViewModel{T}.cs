/*
 * Holds a list of items of any type. Unlike the string version, it derives from ViewModel and
 * keeps its own selection index. SelectedIndex writes pass through OnIndexChanging, which accepts
 * only a new index inside the list and otherwise re-raises the current selection so bound controls
 * snap back. UpdateItems replaces the list, resets the selection to -1 and raises ItemsUpdated
 * while a flag makes selection writes ignored.
 */
using System.Collections;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using System;

namespace Alsaren.Infrastructure.ViewModels.RedefineViewModels
{
    public class ChoicesViewModel<T> : ViewModel,ISelector, IItemsSource
    {
        private int _rows;
        private int _columns;
        private bool _isUpdatingItems = false;   // in update items, avoid sendback 

        public IReadableList<T> Items { get; private set; }
        public event EventHandler SelectItemChanged;
        public event EventHandler ItemsUpdated;
        private int _selectedIndex = -1;

        public ChoicesViewModel(string name, int defaultSelectedItem, IEnumerable<T> items)
            : this(name)
        {
            // Items are loaded before the default index is applied, because an index is accepted
            // only if it lies within Items.
            UpdateItems(items);
            SelectedIndex = defaultSelectedItem;
        }

        public ChoicesViewModel(string name )
        {
            Description = name;
        }

        public void OnItemsUpdated(EventArgs e)
        {
            EventHandler handler = ItemsUpdated;
            if (handler != null) handler(this, e);
        }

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


        public void UpdateItems(IEnumerable<T> displayValues)
        {
            // The selection is reset to -1 below without any notification, so a caller must set
            // SelectedIndex again afterwards, as the item-taking constructor does.
            Items = new NotificationList<T>(displayValues);
            
            // Update properties
            _selectedIndex = -1;
            // With the flag set, selection writes made by handlers of these notifications are
            // ignored; for example, a bound control reacting to its new source cannot change the
            // selection.
            _isUpdatingItems = true;
            RaisePropertyChanged(() => Items);
            RaisePropertyChanged(() => ItemSource);
            // Notify updated items
            OnItemsUpdated(EventArgs.Empty);

            _isUpdatingItems = false;
        }


        public void UpdateItems(params T[] displayValues)
        {
            Items = new NotificationList<T>(displayValues);

            // Update properties
            _selectedIndex = -1;
            _isUpdatingItems = true;
            RaisePropertyChanged(() => Items);
            RaisePropertyChanged(() => ItemSource);
            // Notify updated items
            OnItemsUpdated(EventArgs.Empty);

            _isUpdatingItems = false;
        }
       

        public object ItemSource { get { return Items; } }

        public object SelectedItem {
            get
            {
                // Before any UpdateItems call the index is -1. The bounds test therefore fails on
                // its first part, and Items, still null, is not read.
                if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                {
                    return Items[SelectedIndex];
                }
                return null;
            }
            set
            {
                // An item that is not in the list gives -1, which SelectedIndex refuses, so the
                // selection stays unchanged.
                int index = Items.IndexOf((T)value);
                SelectedIndex = index;
            }
        }

        public T SelectedValue
        {
            get 
            {
                if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                {
                    return Items[SelectedIndex];
                }
                return default(T);
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (OnIndexChanging(value))
                {
                    _selectedIndex = value;
                    OnIndexChanged();
                }
                
            }
        }

        private bool OnIndexChanging(int index)
        {
            if (_isUpdatingItems)
                return false;
    
            // Example with three items and index 1 selected: 2 is accepted, while 1, -1 and 3 are
            // refused and only re-notified. Once set, the selection cannot return to -1 through
            // this setter. Items is read only when the index differs from the current one, so the
            // list must be loaded before such a write.
            if (!(_selectedIndex != index && index >= 0 && index < Items.Count))
            {
                RaisePropertyChanged(() => SelectedIndex);
                RaisePropertyChanged(() => SelectedItem);
                return false;
            }
            return true;
        }

        private void OnIndexChanged()
        {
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
