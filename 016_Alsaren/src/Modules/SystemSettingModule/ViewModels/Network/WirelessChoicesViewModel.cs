/*
 * Holds the wireless networks listed for one interface, keyed by name, together with a selected
 * entry and a separate current entry. InsertNetwork and RemoveNetwork are fed by the interface
 * view model as networks appear and disappear. Assigning SelectedNetwork through its property
 * calls ChangeToSelectedNetwork on the new item, which may start a connection. Code that must mark
 * a selection without that side effect writes the field directly. Refresh only asks the interface
 * info to scan again.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Services.SystemServices.ManagedNetwork;


namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    public class WirelessChoicesViewModel : ChoicesViewModel
    {
        private readonly WirelessInterfaceInfo _wirelessInterfaceInfo;
        readonly ObservableCollection<WirelessNetworkViewModel> _networks;
        private WirelessNetworkViewModel _selectedNetwork;
        private WirelessNetworkViewModel _currentNetwork;

        public ObservableCollection<WirelessNetworkViewModel> Networks
        {
            get { return _networks; }
        }
        private readonly string _currentWirelessNetwork = "CurrentWirelessNetwork";
        public string CurrentWirelessNetwork
        {
            get { return _currentWirelessNetwork; }
        }
        private readonly string _wirelessNetworkList = "WirelessNetworkList";
        public string WirelessNetworkList
        {
            get { return _wirelessNetworkList; }
        }
        public WirelessNetworkViewModel SelectedNetwork
        {
            get { return _selectedNetwork; }
            set
            {
                // Reference comparison: re-assigning the same instance does nothing, so it cannot
                // trigger a second connection attempt.
                if (_selectedNetwork == value)
                    return;
                _selectedNetwork = value;
                RaisePropertyChanged(() => SelectedNetwork);
                // A null assignment only clears the selection; the network call happens only for a
                // real item.
                if (_selectedNetwork != null)
                {
                    _selectedNetwork.ChangeToSelectedNetwork();
                }
            }
        }

        public WirelessNetworkViewModel CurrentNetwork
        {
            get { return _currentNetwork; }
            set
            {
                if (_currentNetwork == value)
                    return;
                _currentNetwork = value;
                RaisePropertyChanged(() => CurrentNetwork);
            }
        }

        public ButtonCommand Refresh
        {
            get; private set;
        }
        public WirelessChoicesViewModel(string name, WirelessInterfaceInfo wirelessInterfaceInfo)
            : base(name, false)
        {
            _networks = new ObservableCollection<WirelessNetworkViewModel>();
            _wirelessInterfaceInfo = wirelessInterfaceInfo;

            Refresh = new ButtonCommand("Refresh", OnExcuteRefreshNetwork);
        }

        void OnExcuteRefreshNetwork(object obj)
        {
         // Only requests a scan; nothing in this method changes Networks.
         _wirelessInterfaceInfo.ScanWirelssNetworks();
        }

        internal void InsertNetwork(WirelessNetwork addedItem)
        {

            // Entries are matched by name, so a second network with an existing name is ignored
            // even if it is a different object.
            var temp = Networks.FirstOrDefault(x => x.Name == addedItem.Name);
            if (temp == null)
            {
                var vm = new WirelessNetworkViewModel(addedItem, _wirelessInterfaceInfo);
                // The "Others" entry is appended while other networks go to index 0, so it stays
                // last; inserting A, Others, then B yields B, A, Others.
                if (addedItem.Name == "Others")
                {
                    _networks.Add(vm);
                }
                else
                {
                    _networks.Insert(0, vm);
                }
                // Selecting a network starts a connection attempt. If nothing is selected, the
                // first inserted network is marked as selected without starting a connection.
                if (addedItem == _wirelessInterfaceInfo.CurrentWirelessNetwork)
                {
                    SelectedNetwork = vm;
                }
                // Skipped when the previous check already selected this item, or when an earlier
                // item is selected.
                if (SelectedNetwork == null)
                {
                    _selectedNetwork = vm;
                    RaisePropertyChanged(() => SelectedNetwork);
                }
            }

        }

        internal void RemoveNetwork(WirelessNetwork  removedItem)
        {
            // Matched by name rather than by reference, so a different object with the same name
            // still removes the entry.
            var temp = Networks.FirstOrDefault(x => x.Name == removedItem.Name);
            if (temp != null)
            {
                if (temp == SelectedNetwork)
                {
                    // Goes through the property, so the newly selected entry's
                    // ChangeToSelectedNetwork runs and may start a connection.
                    SelectedNetwork = Networks.FirstOrDefault();
                }
                _networks.Remove(temp);
            }
        }

       
        
        void OnSelectedNetworkChanging(WirelessNetworkViewModel wirelessNetworkViewModel)
        {
        }

        void OnSelectedNetworkChanged()
        {

            if (_selectedNetwork != null)
            {
                _selectedNetwork.ChangeToSelectedNetwork();
            }
        }
    }
}
