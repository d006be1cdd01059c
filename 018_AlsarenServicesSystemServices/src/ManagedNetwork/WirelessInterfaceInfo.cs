/*
 * Wraps one native WLAN interface and keeps a notifying list of the wireless networks it can see,
 * plus a fixed "Others" entry with an empty SSID. Native ACM notifications drive the inherited
 * OperationalStatus. A finished scan refreshes the list through UpdateAvailableNetworks, which
 * hands the list edits to the main dispatcher. UpdateCurrentNetworkStatus marks every entry
 * disconnected, then finds or creates the entry for the interface's current connection and makes
 * it CurrentWirelessNetwork. List changes and current-network changes are passed on through two
 * public handler fields, while connect and disconnect requests go straight to the native interface
 * and report success as a bool.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    public class WirelessInterfaceInfo : NetworkInterfaceInfo
    {
        /// <summary>
        /// Name of the placeholder entry. WirelessNetwork gives an entry with this name an empty
        /// SSID and sets IsOthers, and the list code here skips it when matching or pruning by
        /// SSID.
        /// </summary>
        public const string NetworkOthers = "Others";

        private readonly WlanClient.WlanInterface _wlanInterface = null;

        /// <summary>
        /// Created in the constructor with OnNetworksCollectionChangedCallback, so every change to
        /// the list is forwarded to WirelessNetworkCollectionChanged.
        /// </summary>
        private NotificationList<WirelessNetwork> _wirelessNetworks = null;

        private WirelessNetwork _currentWirelessNetwork = null;

        private WirelessNetwork _networkOthers = null;

#pragma warning disable 67

        /// <summary>
        /// Public delegate fields rather than events; this class invokes them with the interface
        /// info as sender.
        /// </summary>
        public EventHandler<CollectionChangedArgs<WirelessNetwork>> WirelessNetworkCollectionChanged = null;

        public EventHandler CurrentWirelessNetworkChanged = null;

#pragma warning restore 67

        /// <summary>
        /// Zero when there is no current network.
        /// </summary>
        public double LinkQuality => null != _currentWirelessNetwork ? _currentWirelessNetwork.LinkQuality : 0;

        /// <summary>
        /// Gets a list of Wireless networks (Net based SSID).
        /// </summary>
        public IReadableList<WirelessNetwork> WirelessNetworks { get { return _wirelessNetworks; } }

        /// <summary>
        /// The setter compares references, so assigning the same entry again raises nothing. A new
        /// value raises CurrentWirelessNetworkChanged and, when that value is null, sets the status
        /// display text to the translated disconnect message.
        /// </summary>
        public WirelessNetwork CurrentWirelessNetwork
        {
            get { return _currentWirelessNetwork; }
            set
            {
                if (!object.ReferenceEquals(_currentWirelessNetwork, value))
                {
                    _currentWirelessNetwork = value;

                    var handler = CurrentWirelessNetworkChanged;
                    if (null != handler) handler(this, EventArgs.Empty);

                    if (null == _currentWirelessNetwork)
                    {
                        ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText =
                            TranslateHelper.Translate("NetworkDisconnected");
                    }
                }
            }
        }
        /// <summary>
        /// Order matters here. The list must exist before InitializeNetworks adds the Others entry
        /// and the first scan results, and the native handlers are attached only after that initial
        /// fill. The final UpdateCurrentNetworkStatus marks the current connection using the status
        /// known at construction.
        /// </summary>
        internal WirelessInterfaceInfo(WlanClient.WlanInterface wlanInterface)
            : base(wlanInterface.NetworkInterface)
        {
            _wlanInterface = wlanInterface;

            _wirelessNetworks = new NotificationList<WirelessNetwork>(OnNetworksCollectionChangedCallback);

            _networkOthers = new WirelessNetwork(_wlanInterface, NetworkOthers);
            InitializeNetworks();

            if (_wlanInterface != null)
            {
                _wlanInterface.WlanConnectionNotification += WlanInterfaceOnWlanConnectionNotification;
                _wlanInterface.WlanReasonNotification += WlanInterfaceOnWlanReasonNotification;
                _wlanInterface.WlanNotification += WlanInterfaceOnWlanNotification;
            }

            UpdateCurrentNetworkStatus(OperationalStatus);
        }

        /// <summary>
        /// Adds Others once, then loads the interface's visible networks. Passing
        /// initializeCurrentNetwork makes that load also refresh the current network, unless the
        /// native list comes back empty.
        /// </summary>
        private void InitializeNetworks()
        {
            if (!_wirelessNetworks.Contains(_networkOthers))
            {
                _wirelessNetworks.Add(_networkOthers);
            }
            UpdateAvailableNetworks(initializeCurrentNetwork: true);
        }

        /// <summary>
        /// Only starts a scan. The results arrive later as a ScanComplete notification, which calls
        /// UpdateAvailableNetworks; errors are logged, not thrown.
        /// </summary>
        public void ScanWirelssNetworks()
        {
            try
            {
                if (_wlanInterface != null)
                {
                    _wlanInterface.Scan();
                }
            }
            catch (Exception ex)
            {
                Logger.ForceWriteLine("Wlan Scan Error caused by {0}",ex.Message);
            }
            
        }

        /// <summary>
        /// Returns true at once when already connected to an entry with the same SSID. Otherwise it
        /// connects in profile mode with the SSID as the profile name, so it relies on a profile
        /// named after the SSID, such as SetNetworkProfile creates. On a non-success code the
        /// profile is deleted and a warning box is shown. The Connected status itself is set later
        /// from ACM notifications.
        /// </summary>
        public bool TryConnectToNetwork(WirelessNetwork wirelessNetwork)
        {
            bool result = false;

            if (CurrentWirelessNetwork != null && CurrentWirelessNetwork.SSID == wirelessNetwork.SSID &&
                CurrentWirelessNetwork.ConnectionStatus == OperationStatus.Connected)
            {
                return true;
            }

            try
            {
                if (_wlanInterface != null)
                {
                    WlanWin32Apis.WlanReasonCode resultCode = _wlanInterface.Connect(WlanWin32Apis.WlanConnectionMode.Profile, WlanWin32Apis.Dot11BssType.Any, wirelessNetwork.SSID);
                    if (resultCode == WlanWin32Apis.WlanReasonCode.Success)
                    {
                        result = true;
                    }
                    else
                    {
                        wirelessNetwork.DeleteNetworkProfile();
                        var msgBox = ServiceManager.Instance.GetService<IMessageBoxService>();
                        if (msgBox != null)
                        {
                            msgBox.ShowMessageBox("Warning", string.Format(TranslateHelper.Translate("ConnectNetworkFailed"), wirelessNetwork.SSID),
                                MessageBoxButtonEnum.OK, true, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("ConnectToNetwork error: {0}", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Treats an already disconnected interface, or having no current network, as success. A
        /// disconnect is sent only when the interface state is Connected, so any other state
        /// returns false.
        /// </summary>
        public bool TryDisConnectNetwork()
        {
            bool result = false;

            try
            {
                if (_wlanInterface != null)
                {

                    if (_wlanInterface.InterfaceState == WlanWin32Apis.WlanInterfaceState.Disconnected)
                    {
                        return true;
                    }

                    if (CurrentWirelessNetwork == null)
                    {
                        return true;
                    }

                    if (_wlanInterface.InterfaceState == WlanWin32Apis.WlanInterfaceState.Connected)
                    {
                        var resultCode = _wlanInterface.DisConnect();
                        if (resultCode == WlanWin32Apis.WlanReasonCode.Success)
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("TryDisConnectNetwork error: {0}", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Detaches the three native handlers after the base cleanup, and only when the interface
        /// reports the 802.11 wireless type.
        /// </summary>
        internal override void Dispose()
        {
            base.Dispose();

            if (NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            {
                if (_wlanInterface != null)
                {
                    _wlanInterface.WlanConnectionNotification -= WlanInterfaceOnWlanConnectionNotification;
                    _wlanInterface.WlanReasonNotification -= WlanInterfaceOnWlanReasonNotification;
                    _wlanInterface.WlanNotification -= WlanInterfaceOnWlanNotification;
                }
            }
        }

        /// <summary>
        /// Resets every entry to Disconnected first, so at most one entry ends up carrying the new
        /// status. For Disconnecting and Disconnected nothing more is done. Otherwise the current
        /// connection's profile name is matched against entry SSIDs, skipping Others.
        /// </summary>
        internal sealed override void UpdateCurrentNetworkStatus(OperationStatus status)
        {
            try
            {
                if (null != _wirelessNetworks)
                {
                    _wirelessNetworks.ForEach(x => x.ConnectionStatus = OperationStatus.Disconnected);

                    if (status == OperationStatus.Disconnecting || status == OperationStatus.Disconnected)
                        return;
                    WlanWin32Apis.WlanConnectionAttributes? connection = _wlanInterface.GetCurrentConnection();
                    WirelessNetwork currentNt = _wirelessNetworks.Where(wirelessNetwork => wirelessNetwork.Name != NetworkOthers).FirstOrDefault(wirelessNetwork => wirelessNetwork.SSID == connection.Value.profileName);

                    // A matching entry takes the status and becomes current. This happens directly
                    // when already on the main dispatcher's thread, or is queued at Background
                    // priority from any other thread.
                    if (currentNt != null)
                    {
                        currentNt.ConnectionStatus = status;

                        if (ServiceManager.MainDispatcher.CheckAccess())
                        {
                            CurrentWirelessNetwork = currentNt;
                        }
                        else
                        {
                            ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                                new Action(() => CurrentWirelessNetwork = currentNt));
                        }
                    }
                    else
                    {
                        // With no matching entry, the profile is deleted when the scan lists its
                        // network as not connectable or with zero signal. Otherwise a new entry is
                        // built from the connection's own signal quality and security flag, then
                        // added and made current.
                        WlanWin32Apis.WlanAvailableNetwork[] AvailableNetworks = _wlanInterface.GetAvailableNetworkList(WlanWin32Apis.WlanGetAvailableNetworkFlags.IncludeAllAdhocProfiles);
                        WlanWin32Apis.WlanAvailableNetwork selectNetwork = AvailableNetworks.FirstOrDefault(x => WlanClient.GetStringForSSID(x.dot11Ssid) == connection.Value.profileName);
                        if (AvailableNetworks.Any(x => WlanClient.GetStringForSSID(x.dot11Ssid) == connection.Value.profileName) &&
                            (selectNetwork.networkConnectable == false || selectNetwork.wlanSignalQuality == 0))
                        {
                            _wlanInterface.DeleteProfile(connection.Value.profileName);
                        }
                        else
                        {
                            var newNetwork = new WirelessNetwork(_wlanInterface, connection.Value.profileName, connection.Value.wlanAssociationAttributes.wlanSignalQuality, connection.Value.wlanSecurityAttributes.securityEnabled) { ConnectionStatus = status };
                            if (ServiceManager.MainDispatcher.CheckAccess())
                            {
                                _wirelessNetworks.Add(newNetwork);
                                CurrentWirelessNetwork = newNetwork;
                            }
                            else
                            {
                                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                                               new Action(() =>
                                               {
                                                   _wirelessNetworks.Add(newNetwork);
                                                   CurrentWirelessNetwork = newNetwork;
                                               }));
                            }
                        }
                    }

                    // Only a completed connection with DHCP enabled refreshes the address
                    // information; connecting states skip it.
                    if (status == OperationStatus.Connected && EnableDhcp.Value)
                    {
                        UpdateAddressInfo(updateDhcp: false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("UpdateCurrentNetwork exception: {0}", ex);
            }
        }


        /// <summary>
        /// Maps ACM notifications onto OperationalStatus. Start, disconnecting and disconnected set
        /// the matching states, while ConnectionComplete gives Connected only if the interface
        /// state is Connected and Disconnected otherwise. ScanComplete refreshes the network list,
        /// and ScanFail, MSM and other sources are only logged. Exceptions are logged so none
        /// escape into the native callback.
        /// </summary>
        private void WlanInterfaceOnWlanNotification(WlanWin32Apis.WlanNotificationData notifyData)
        {
            try
            {
                if (notifyData.notificationSource == WlanWin32Apis.WlanNotificationSource.ACM)
                {
                    Logger.WriteLineVerbose("Network log - WlanClientOnWlanNotification notifyData: ACM - {0}", (WlanWin32Apis.WlanNotificationCodeAcm)notifyData.notificationCode);
                    switch ((WlanWin32Apis.WlanNotificationCodeAcm)notifyData.notificationCode)
                    {
                        case WlanWin32Apis.WlanNotificationCodeAcm.ConnectionStart:
                            OperationalStatus = OperationStatus.Connecting;
                            break;
                        case WlanWin32Apis.WlanNotificationCodeAcm.Disconnecting:
                            OperationalStatus = OperationStatus.Disconnecting;
                            break;
                        case WlanWin32Apis.WlanNotificationCodeAcm.Disconnected:
                            OperationalStatus = OperationStatus.Disconnected;
                            break;
                        case WlanWin32Apis.WlanNotificationCodeAcm.ConnectionComplete:
                            OperationalStatus = ((_wlanInterface != null && _wlanInterface.InterfaceState == WlanWin32Apis.WlanInterfaceState.Connected) ? OperationStatus.Connected: OperationStatus.Disconnected);
                            break;
                        case WlanWin32Apis.WlanNotificationCodeAcm.ScanComplete:
                            UpdateAvailableNetworks();
                            break;
                        case WlanWin32Apis.WlanNotificationCodeAcm.ScanFail:
                            break;
                    }
                }
                else if (notifyData.notificationSource == WlanWin32Apis.WlanNotificationSource.MSM)
                {
                    Logger.WriteLineVerbose("Network log - WlanClientOnWlanNotification notifyData:MSM {0}", (WlanWin32Apis.WlanNotificationCodeMsm)notifyData.notificationCode);
                }
                else
                {
                    Logger.WriteLineVerbose("Network log - WlanClientOnWlanNotification notifyData: {0}", notifyData.notificationSource);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Network log - WlanInterfaceOnWlanNotification exception: {0}", ex);
            }
        }

        /// <summary>
        /// Reads the native list on the calling thread, which may be the notification thread, then
        /// runs DoUpdateAvailableNetworks on the main dispatcher: directly if already there, else
        /// queued at Background priority. An empty result returns early, so nothing is pruned and
        /// the current network is not refreshed.
        /// </summary>
        private void UpdateAvailableNetworks(bool initializeCurrentNetwork = false)
        {
            WlanWin32Apis.WlanAvailableNetwork[] AvailableNetworks = _wlanInterface.GetAvailableNetworkList(WlanWin32Apis.WlanGetAvailableNetworkFlags.IncludeAllAdhocProfiles);
            if(AvailableNetworks.Length == 0) return;
            if (ServiceManager.MainDispatcher.CheckAccess())
            {
                DoUpdateAvailableNetworks(AvailableNetworks, initializeCurrentNetwork);
            }
            else
            {
                ServiceManager.MainDispatcher.BeginInvoke(DispatcherPriority.Background,
                    new Action<WlanWin32Apis.WlanAvailableNetwork[], bool>(DoUpdateAvailableNetworks),
                    AvailableNetworks, initializeCurrentNetwork);
            }
        }

        /// <summary>
        /// Works on a snapshot so entries can be removed while looping. An entry is dropped when
        /// the scan record for its SSID is not connectable or has zero signal. A missing SSID makes
        /// FirstOrDefault return the default struct, whose flag is false and signal is 0, so
        /// vanished networks are dropped too. New SSIDs are then inserted at the front; for
        /// example, list [B, A, Others] with scan {A, C} becomes [C, A, Others].
        /// </summary>
        private void DoUpdateAvailableNetworks(WlanWin32Apis.WlanAvailableNetwork[] networks, bool initializeCurrentNetwork)
        {
            using (_wirelessNetworks.LockOnCollectionChanged())
            {
                WirelessNetwork[] snapshot = _wirelessNetworks.ToArray();
                foreach (var network in snapshot)
                {
                    if (network.IsOthers)
                    {
                        continue;
                    }

                    WlanWin32Apis.WlanAvailableNetwork selectNetwork = networks.FirstOrDefault(x => WlanClient.GetStringForSSID(x.dot11Ssid) == network.SSID);
                    if (selectNetwork.networkConnectable == false || selectNetwork.wlanSignalQuality == 0)
                    {
                        _wirelessNetworks.Remove(network);
                    }
                }

                foreach (var network in networks)
                {
                    string ssid = WlanClient.GetStringForSSID(network.dot11Ssid);
                    // Scan records with an empty SSID get no entry. A repeated SSID in the same
                    // scan finds the entry just inserted and is not added twice.
                    if (!string.IsNullOrEmpty(ssid))
                    {
                        var tempNetwork = _wirelessNetworks.FirstOrDefault(x => x.SSID == ssid);
                        if (tempNetwork == null)
                        {
                            WirelessNetwork newNetwork = CreateWirelessNetwork(network.dot11Ssid, network.wlanSignalQuality, network.securityEnabled);
                            if (newNetwork != null)
                                _wirelessNetworks.Insert(0, newNetwork);
                        }
                    }
                }
            }

            // Runs after the list edits so a newly inserted entry can be matched as the current
            // network.
            if (initializeCurrentNetwork)
            {
                UpdateCurrentNetworkStatus(OperationalStatus);
            }
        }

        /// <summary>
        /// Attached in the constructor and detached in Dispose, but takes no action.
        /// </summary>
        private void WlanInterfaceOnWlanReasonNotification(WlanWin32Apis.WlanNotificationData notifyData, WlanWin32Apis.WlanReasonCode reasonCode)
        {
            
        }

        private void WlanInterfaceOnWlanConnectionNotification(WlanWin32Apis.WlanNotificationData notifyData, WlanWin32Apis.WlanConnectionNotificationData connNotifyData)
        {
            
        }

        /// <summary>
        /// Forwards list changes with the interface info, not the list, as sender.
        /// </summary>
        private void OnNetworksCollectionChangedCallback(object sender, CollectionChangedArgs<WirelessNetwork> collectionChangedArgs)
        {
            var handler = WirelessNetworkCollectionChanged;
            if (null != handler) handler(this, collectionChangedArgs);
        }

        /// <summary>
        /// Returns null for an empty SSID, so callers check the result before inserting it.
        /// </summary>
        private WirelessNetwork CreateWirelessNetwork(WlanWin32Apis.Dot11Ssid dot11Ssid, uint wlanSignalQuality, bool securityEnabled)
        {
            string ssid = WlanClient.GetStringForSSID(dot11Ssid);
            if (! string.IsNullOrEmpty(ssid))
            {
                return new WirelessNetwork(_wlanInterface, ssid, wlanSignalQuality, securityEnabled);
            }

            return null;
        }
    }
}
