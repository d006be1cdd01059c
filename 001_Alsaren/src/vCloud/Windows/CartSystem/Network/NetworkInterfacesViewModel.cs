/*
 * Keeps one view model per network adapter known to the network manager. It builds the list at
 * construction time and follows the manager's add and remove notifications. Wireless adapters get
 * WirelessInterfaceViewModel and all others get NetworkInterfaceViewModel. List updates are
 * marshalled to the main dispatcher, and disposal unhooks the manager event and disposes every
 * child.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;

namespace vCloud.Windows.CartSystem.Network
{
    public class NetworkInterfacesViewModel : ViewModel
    {
        private INetworkManager _networkManager;
        public ObservableCollection<NetworkInterfaceViewModel> NetworkInterfaces { get; }

        public NetworkInterfacesViewModel()
        {
            NetworkInterfaces = new ObservableCollection<NetworkInterfaceViewModel>();
            _networkManager = AppManager.Instance.GetManager<INetworkManager>();

            // ToArray takes a snapshot, so the manager's list is not enumerated while it may
            // change.
            foreach (var info in _networkManager.NetworkInterfaceInfos.ToArray())
            {
                NetworkInterfaceViewModel networkViewModel;
                // At startup the wireless choice depends on the info's runtime type. Later
                // additions, in UpdateNetworkInterfaceCollection, choose by NetworkInterfaceType
                // instead.
                if (info is WirelessInterfaceInfo)
                {
                    networkViewModel = new WirelessInterfaceViewModel(info);
                }
                else
                {
                    networkViewModel = new NetworkInterfaceViewModel(info);
                }

                NetworkInterfaces.Add(networkViewModel);
            }

            _networkManager.NetworkInterfaceInfoListChanged += NetworkInterfaceConfigListChanged;
        }

        /// <summary>
        /// Each child is disposed so that its Info subscriptions are released along with this list.
        /// </summary>
        protected override void DoDispose()
        {
            _networkManager.NetworkInterfaceInfoListChanged -= NetworkInterfaceConfigListChanged;
            foreach (var networkInterface in NetworkInterfaces)
            {
                networkInterface.Dispose();
            }
        }

        /// <summary>
        /// The manager event may arrive on any thread. BeginInvoke queues the change onto the main
        /// dispatcher, where the bound ObservableCollection must be modified.
        /// </summary>
        private void NetworkInterfaceConfigListChanged(object sender, CollectionChangedArgs<NetworkInterfaceInfo> args)
        {
            AppManager.Instance.GetManager<IPlatformManager>().MainDispatcher.BeginInvoke((Action)(() => UpdateNetworkInterfaceCollection(args)));
        }

        private void UpdateNetworkInterfaceCollection(CollectionChangedArgs<NetworkInterfaceInfo> args)
        {
            foreach (var removedItem in args.RemovedItems)
            {
                // Items are matched by Name against MacAddress, the value each child passed to its
                // base constructor. Removed children are disposed before being dropped.
                var oldNetworkInterface = NetworkInterfaces.FirstOrDefault(x => x.Name == removedItem.MacAddress);
                if (oldNetworkInterface != null)
                {
                    oldNetworkInterface.Dispose();

                    NetworkInterfaces.Remove(oldNetworkInterface);
                }
            }

            foreach (var addedItem in args.AddedItems)
            {
                // An added adapter whose MAC address already has a view model is skipped, so
                // duplicates are not created.
                var newItem = NetworkInterfaces.FirstOrDefault(x => x.Name == addedItem.MacAddress);
                if (newItem == null)
                {
                    var networkViewModel = addedItem.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211 ? new WirelessInterfaceViewModel(addedItem) : new NetworkInterfaceViewModel(addedItem);

                    NetworkInterfaces.Add(networkViewModel);
                }
            }
        }

    }
}
