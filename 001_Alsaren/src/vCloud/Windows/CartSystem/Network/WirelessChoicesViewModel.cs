/*
 * Keeps a selectable list of wireless networks for one wireless adapter. It is seeded from the
 * networks passed in and then follows the adapter's WirelessNetworkCollectionChanged events.
 * Updates run through the main dispatcher and match entries by network name. The Refresh command
 * asks the adapter to rescan, and results arrive through that same event. Dispose detaches the
 * event and disposes each network entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using WirelessNetwork = Alsaren.Services.SystemServices.ManagedNetwork.WirelessNetwork;

namespace vCloud.Windows.CartSystem.Network
{
    public class WirelessChoicesViewModel : ChoicesViewModel, IDisposable
    {
        private readonly WirelessInterfaceInfo _wirelessInterfaceInfo;
        private readonly ObservableCollection<WirelessNetworkViewModel> _networks;
        private readonly IPlatformManager _platformManager;

        public ObservableCollection<WirelessNetworkViewModel> Networks
        {
            get { return _networks; }
        }

        private WirelessNetworkViewModel _selectedNetwork;
        private WirelessNetworkViewModel _currentNetwork;

        public ButtonCommand Refresh { get; private set; }

        private readonly string _currentWirelessNetwork = "CurrentWirelessNetwork";
        private readonly string _wirelessNetworkList = "WirelessNetworkList";

        public WirelessChoicesViewModel(string name, WirelessInterfaceInfo wirelessInterfaceInfo, IEnumerable<WirelessNetwork> wirelessNetworks)
          : base(name, false)
        {
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            // Every entry is wrapped with the same interface info so it can act on that adapter.
            var validNetworks = wirelessNetworks.Select(m => new WirelessNetworkViewModel(m, wirelessInterfaceInfo));
            _networks = new ObservableCollection<WirelessNetworkViewModel>(validNetworks);

            _wirelessInterfaceInfo = wirelessInterfaceInfo;

            Refresh = new ButtonCommand("Refresh", OnExecuteRefreshNetwork, null, null);

            // Removed again in Dispose; without that, the adapter info keeps this list alive.
            _wirelessInterfaceInfo.WirelessNetworkCollectionChanged += WirelessNetworkCollectionChanged;
        }

        /// <summary>
        /// Removals are applied before additions, and a name that already exists is not added
        /// again. For example, with [A, Others], adding B gives [B, A, Others], because new names
        /// go to the front.
        /// </summary>
        private void WirelessNetworkCollectionChanged(object sender, CollectionChangedArgs<WirelessNetwork> collectionChangedArgs)
        {
            _platformManager.MainDispatcher.Invoke((Action)(() =>
            {
                foreach (var removedItem in collectionChangedArgs.RemovedItems)
                {
                    var removedWirelessNetwork = Networks.FirstOrDefault(x => x.Name == removedItem.Name);
                    if (removedWirelessNetwork != null)
                    {
                        _networks.Remove(removedWirelessNetwork);
                    }
                }

                foreach (var addedItem in collectionChangedArgs.AddedItems)
                {
                    var newItem = Networks.Any(m => m.Name == addedItem.Name);
                    if (!newItem)
                    {
                        var newWirelessNetwork = new WirelessNetworkViewModel(addedItem, _wirelessInterfaceInfo);
                        // The entry named "Others" is appended at the end instead, which keeps it
                        // after the scanned networks.
                        if (addedItem.Name == "Others")
                        {
                            _networks.Add(newWirelessNetwork);
                        }
                        else
                        {
                            _networks.Insert(0, newWirelessNetwork);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Only starts a scan. The list changes later, when the adapter raises its collection
        /// event.
        /// </summary>
        private void OnExecuteRefreshNetwork(object obj)
        {
            _wirelessInterfaceInfo.ScanWirelssNetworks();
        }

        /// <summary>
        /// The event is detached before the entries are disposed, so no update can add entries
        /// during disposal.
        /// </summary>
        public void Dispose()
        {
            _wirelessInterfaceInfo.WirelessNetworkCollectionChanged -= WirelessNetworkCollectionChanged;
            foreach (var network in Networks)
            {
                network.Dispose();
            }
        }
    }
}
