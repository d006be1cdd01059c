/*
 * Represents one row in the wireless network list. It wraps a WirelessNetwork and the interface
 * info, holds the typed network name and password, and offers Connect and Unsave commands. Profile
 * and connection events from the network update Unsave visibility, password visibility, the
 * Connect state and the description. When not connected, Connect ensures a profile exists and then
 * asks the interface to connect; when connected, it disconnects. ChangeToSelectedNetwork is the
 * path used on selection, and it connects only when no typed password is needed.
 */
using System;
using System.Linq;
using System.Windows;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.SystemServices.ManagedNetwork;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    public class WirelessNetworkViewModel : ItemViewModelBase
    {
        private readonly WirelessNetwork _wirelessNetwork;
        private readonly WirelessInterfaceInfo _tcpIpInterfaceInfo;

        private string _password;
        private string _networkName;


        public bool IsOtherNetwork
        {
            get { return _wirelessNetwork.IsOthers; }
        }

        public bool IsShowPassword
        {
            // Because && binds tighter than ||, the password box always shows for "Others";
            // otherwise it shows only for a secured network without a saved profile, so a secured
            // network with a profile returns false.
            get { return IsOtherNetwork || IsSecurityEnabled && !_wirelessNetwork.IsExistProfileInfo; }
        }

        public bool IsSecurityEnabled
        {
            get { return _wirelessNetwork.IsSecurityEnabled; }
        }

        public ToggleCommand Connect
        {
            get; private set;
        }
 
        public ButtonCommand Unsave
        {
            get; private set;
        }

        public string NetworkName
        {
            get { return _networkName; }
            set
            {
                if (_networkName != value)
                {
                    _networkName = value;
                    RaisePropertyChanged(() => NetworkName);
                }
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged(() => Password);
                }
            }
        }
        public WirelessNetworkViewModel(WirelessNetwork wirelessNetwork, WirelessInterfaceInfo tcpIpInterfaceInfo)
            : base(wirelessNetwork.Name)
        {
            // Only the initial value; the connection handler rewrites Description from the
            // connection status.
            Description = TranslateHelper.Translate(Name);
            _tcpIpInterfaceInfo = tcpIpInterfaceInfo;
            _wirelessNetwork = wirelessNetwork;

            Unsave = new ButtonCommand("Unsave", OnUnSaveExcute);

            Connect = new ToggleCommand("Connect", OnConnectedExecute);

            _wirelessNetwork.WirelessNetworkProfileChanged += OnWirelessNetWorkProfileChanged;
            _wirelessNetwork.WirelessNetworkConnectionChanged += OnWirelessNetworkConnectionChanged;

            // Both handlers are called directly with null arguments to set the initial state, so
            // neither may rely on sender or args.
            OnWirelessNetWorkProfileChanged(null, null);
            OnWirelessNetworkConnectionChanged(null, null);

        }

        void OnWirelessNetWorkProfileChanged(object sender, EventArgs e)
        {
            // Unsave is shown only for a real network that has a saved profile, never for the
            // "Others" entry.
            Unsave.IsVisible = !IsOtherNetwork && _wirelessNetwork.IsExistProfileInfo;
            RaisePropertyChanged(() => IsShowPassword);
        }

        void OnWirelessNetworkConnectionChanged(object sender, EventArgs e)
        {
            if (_wirelessNetwork == null)
                return;
            // Example: Connected gives a checked toggle labelled "Disconnect"; a status other than
            // Connected or Disconnected appends the translated status in parentheses after the
            // name.
            Connect.IsChecked = (_wirelessNetwork.ConnectionStatus == OperationStatus.Connected);
            Connect.Description = _wirelessNetwork.ConnectionStatus==OperationStatus.Connected? "Disconnect":"Connect";
            Description = (_wirelessNetwork.ConnectionStatus != OperationStatus.Connected && _wirelessNetwork.ConnectionStatus != OperationStatus.Disconnected)
                ? TranslateHelper.Translate(Name) + "(" + TranslateHelper.Translate(_wirelessNetwork.ConnectionStatus.ToString()) + ")"
                : TranslateHelper.Translate(Name);
        }

        void OnConnectedExecute(object obj)
        {
            // Branches on IsChecked as it stands when the handler runs; that flag mirrors whether
            // the network reported Connected.
            if (Connect.IsChecked)
            {
                _tcpIpInterfaceInfo.TryDisConnectNetwork();
            }
            else
            {
                if (IsOtherNetwork)
                {
                    // For the "Others" entry the typed name becomes the SSID; after a successful
                    // profile write, the listed network with that name is told its profile changed
                    // so its row refreshes.
                    _wirelessNetwork.SSID = NetworkName;
                    if (_wirelessNetwork.SetNetworkProfile(Password))
                    {
                        var profile = _tcpIpInterfaceInfo.WirelessNetworks.FirstOrDefault(x => x.Name == _wirelessNetwork.SSID);
                        if (profile != null)
                        {
                            profile.RaiseWirelessNetworkProfileChanged();
                        }
                    }
                }
                else if (!_wirelessNetwork.IsExistProfileInfo)
                {
                    // An open network gets an empty-password profile; a secured one gets a profile
                    // only when a password was typed.
                    if (!_wirelessNetwork.IsSecurityEnabled)
                    {
                        _wirelessNetwork.SetNetworkProfile(string.Empty);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Password))
                        {
                            _wirelessNetwork.SetNetworkProfile(Password);
                        }
                    }
                }

                // Reached on every connect branch, even when the profile write failed or was
                // skipped.
                _tcpIpInterfaceInfo.TryConnectToNetwork(_wirelessNetwork);
            }
        }

        void OnUnSaveExcute(object obj)
        {
            _wirelessNetwork.DeleteNetworkProfile();
        }


        /// <summary>
        /// "Others" does nothing on selection. An open network gets an empty-password profile and
        /// is connected. A secured network is connected only if a saved profile exists; otherwise
        /// the user must enter a password and use Connect.
        /// </summary>
        public void ChangeToSelectedNetwork()
        {
            if (IsOtherNetwork)
            {
                
            }
            else if (! _wirelessNetwork.IsSecurityEnabled)
            {
                _wirelessNetwork.SetNetworkProfile(string.Empty);
                _tcpIpInterfaceInfo.TryConnectToNetwork(_wirelessNetwork);
            }
            else 
            {
                if (_wirelessNetwork.IsExistProfileInfo )
                {
                    _tcpIpInterfaceInfo.TryConnectToNetwork(_wirelessNetwork);
                }
            }
        }

    }
}
