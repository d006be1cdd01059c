/*
 * Holds a page's tabs in an observable collection a tab view can bind to, plus the selected tab,
 * which notifies only on a real change.
 */
using System.Collections.ObjectModel;

namespace Alsaren.vCloud.Common.Client.Shared.Common.ViewModels
{
    /// <summary>
    /// Page made of tabs, with the tab shown now.
    /// </summary>
    public abstract class TabControlViewModel : BasePageViewModel
    {
        private TabItemViewModel _selectedTabItem;

        public ObservableCollection<TabItemViewModel> TabItems { get; } = new ObservableCollection<TabItemViewModel>();

        public TabItemViewModel SelectedTabItem
        {
            get { return _selectedTabItem; }
            set
            {
                // TabItemViewModel defines no == here, so this compares references; reselecting
                // the same tab raises nothing.
                if (_selectedTabItem != value)
                {
                    _selectedTabItem = value;
                    OnPropertyChanged(() => SelectedTabItem);
                }
            }
        }
    }
}
