/*
 * Builds and maintains the list of wired and wireless adapters. The constructor creates a WLAN
 * client, scans the operating system's adapters into a notification list, and then hands that list
 * to NetworkConfigInfo to synchronize saved settings. Later, the WLAN client's arrival and removal
 * notifications add or drop wireless entries. Each entry's ConfigInfoChanged is forwarded to
 * NetworkConfigInfo, and every list change is re-raised as NetworkInterfaceInfoListChanged.
 * Refresh repeats the scan and synchronization starting from an empty list.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Alsaren.Infrastructure.Collections;
using Alsaren.IUS.Common.Log;
using NetworkInterface = System.Net.NetworkInformation.NetworkInterface;

namespace vCloud.Windows.CartSystem.Network.ManagedNetwork
{
    public class NetworkManagerImpl : INetworkManager
    {
        /// <summary>
        /// Each entry here has NetworkInterfaceConfigInfoChanged subscribed; the removal paths
        /// unsubscribe and dispose an entry before dropping it.
        /// </summary>
        private readonly NotificationList<NetworkInterfaceInfo> _networkInterfaceInfos;
        private WlanClient _wlanClient;
        private readonly NetworkConfigInfo _networkConfigInfo;
        
        #region Public properties

        public IReadableList<NetworkInterfaceInfo> NetworkInterfaceInfos => _networkInterfaceInfos;

        #endregion

        #region Public events

        public event EventHandler<CollectionChangedArgs<NetworkInterfaceInfo>> NetworkInterfaceInfoListChanged;

        #endregion

        #region Constructor & Initialize & Finalize

        public NetworkManagerImpl()
        {
            _networkConfigInfo = new NetworkConfigInfo();
            // The list's change callback re-raises through this object, so the list must exist
            // before Initialize adds entries.
            _networkInterfaceInfos = new NotificationList<NetworkInterfaceInfo>(OnNetworkInterfaceInfoListChanged);

            Initialize();
        }

        private void Initialize()
        {
            // The WLAN client must be created before the adapter scan, because a wireless adapter
            // is listed only when a WLAN client interface with the same Id exists.
            _wlanClient = new WlanClient();
            _wlanClient.WlanInterfaceChangedNotification += OnWlanInterfaceChangedNotification;

            TryFindEthernetAndWirelessTcpIpInfos();

            // Synchronization runs after the scan so that saved settings are matched against the
            // complete list.
            _networkConfigInfo.SynchronizeNiConfigInfos(_networkInterfaceInfos);
        }

        private void TryFindEthernetAndWirelessTcpIpInfos()
        {
            try
            {
                // The whole scan runs inside the list's LockOnCollectionChanged scope, which the
                // using block releases even when enumeration throws.
                using (_networkInterfaceInfos.LockOnCollectionChanged())
                {
                    var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (var networkInterface in interfaces)
                    {
                        // Virtual WiFi miniport adapters and adapters whose name contains Default
                        // Switch are skipped entirely.
                        if (networkInterface.Description == "Microsoft Virtual WiFi Miniport Adapter")
                        {
                            continue;
                        }

                        if (networkInterface.Name.Contains("Default Switch"))
                        {
                            continue;
                        }

                        // Ethernet-typed adapters are taken unless their description mentions
                        // Bluetooth in any letter case, since the description is upper-cased
                        // before the check.
                        if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                            && !networkInterface.Description.ToUpper().Contains("BLUETOOTH"))
                        {
                            //Regular Ethernet Interface or wireless LAN(TP-Link Wireless Adapter). 
                            var networkNetworkInterfaceInfo = new NetworkInterfaceInfo(networkInterface);
                            networkNetworkInterfaceInfo.ConfigInfoChanged += NetworkInterfaceConfigInfoChanged;
                            Logger.WriteLineInfo($"Add Network:{networkNetworkInterfaceInfo}");
                            _networkInterfaceInfos.Add(networkNetworkInterfaceInfo);
                        }

                        if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            //Intel Wireless-AC 9260
                            var wlanInterface =
                                _wlanClient.Interfaces.FirstOrDefault(x =>
                                    x.NetworkInterface?.Id == networkInterface.Id);

                            // A Wireless80211 adapter with no matching WLAN client interface is
                            // left out of the list.
                            if (wlanInterface != null)
                            {
                                var networkInterfaceInfo = new WirelessInterfaceInfo(wlanInterface);
                                networkInterfaceInfo.ConfigInfoChanged += NetworkInterfaceConfigInfoChanged;
                                _networkInterfaceInfos.Add(networkInterfaceInfo);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure is only logged, and adapters added before the exception stay in the
                // list.
                Logger.WriteLineError($"Network log - TryFindEthernetAndWirelessTcpIpInfos error: {exception}");
            }
        }

        private void OnWlanInterfaceChangedNotification(
            WlanWin32Apis.WlanNotificationData notifyData)
        {
            // Only ACM-source notifications are handled, and interface arrival and removal are the
            // only codes acted on.
            if (notifyData.notificationSource == WlanWin32Apis.WlanNotificationSource.ACM)
            {
                try
                {
                    switch (notifyData.notificationCode)
                    {
                        case (int) WlanWin32Apis.WlanNotificationCodeAcm.InterfaceArrival:
                            var networkInterfaceInfo =
                                _networkInterfaceInfos.FirstOrDefault(x => x.Guid == notifyData.interfaceGuid);

                            // Arrival is ignored for a GUID already listed, so a repeated
                            // notification or an adapter found by the initial scan is not added
                            // twice.
                            if (networkInterfaceInfo == null)
                            {
                                var wlanInterface =
                                    _wlanClient.Interfaces.FirstOrDefault(x => x.Guid == notifyData.interfaceGuid);
                                if (wlanInterface != null)
                                {
                                    var wirelessInterfaceInfo = new WirelessInterfaceInfo(wlanInterface);
                                    wirelessInterfaceInfo.ConfigInfoChanged += NetworkInterfaceConfigInfoChanged;
                                    _networkInterfaceInfos.Add(wirelessInterfaceInfo);
                                }
                            }

                            break;

                        case (int) WlanWin32Apis.WlanNotificationCodeAcm.InterfaceRemoval:
                            var wlanNetworkInfo =
                                _networkInterfaceInfos.FirstOrDefault(x => x.Guid == notifyData.interfaceGuid);

                            if (wlanNetworkInfo != null)
                            {
                                // The handler is detached before Dispose and removal so the
                                // discarded entry no longer reaches NetworkConfigInfo.
                                wlanNetworkInfo.ConfigInfoChanged -= NetworkInterfaceConfigInfoChanged;
                                wlanNetworkInfo.Dispose();
                                _networkInterfaceInfos.Remove(wlanNetworkInfo);
                            }

                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The notification code is cast back to the ACM enum so the log names the
                    // event that failed.
                    Logger.WriteLineError($"{(WlanWin32Apis.WlanNotificationCodeAcm) notifyData.notificationCode} exception: {ex}");
                }
            }
        }

        private void OnNetworkInterfaceInfoListChanged(
            object sender,
            CollectionChangedArgs<NetworkInterfaceInfo> e)
        {
            NetworkInterfaceInfoListChanged?.Invoke(this, e);
        }

        private void NetworkInterfaceConfigInfoChanged(object sender, EventArgs eventArgs)
        {
            try
            {
                // Senders that are not NetworkInterfaceInfo are ignored, and exceptions from
                // NetworkConfigInfo are logged instead of reaching the entry that raised the
                // event.
                if (sender is NetworkInterfaceInfo niInfo)
                {
                    _networkConfigInfo.NetworkInterfaceConfigInfoChanged(niInfo);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Network interface config info changed exception :{e}");
            }
        }

        /// <summary>
        /// Rebuilds the adapter list from scratch and then re-syncs saved settings. Cleared entries
        /// are unsubscribed and disposed first.
        /// </summary>
        public void Refresh()
        {
            // ToList takes a copy, so every old entry can be unsubscribed and disposed before
            // Clear empties the list.
            foreach (var oldInfo in _networkInterfaceInfos.ToList())
            {
                oldInfo.ConfigInfoChanged -= NetworkInterfaceConfigInfoChanged;
                oldInfo.Dispose();
            }
            _networkInterfaceInfos.Clear();
            TryFindEthernetAndWirelessTcpIpInfos();

            _networkConfigInfo.SynchronizeNiConfigInfos(_networkInterfaceInfos);
        }

        public void Dispose()
        {
        }

        #endregion
    }
}
