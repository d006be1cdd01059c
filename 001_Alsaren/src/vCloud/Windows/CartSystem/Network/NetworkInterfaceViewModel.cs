/*
 * Presents one network adapter's IPv4 settings as editable fields and writes them back to the
 * adapter when the user saves. The constructor builds a DHCP toggle, five address fields and a
 * Save button from the wrapped NetworkInterfaceInfo, then Initialize fills them from Info and
 * subscribes to the field and Info events. While DHCP is on, the address fields are disabled and
 * show Info's values. On save, the fields are checked, copied to Info and committed; a failed save
 * reloads the fields from Info. Dispose must be called to detach every handler that Initialize
 * attached.
 */
using System;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.SystemSettingModule.ViewModels;
using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using vCloud.Windows.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using OperationStatus = Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus;

namespace vCloud.Windows.CartSystem.Network
{
    public class NetworkInterfaceViewModel : CartGroupViewModel, IDisposable
    {
        /// <summary>
        /// These keys name the parameter view models created in the constructor.
        /// </summary>
        public const string ParameterKeyEnableDhcp = "AutoConfigIPAddress";
        public const string ParameterKeyIPv4IpAddress = "IPv4Setting";
        public const string ParameterKeyIPv4Subnetmask = "Subnetmask";
        public const string ParameterKeyIPv4Gateway = "DefaultGateway";
        public const string ParameterKeyPreferredDNSServer = "PreferredDNSServer";
        public const string ParameterKeyStandbyDNSServer = "StandbyDNSServer";

        public BoolViewModel AutoConfigIpAddress { get; private set; }

        public IpAddressViewModel IpAddress { get; private set; }

        public IpAddressViewModel SubnetMask { get; private set; }

        public IpAddressViewModel Gateway { get; private set; }

        public IpAddressViewModel PreferredDNSServer { get; private set; }

        public IpAddressViewModel StandbyDNSServer { get; private set; }

        protected SingleButtonViewModel ConfirmButton { get; private set; }

        protected NetworkInterfaceInfo Info { get; }

        /// <summary>
        /// Mirrors Info's operational status, kept current through Info.OperationStatusChanged, and
        /// raises a change only when the value differs.
        /// </summary>
        private OperationStatus _status;
        public OperationStatus OperationalStatus
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(() => OperationalStatus);
                }
            }
        }

        /// <summary>
        /// Set once in Initialize from IsInnerNetwork, so it only reflects the address loaded at
        /// that point.
        /// </summary>
        private bool _isEditEnable;

        public bool IsEditEnable
        {
            get { return _isEditEnable; }
            set
            {
                if (_isEditEnable != value)
                {
                    _isEditEnable = value;
                    OnPropertyChanged(() => IsEditEnable);
                }
            }
        }

        /// <summary>
        /// Info must be set before Initialize runs, since Initialize reads from it. Initialize is
        /// virtual and is called from here, so an override runs before a derived class's
        /// constructor body.
        /// </summary>
        public NetworkInterfaceViewModel(NetworkInterfaceInfo info) : base(info.MacAddress)
        {
            Info = info;
            Description = info.Description;

            AutoConfigIpAddress = new BoolViewModel(ParameterKeyEnableDhcp);
            IpAddress = new IpAddressViewModel(ParameterKeyIPv4IpAddress, 15);
            SubnetMask = new IpAddressViewModel(ParameterKeyIPv4Subnetmask, 15);
            Gateway = new IpAddressViewModel(ParameterKeyIPv4Gateway, 15);
            PreferredDNSServer = new IpAddressViewModel(ParameterKeyPreferredDNSServer, 15);
            StandbyDNSServer = new IpAddressViewModel(ParameterKeyStandbyDNSServer, 15);
            ConfirmButton = new SingleButtonViewModel("NetworkConfigureSet", "Save", OnExcuteSet, false);

            Parameters.Add(AutoConfigIpAddress);
            Parameters.Add(IpAddress);
            Parameters.Add(SubnetMask);
            Parameters.Add(Gateway);
            Parameters.Add(PreferredDNSServer);
            Parameters.Add(StandbyDNSServer);
            Parameters.Add(ConfirmButton);

            Initialize();
        }

        /// <summary>
        /// Validation rules: with DHCP on, the static address, mask and gateway are not checked or
        /// copied to Info. A DNS server may be empty, but a non-empty one must be valid whether or
        /// not DHCP is on. Only a true result from SaveChanges shows success and keeps the user's
        /// entries; every other path shows "SaveFailed" and reloads the fields from Info.
        /// </summary>
        private void OnExcuteSet(object obj)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();

            // Address, mask and gateway must be valid unless DHCP is on; any failure falls
            // through to the failure message and a reload from the adapter.
            if (AutoConfigIpAddress.IsChecked || (IPAddressValidator.IsAddressValid(IpAddress.Value) && IPAddressValidator.IsAddressValid(SubnetMask.Value) &&
                IPAddressValidator.IsAddressValid(Gateway.Value)))
            {
                // Copying to Info happens here, before the DNS checks below, so a DNS failure
                // reloads the values just copied.
                if (!AutoConfigIpAddress.IsChecked)
                {
                    Info.IpAddress.Value = IpAddress.Value;
                    Info.SubnetMask.Value = SubnetMask.Value;
                    Info.GateWay.Value = Gateway.Value;
                    Info.PreferredDNSServer.Value = PreferredDNSServer.Value;
                    Info.StandbyDNSServer.Value = StandbyDNSServer.Value;
                }

                if (!string.IsNullOrEmpty(PreferredDNSServer.Value) && !IPAddressValidator.IsAddressValid(PreferredDNSServer.Value))
                {
                    uiManager.ShowHintMessage("SaveFailed");
                    RefreshValue();
                    return;
                }

                if (!string.IsNullOrEmpty(StandbyDNSServer.Value) && !IPAddressValidator.IsAddressValid(StandbyDNSServer.Value))
                {
                    uiManager.ShowHintMessage("SaveFailed");
                    RefreshValue();
                    return;
                }

                // The DHCP flag from the toggle is passed as the first argument, so Info decides
                // between static and automatic configuration.
                if (Info.SaveChanges(AutoConfigIpAddress.IsChecked, false))
                {
                    uiManager.ShowHintMessage("SaveSuccess");
                    return;
                }
            }

            uiManager.ShowHintMessage("SaveFailed");
            RefreshValue();
        }

        /// <summary>
        /// A null EnableDhcp is treated as off. Index 1 means checked, 0 means unchecked.
        /// </summary>
        private void RefreshValue()
        {
            AutoConfigIpAddress.UpdateValue(string.Empty, Info.EnableDhcp != null && Info.EnableDhcp.Value ? 1 : 0);
            IpAddress.UpdateValue(Info.IpAddress.Value, 0);
            SubnetMask.UpdateValue(Info.SubnetMask.Value, 0);
            Gateway.UpdateValue(Info.GateWay.Value, 0);
            PreferredDNSServer.UpdateValue(Info.PreferredDNSServer.Value, 0);
            StandbyDNSServer.UpdateValue(Info.StandbyDNSServer.Value, 0);
        }

        /// <summary>
        /// Info.UpdateAddressInfo(true) is called first so the fields are filled from freshly read
        /// adapter values, not stale ones.
        /// </summary>
        protected virtual void Initialize()
        {
            Info.UpdateAddressInfo(true);

            AutoConfigIpAddress.UpdateValue(string.Empty, Info.EnableDhcp != null && Info.EnableDhcp.Value ? 1 : 0);
            IpAddress.UpdateValue(Info.IpAddress.Value, 0);
            SubnetMask.UpdateValue(Info.SubnetMask.Value, 0);
            Gateway.UpdateValue(Info.GateWay.Value, 0);
            PreferredDNSServer.UpdateValue(Info.PreferredDNSServer.Value, 0);
            StandbyDNSServer.UpdateValue(Info.StandbyDNSServer.Value, 0);

            IpAddress.IsActive = true;
            SubnetMask.IsActive = true;
            Gateway.IsActive = true;
            PreferredDNSServer.IsActive = true;
            StandbyDNSServer.IsActive = true;

            // Every subscription made here is removed in Dispose. If one is added here without a
            // matching removal there, the view model stays attached to a longer-lived Info.
            SubnetMask.SetDefaultSubnetMask += ExecuteSetDefaultSubnetMask;
            AutoConfigIpAddress.IsCheckedChanged += AutoConfigIpAddressChanged;

            // The address fields are editable only while DHCP is off. AutoConfigIpAddressChanged
            // keeps this in step afterwards.
            IpAddress.IsEnabled = !AutoConfigIpAddress.IsChecked;
            SubnetMask.IsEnabled = !AutoConfigIpAddress.IsChecked;
            Gateway.IsEnabled = !AutoConfigIpAddress.IsChecked;
            PreferredDNSServer.IsEnabled = !AutoConfigIpAddress.IsChecked;
            StandbyDNSServer.IsEnabled = !AutoConfigIpAddress.IsChecked;

            OperationalStatus = Info.OperationalStatus;

            Info.NetworkConfigureChanged += OnNetworkConfigureChanged;
            Info.OperationStatusChanged += OperationStatusChanged;

            IsEditEnable = IsInnerNetwork();
        }

        private bool IsInnerNetwork()
        {
            if (Info.IpAddress.Value.EndsWith("137.1"))
                return false;
            return true;
        }

        /// <summary>
        /// Runs when Info reports a configuration change and overwrites any unsaved edits with
        /// Info's values.
        /// </summary>
        private void OnNetworkConfigureChanged(object sender, EventArgs eventArgs)
        {
            // As in RefreshValue, a null EnableDhcp counts as off.
            AutoConfigIpAddress.Index = Info.EnableDhcp != null && Info.EnableDhcp.Value ? 1 : 0;

            IpAddress.UpdateValue(Info.IpAddress.Value, 0);
            SubnetMask.UpdateValue(Info.SubnetMask.Value, 0);
            Gateway.UpdateValue(Info.GateWay.Value, 0);
            PreferredDNSServer.UpdateValue(Info.PreferredDNSServer.Value, 0);
            StandbyDNSServer.UpdateValue(Info.StandbyDNSServer.Value, 0);
        }

        private void OperationStatusChanged(object sender, OperationStatus status)
        {
            OperationalStatus = status;
        }

        /// <summary>
        /// Turning DHCP on discards typed values by reloading them from Info. Turning it off keeps
        /// whatever the fields currently show, so the user edits from there.
        /// </summary>
        private void AutoConfigIpAddressChanged(object sender, EventArgs e)
        {
            var enableDhcp = AutoConfigIpAddress.IsChecked;
            IpAddress.IsEnabled = !enableDhcp;
            SubnetMask.IsEnabled = !enableDhcp;
            Gateway.IsEnabled = !enableDhcp;
            PreferredDNSServer.IsEnabled = !enableDhcp;
            StandbyDNSServer.IsEnabled = !enableDhcp;

            if (enableDhcp)
            {
                IpAddress.UpdateValue(Info.IpAddress.Value, 0);
                SubnetMask.UpdateValue(Info.SubnetMask.Value, 0);
                Gateway.UpdateValue(Info.GateWay.Value, 0);
                PreferredDNSServer.UpdateValue(Info.PreferredDNSServer.Value, 0);
                StandbyDNSServer.UpdateValue(Info.StandbyDNSServer.Value, 0);
            }
        }

        /// <summary>
        /// Raised by the subnet mask field. It replaces the mask with the value
        /// NetworkInterfaceInfo derives from the currently typed address.
        /// </summary>
        private void ExecuteSetDefaultSubnetMask(object sender, EventArgs eventArgs)
        {
            var defaultsubnetMask = NetworkInterfaceInfo.GetDefaultSubnetMaskWithIpAddress(IpAddress.Value);
            SubnetMask.UpdateValue(defaultsubnetMask, 0);
        }

        /// <summary>
        /// Virtual so WirelessInterfaceViewModel can also dispose its wireless list after these
        /// handlers are detached.
        /// </summary>
        public virtual void Dispose()
        {
            SubnetMask.SetDefaultSubnetMask -= ExecuteSetDefaultSubnetMask;
            AutoConfigIpAddress.IsCheckedChanged -= AutoConfigIpAddressChanged;

            Info.NetworkConfigureChanged -= OnNetworkConfigureChanged;
            Info.OperationStatusChanged -= OperationStatusChanged;
        }
    }
}
