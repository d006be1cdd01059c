/*
 * Wraps one WLAN interface as a NetworkInterfaceInfo and keeps a notification list of the wireless
 * networks it can see, plus a fixed "Others" entry added at construction and the network it is
 * currently on. Construction fills the list from the interface's available-network list and then
 * works out the current network from the inherited OperationalStatus. Afterwards, ACM
 * notifications from the interface either update OperationalStatus or, for a finished scan,
 * refresh the list. UpdateCurrentNetworkStatus resets every entry's status and marks the entry
 * named by the live connection's profile. Connect and disconnect requests go straight to the
 * interface and report success as a bool.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using Alsaren.Infrastructure.Collections;
using Alsaren.IUS.Common.Log;
using Alsaren.Services.SystemServices.ManagedNetwork;

namespace vCloud.Windows.CartSystem.Network.ManagedNetwork
{
    public class WirelessInterfaceInfo : NetworkInterfaceInfo
    {
        /// <summary>
        /// Name of the placeholder entry; UpdateCurrentNetworkStatus excludes entries with this
        /// name when looking for the connected network.
        /// </summary>
        public const string NetworkOthers = "Others";

        #region Instance fields

        private WlanClient.WlanInterface _wlanInterface;

        private NotificationList<WirelessNetwork> _wirelessNetworks;

        private WirelessNetwork _currentWirelessNetwork;

        /// <summary>
        /// Placeholder entry created with zero quality and no security; InitializeNetworks adds it
        /// only if it is not already in the list.
        /// </summary>
        private WirelessNetwork _networkOthers;

        #endregion

        #region Public events

        /// <summary>
        /// These are public delegate fields rather than events, so outside code can also assign or
        /// invoke them directly.
        /// </summary>
        public EventHandler<CollectionChangedArgs<WirelessNetwork>> WirelessNetworkCollectionChanged;

        public EventHandler CurrentWirelessNetworkChanged;

        #endregion

        #region Public properties

        /// <summary>
        /// Reports 0 when no current network is known.
        /// </summary>
        public double LinkQuality => _currentWirelessNetwork?.LinkQuality ?? 0;

        public IReadableList<WirelessNetwork> WirelessNetworks => _wirelessNetworks;

        public WirelessNetwork CurrentWirelessNetwork
        {
            get => _currentWirelessNetwork;
            set
            {
                // The change event fires only when the stored network actually changes, so
                // reassigning the same entry raises nothing.
                if (_currentWirelessNetwork != value)
                {
                    _currentWirelessNetwork = value;
                    CurrentWirelessNetworkChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region Constructor

        internal WirelessInterfaceInfo(WlanClient.WlanInterface wlanInterface)
            : base(wlanInterface.NetworkInterface)
        {
            _wlanInterface = wlanInterface;

            // The list and the Others entry must exist before InitializeNetworks, which adds
            // Others and then fills the list from a scan.
            _wirelessNetworks = new NotificationList<WirelessNetwork>(OnNetworksCollectionChangedCallback);
            _networkOthers = new WirelessNetwork(_wlanInterface, NetworkOthers, 0, false);
            InitializeNetworks();

            if (_wlanInterface != null)
            {
                _wlanInterface.WlanConnectionNotification += WlanInterfaceOnWlanConnectionNotification;
                _wlanInterface.WlanReasonNotification += WlanInterfaceOnWlanReasonNotification;
                _wlanInterface.WlanNotification += WlanInterfaceOnWlanNotification;
            }

            // InitializeNetworks already resolves the current network when the scan returns any
            // networks; this call also covers an empty scan, where UpdateAvailableNetworks does
            // nothing.
            UpdateCurrentNetworkStatus(OperationalStatus);
        }

        #endregion

        #region Instance methods

        private void InitializeNetworks()
        {
            if (!_wirelessNetworks.Contains(_networkOthers))
            {
                _wirelessNetworks.Add(_networkOthers);
            }

            // Passing true makes the refresh also resolve the current network once the list is
            // filled.
            UpdateAvailableNetworks(true);
        }

        public void ScanWirelssNetworks()
        {
            try
            {
                // Scan failures are logged, not thrown; the list itself changes when a ScanList
                // notification later reaches WlanInterfaceOnWlanNotification.
                _wlanInterface?.Scan();
            }
            catch (Exception e)
            {
                Logger.WriteLineError("Wlan Scan Error caused by " + e.Message);
            }
        }

        public bool TryConnectToNetwork(WirelessNetwork wirelessNetwork)
        {
            var result = false;

            // Being already connected to a network with the same SSID counts as success without a
            // new connect request.
            if (CurrentWirelessNetwork != null && CurrentWirelessNetwork.SSID == wirelessNetwork.SSID &&
                CurrentWirelessNetwork.ConnectionStatus == OperationStatus.Connected)
            {
                return true;
            }

            try
            {
                if (_wlanInterface != null)
                {
                    // Connects with the stored profile whose name is the SSID and any BSS type; a
                    // return of 0 is treated as success.
                    int connectSuccess = _wlanInterface.Connect(WlanWin32Apis.WlanConnectionMode.Profile,
                        WlanWin32Apis.Dot11BssType.Any, wirelessNetwork.SSID);
                    if (connectSuccess == 0)
                    {
                        result = true;
                    }
                    else
                    {
                        // A nonzero return deletes the network's stored profile, and the method
                        // returns false.
                        wirelessNetwork.DeleteNetworkProfile();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"ConnectToNetwork error: {e}");
            }

            return result;
        }

        public bool TryDisConnectNetwork()
        {
            var result = false;

            try
            {
                if (_wlanInterface != null)
                {
                    // An interface that is already disconnected, or having no known current
                    // network, counts as success without calling DisConnect.
                    if (_wlanInterface.InterfaceState == WlanWin32Apis.WlanInterfaceState.Disconnected)
                    {
                        return true;
                    }

                    if (CurrentWirelessNetwork == null)
                    {
                        return true;
                    }

                    // Disconnect is requested only from the Connected state; any other state, or a
                    // nonzero return, yields false.
                    if ((_wlanInterface.InterfaceState == WlanWin32Apis.WlanInterfaceState.Connected) &&
                        _wlanInterface.DisConnect() == 0)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"TryDisConnectNetwork error: {e}");
            }

            return result;
        }

        internal override void Dispose()
        {
            base.Dispose();

            // The three WLAN handlers attached in the constructor are detached only for a
            // Wireless80211 adapter with an interface present.
            if (NetworkInterfaceType == NetworkInterfaceType.Wireless80211 &&
                _wlanInterface != null)
            {
                _wlanInterface.WlanConnectionNotification -= WlanInterfaceOnWlanConnectionNotification;
                _wlanInterface.WlanReasonNotification -= WlanInterfaceOnWlanReasonNotification;
                _wlanInterface.WlanNotification -= WlanInterfaceOnWlanNotification;
            }
        }

        internal sealed override void UpdateCurrentNetworkStatus(OperationStatus status)
        {
            try
            {
                // Does nothing while the network list is not yet created.
                if (_wirelessNetworks != null)
                {
                    //Clear all connection status
                    _wirelessNetworks.ForEach(x => x.ConnectionStatus = OperationStatus.Disconnected);
                    // For Disconnecting or Disconnected, every entry ends up Disconnected and
                    // CurrentWirelessNetwork keeps its previous value.
                    if (status != OperationStatus.Disconnecting && status != OperationStatus.Disconnected)
                    {
                        var connection = _wlanInterface.GetCurrentConnection();
                        // The connection's profile name is matched against each SSID, skipping the
                        // Others placeholder.
                        var network = _wirelessNetworks.Where(wirelessNetwork => wirelessNetwork.Name != NetworkOthers)
                            .FirstOrDefault(wirelessNetwork => wirelessNetwork.SSID == connection.profileName);
                        if (network != null)
                        {
                            network.ConnectionStatus = status;
                            CurrentWirelessNetwork = network;
                        }
                        else
                        {
                            // The profile is not in the list yet, so it is checked against a fresh
                            // scan: an unconnectable or zero-quality match deletes the profile
                            // instead of adding it; no match at all adds it.
                            var networks =
                                _wlanInterface.GetAvailableNetworkList(WlanWin32Apis.WlanGetAvailableNetworkFlags
                                    .IncludeAllAdhocProfiles);
                            var result = networks.FirstOrDefault(
                                    x => WlanClient.GetStringForSSID(x.dot11Ssid) == connection.profileName);

                            if (networks.Any(x => WlanClient.GetStringForSSID(x.dot11Ssid) == connection.profileName) &&
                                (!result.networkConnectable || result.wlanSignalQuality == 0))
                            {
                                // Deleting the profile adds no entry and leaves
                                // CurrentWirelessNetwork unchanged.
                                _wlanInterface.DeleteProfile(connection.profileName);
                            }
                            else
                            {
                                var wirelessNetwork = new WirelessNetwork(_wlanInterface, connection.profileName,
                                    connection.wlanAssociationAttributes.wlanSignalQuality,
                                    connection.wlanSecurityAttributes.securityEnabled)
                                {
                                    ConnectionStatus = status
                                };

                                // The new entry is appended after the existing ones, unlike scan
                                // results, which DoUpdateAvailableNetworks inserts at the front.
                                _wirelessNetworks.Add(wirelessNetwork);
                                CurrentWirelessNetwork = wirelessNetwork;
                            }
                        }

                        // Address information is refreshed only on Connected with DHCP enabled,
                        // after the current network has been resolved.
                        if (status == OperationStatus.Connected && EnableDhcp.Value)
                        {
                            UpdateAddressInfo();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from querying the current connection, is logged,
                // and the statuses set so far remain.
                Logger.WriteLineError($"UpdateCurrentNetwork exception: {e}");
            }
        }

        private void WlanInterfaceOnWlanNotification(WlanWin32Apis.WlanNotificationData notifyData)
        {
            try
            {
                switch (notifyData.notificationSource)
                {
                    case WlanWin32Apis.WlanNotificationSource.ACM:
                        switch ((WlanWin32Apis.WlanNotificationCodeAcm) notifyData.notificationCode)
                        {
                            // Connected leaves OperationalStatus unchanged; IhvConnected instead
                            // derives it from the interface state, giving Connected only when the
                            // interface reports Connected.
                            case WlanWin32Apis.WlanNotificationCodeAcm.Connected:
                                break;
                            case WlanWin32Apis.WlanNotificationCodeAcm.Connecting:
                                OperationalStatus = OperationStatus.Connecting;
                                break;
                            case WlanWin32Apis.WlanNotificationCodeAcm.Disconnecting:
                                OperationalStatus = OperationStatus.Disconnecting;
                                break;
                            case WlanWin32Apis.WlanNotificationCodeAcm.Disconnected:
                                OperationalStatus = OperationStatus.Disconnected;
                                break;
                            case WlanWin32Apis.WlanNotificationCodeAcm.IhvConnected:
                                OperationalStatus = _wlanInterface != null &&
                                                    _wlanInterface.InterfaceState ==
                                                    WlanWin32Apis.WlanInterfaceState.Connected
                                    ? OperationStatus.Connected
                                    : OperationStatus.Disconnected;
                                break;
                            // A finished scan refreshes the list without re-resolving the current
                            // network.
                            case WlanWin32Apis.WlanNotificationCodeAcm.ScanList:
                                UpdateAvailableNetworks();
                                break;
                        }

                        break;
                    case WlanWin32Apis.WlanNotificationSource.MSM:
                        Logger.WriteLineInfo($"Network log - WlanClientOnWlanNotification notifyData:MSM {(WlanWin32Apis.WlanNotificationCodeMsm) notifyData.notificationCode}");
                        // Signal-quality notifications only log the current network's name and
                        // quality; no stored value is updated here.
                        if ((WlanWin32Apis.WlanNotificationCodeMsm) notifyData.notificationCode ==
                            WlanWin32Apis.WlanNotificationCodeMsm.SignalQuality)
                        {
                            Logger.WriteLineInfo(
                                $"WirelessNetwork {CurrentWirelessNetwork?.Name} Quality:{CurrentWirelessNetwork?.LinkQuality}");
                        }

                        break;
                    default:
                        Logger.WriteLineVerbose(
                            $"Network log - WlanClientOnWlanNotification notifyData: {notifyData.notificationSource}");
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Network log - WlanInterfaceOnWlanNotification exception: {e}");
            }
        }

        private void UpdateAvailableNetworks(bool initializeCurrentNetwork = false)
        {
            var networks = _wlanInterface.GetAvailableNetworkList(WlanWin32Apis.WlanGetAvailableNetworkFlags
                .IncludeAllAdhocProfiles);
            // An empty result leaves the list untouched, including stale entries, and skips
            // resolving the current network.
            if (networks.Length > 0)
            {
                DoUpdateAvailableNetworks(networks, initializeCurrentNetwork);
            }
        }

        private void DoUpdateAvailableNetworks(WlanWin32Apis.WlanAvailableNetwork[] networks,
            bool initializeCurrentNetwork)
        {
            // Removals and inserts happen inside the list's LockOnCollectionChanged scope, and
            // iterating a ToArray copy lets entries be removed during the loop.
            using (_wirelessNetworks.LockOnCollectionChanged())
            {
                foreach (var network in _wirelessNetworks.ToArray())
                {
                    // Entries flagged IsOthers are never pruned.
                    if (!network.IsOthers)
                    {
                        var found = networks.FirstOrDefault(
                            x => WlanClient.GetStringForSSID(x.dot11Ssid) == network.SSID);

                        //Issue: sometimes lapsed network has high signal power but is not connectable
                        if (!found.networkConnectable || found.wlanSignalQuality == 0)
                        {
                            // Example: with the list {A, B, Others} and a scan where B is found
                            // with quality 0, B is removed here, and a newly scanned SSID C is
                            // then inserted at index 0, giving {C, A, Others}.
                            _wirelessNetworks.Remove(network);
                        }
                    }
                }

                foreach (var network in networks)
                {
                    var sSid = WlanClient.GetStringForSSID(network.dot11Ssid);
                    // Scan entries with an empty SSID are skipped, and an SSID already in the
                    // list, including one inserted earlier in this loop, is not added again.
                    if (!string.IsNullOrEmpty(sSid) &&
                        _wirelessNetworks.FirstOrDefault(x => x.SSID == sSid) == null)
                    {
                        var wirelessNetwork = CreateWirelessNetwork(network.dot11Ssid,
                            network.wlanSignalQuality, network.securityEnabled);
                        if (wirelessNetwork != null)
                        {
                            _wirelessNetworks.Insert(0, wirelessNetwork);
                        }
                    }
                }
            }

            // Resolving the current network runs after the lock scope is released, so its own list
            // changes fall outside it.
            if (initializeCurrentNetwork)
            {
                UpdateCurrentNetworkStatus(OperationalStatus);
            }
        }

        private void WlanInterfaceOnWlanReasonNotification(WlanWin32Apis.WlanNotificationData notifyData,
            WlanWin32Apis.WlanReasonCode reasonCode)
        {
        }

        //Not used, but keep for further scene
        private void WlanInterfaceOnWlanConnectionNotification(WlanWin32Apis.WlanNotificationData notifyData,
            WlanWin32Apis.WlanConnectionNotificationData connNotifyData)
        {
        }

        private void OnNetworksCollectionChangedCallback(object sender,
            CollectionChangedArgs<WirelessNetwork> collectionChangedArgs)
        {
            // List changes are re-raised with this interface info as the sender.
            WirelessNetworkCollectionChanged?.Invoke(this, collectionChangedArgs);
        }

        private WirelessNetwork CreateWirelessNetwork(WlanWin32Apis.Dot11Ssid dot11Ssid, uint wlanSignalQuality,
            bool securityEnabled)
        {
            var name = WlanClient.GetStringForSSID(dot11Ssid);
            // Returns null for an SSID that decodes to empty text, and the caller inserts only
            // non-null results.
            return string.IsNullOrEmpty(name)
                ? null
                : new WirelessNetwork(_wlanInterface, name, wlanSignalQuality, securityEnabled);
        }

        #endregion
    }
}
