/*
 * Keeps an observable list of per-adapter view models in step with the network manager's interface
 * list. The constructor builds one entry for each known interface. Afterwards, changes arrive
 * through NetworkInterfaceInfoListChanged, which is handled only while IsActive is true, and they
 * are applied on the main dispatcher thread. Entries are matched to interfaces by Name, which each
 * entry takes from its interface's MAC address. Each entry's IsActive is kept equal to this
 * object's.
 */
namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Services.SystemServices.ManagedNetwork;

    /// <summary>
    /// the network interface view model
    /// </summary>
    public class NetworkInterfacesVM : NamedViewModelBase
    {
        /// <summary>
        /// Obtained once in the constructor, so subscribing and unsubscribing use the same manager
        /// instance.
        /// </summary>
        private INetworkManager _networkManager;
        /// <summary>
        /// network interfaces are active
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Gets or sets a value indicating whether the network interfaces are active.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    // The value is stored before OnIsActiveChanged because that method reads
                    // IsActive to decide whether to subscribe or unsubscribe.
                    _isActive = value;
                    OnIsActiveChanged();
                    RaisePropertyChanged(()=>IsActive);
                }
            }
        }

        /// <summary>
        /// the network card collection
        /// </summary>
        public ObservableCollection<NetworkInterfaceViewModel> NetworkInterfaces { get; private set; }

        /// <summary>
        /// Constructetor of the network interface view model
        /// </summary>
        /// <param name="name">the local resource key</param>
        public NetworkInterfacesVM(string name)
            : base(name)
        {
            NetworkInterfaces = new ObservableCollection<NetworkInterfaceViewModel>();
            _networkManager = ServiceManager.Instance.GetService<INetworkManager>();

            IReadableList<NetworkInterfaceInfo> networkInterfaceInfos = _networkManager.NetworkInterfaceInfos;
            // Every interface present at construction gets an entry, with no duplicate check by
            // MAC address.
            foreach (var interfaceInfo in networkInterfaceInfos)
            {
                // Here the runtime type decides which view model to build, while the change
                // handler below decides by NetworkInterfaceType.
                WirelessInterfaceInfo wirelessInterfaceInfo = interfaceInfo as WirelessInterfaceInfo;
                NetworkInterfaceViewModel interfaceViewModel = null;
                if(wirelessInterfaceInfo != null)
                {
                    interfaceViewModel = new WirelessInterfaceViewModel(wirelessInterfaceInfo);
                }
                else
                {
                    interfaceViewModel = new NetworkInterfaceViewModel(interfaceInfo);
                }
                NetworkInterfaces.Add(interfaceViewModel);
            }
        }

        /// <summary>
        /// When IsActive change need to do check
        /// </summary>
        private void OnIsActiveChanged()
        {
            // The children are switched first, so each one attaches or detaches its own interface
            // handlers together with this list.
            foreach (var info in NetworkInterfaces)
            {
                info.IsActive = IsActive;
            }

            if (IsActive)
            {

                // Because the list listens only while active, changes made while it is inactive
                // are not applied to the collection.
                _networkManager.NetworkInterfaceInfoListChanged += NetworkInterfaceConfigListChanged;
            }
            else
            {
                _networkManager.NetworkInterfaceInfoListChanged -= NetworkInterfaceConfigListChanged;
            }
        }

        /// <summary>
        /// deal with network configuration changed.
        /// </summary>
        /// <param name="sender">the source of the event</param>
        /// <param name="args">the NetworkInterface changed info</param>
        private void NetworkInterfaceConfigListChanged(object sender,CollectionChangedArgs<NetworkInterfaceInfo> args)
        {
            // CheckAccess is true on the dispatcher thread, so the update can run at once. The
            // collection is bound to the UI and is changed only on that thread.
            if(ServiceManager.MainDispatcher.CheckAccess())
            {
                UpdateNetworkInterfaceCollection(args);
            }
            else
            {
                // Invoke is synchronous, so the raising thread waits until the collection update
                // has finished before it writes the log line.
                ServiceManager.MainDispatcher.Invoke(new Action<CollectionChangedArgs<NetworkInterfaceInfo>>(UpdateNetworkInterfaceCollection), args);
                Logger.WriteLineVerbose("Network log - Invokde UpdateNetworkInterfaceCollection");
            }
        }

        /// <summary>
        /// to update the NetworkInterfaces collection
        /// </summary>
        /// <param name="args">message that NetworkInterfaces changed</param>
        private void UpdateNetworkInterfaceCollection(CollectionChangedArgs<NetworkInterfaceInfo> args)
        {
            // Removals are applied before additions, so an interface that is removed and added in
            // the same event ends up with a fresh entry.
            if(args.RemovedItems != null)
            {
                foreach (var removedItem in args.RemovedItems)
                {
                    // FirstOrDefault returns null when no entry has that MAC address, and the
                    // removal is then ignored.
                    var removedViewModel = NetworkInterfaces.FirstOrDefault(x => x.Name == removedItem.MacAddress);
                    if (removedViewModel != null)
                    {
                        // The entry is deactivated before it leaves the collection, mirroring the
                        // activation of added entries.
                        removedViewModel.IsActive = false;
                        NetworkInterfaces.Remove(removedViewModel);
                    }
                }
            }
            if (args.AddedItems != null)
            {
                foreach (var addedItem in args.AddedItems)
                {
                    var addedViewModel = NetworkInterfaces.FirstOrDefault(x => x.Name == addedItem.MacAddress);
                    // An interface whose MAC address already has an entry is skipped, so no
                    // duplicate is added.
                    if (addedViewModel == null)
                    {
                        NetworkInterfaceViewModel viewModel = addedItem.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211
                                                     ? new WirelessInterfaceViewModel(addedItem)
                                                     :new NetworkInterfaceViewModel(addedItem);
                        // This handler runs only while subscribed, that is while IsActive is true,
                        // so new entries are activated to match their siblings.
                        viewModel.IsActive = true;
                        NetworkInterfaces.Add(viewModel);
                    }
                }
            }

        }
    }
}
