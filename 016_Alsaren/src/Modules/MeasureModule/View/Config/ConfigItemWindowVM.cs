/*
 * Backs a modal window that opens on one configuration item view model and tracks which item in
 * its list is selected. A command fed by a routed UI event picks the item that raised the event
 * and makes it the selection.
 */
namespace Alsaren.Modules.MeasureModule.View.Config
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using Alsaren.Infrastructure.Commands;
    using Alsaren.Infrastructure.ViewModels;

    public class ConfigItemWindowVM : ModalUiViewModel
    {
        private ConfigItemVM _selectedItem;

        public ObservableCollection<ConfigItemVM> ItemVMs { get; private set; }

        public ConfigItemVM SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            // Clears the flag on the old item before setting it on the new one, so this setter
            // leaves at most one item flagged. It raises no change notification itself.
            private set
            {
                if (_selectedItem != value)
                {
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsSelected = false;
                    }

                    _selectedItem = value;

                    if (_selectedItem != null)
                    {
                        _selectedItem.IsSelected = true;
                    }
                }
            }
        }

        public Command SelectItemCommand { get; private set; }

        public ConfigItemWindowVM(ConfigItemVM refItemVM)
        {
            Description = refItemVM.Description;

            // The list starts with only the item the window was opened for, and that item is
            // selected at once.
            ItemVMs = new ObservableCollection<ConfigItemVM>() { refItemVM };
            SelectedItem = refItemVM;
            Cancel.Description = "Back";

            SelectItemCommand = new Command("SelectItem", OnSelectItemCommandExecuted);
        }

        /// <summary>
        /// Works only with RoutedEventArgs and uses the event's OriginalSource. The derived types
        /// are tried before ConfigItemVM, and a source of any other type is ignored.
        /// </summary>
        private void OnSelectItemCommandExecuted(object obj)
        {
            var args = obj as RoutedEventArgs;
            if (args != null)
            {
                ConfigItemVM item = null;
                item = args.OriginalSource as ConfigMultiMethodItemVM;
                if (item == null)
                {
                    item = args.OriginalSource as ConfigProtocolItemVM;
                    if (item == null)
                    {
                        item = args.OriginalSource as ConfigItemVM;
                    }
                }

                if (item != null)
                {
                    SelectedItem = item;
                    // Raised here because the private setter does not notify.
                    RaisePropertyChanged(() => SelectedItem);
                }
            }
        }
    }
}
