/*
 * Wraps one network adapter and keeps its IPv4 settings (DHCP flag, address, mask and gateway) as
 * editable parameters, each holding a current value and a last-known default. Load reads the
 * adapter's live settings through ParseTcpIpInfo. While DHCP is on, the object listens for system
 * address changes so that UpdateAddressInfo keeps the defaults in step. SaveChanges writes edited
 * values to the adapter through WMI on the matching Win32_NetworkAdapterConfiguration, reports
 * failures in message boxes, then re-reads the live state. A rollback instead returns every
 * parameter to its default.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Management;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    /// <summary>
    /// Represents a network interface card or wireless network interface card.
    /// </summary>
    public class NetworkInterfaceInfo
    {
        /// <summary>
        /// Numeric return codes from the WMI configuration calls that get their own message; each
        /// name doubles as the translation key shown by HandleSetNetworkReturnValue, and any other
        /// code is treated as Unknow.
        /// </summary>
        private enum NetworkInterfaceErrors
        {
            Unknow = -1,
            Success = 0,
            InvalidSubnetMask = 66,
            InvalidIpAddress = 70,
            InvalidGateWay = 71,
        }
        /// <summary>
        /// Parameter names given to the four NetworkInterfaceInfoParam instances created in Load.
        /// </summary>
        public const string ParameterKeyEnableDhcp = "AutoConfigIPAddress";
        public const string ParameterKeyIPv4IpAddress = "IPv4Setting";
        public const string ParameterKeyIPv4Subnetmask = "Subnetmask";
        public const string ParameterKeyIPv4Gateway = "DefaultGateway";

        /// <summary>
        /// Load assigns all four parameters, so the null check below only trips if Load returns
        /// without assigning one of them; a null networkInterface throws from Load first.
        /// </summary>
        internal NetworkInterfaceInfo(NetworkInterface networkInterface)
        {
            Load(networkInterface);
            if ((EnableDhcp == null) || (IpAddress == null) || (SubnetMask == null) || (GateWay == null))
            {
                throw new ArgumentNullException("TcpIpSetting parameters");
            }
        }

        private string _ipAddress;
        private string _macAddress;
        private string _description;
        private OperationStatus _operationalStatus;

        /// <summary>
        /// Gets the id of this network interface.
        /// </summary>
        public Guid Guid { get; private set; }

        /// <summary>
        /// Gets the NetworkInterfaceType of the interface.
        /// </summary>
        public NetworkInterfaceType NetworkInterfaceType { get; private set; }

        /// <summary>
        /// Gets the mac address.
        /// </summary>
        public string MacAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the enable DHCP.
        /// </summary>
        public NetworkInterfaceInfoParam<bool> EnableDhcp
        {
            get;
            private set;
        }


        public OperationStatus OperationalStatus
        {
            get { return _operationalStatus; }
            // The hook and the event run only on a real change, so setting the same status again
            // from repeated refreshes raises nothing.
            set
            {
                if (_operationalStatus != value)
                {
                    _operationalStatus = value;
                    UpdateCurrentNetworkStatus(_operationalStatus);
                    OnOperationStatusChanged();
                }
            }
        }

        public NetworkInterfaceInfoParam<string> IpAddress
        {
            get;
            private set;
        }

        public NetworkInterfaceInfoParam<string> SubnetMask
        {
            get;
            private set;
        }

        public NetworkInterfaceInfoParam<string> GateWay
        {
            get;
            private set;
        }

        #region [Public Methods]
        /// <summary>
        /// Checks the current values, not the defaults. The address and mask are required; the
        /// gateway is optional and is only parsed when non-empty. The first failure shows one
        /// message titled with the adapter description and stops; for example, a blank mask with a
        /// bad gateway reports only the mask.
        /// </summary>
        public bool ValidIpProperties()
        {
            IMessageBoxService msgBox = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IMessageBoxService>();
            if (!IsAddressValid(IpAddress.Value))
            {
                msgBox.ShowMessageBox(Description, TranslateHelper.Translate("InvalidIpAddress"), MessageBoxButtonEnum.OK);
                return false;
            }
            else if (!IsAddressValid(SubnetMask.Value))
            {
                msgBox.ShowMessageBox(Description, TranslateHelper.Translate("InvalidSubnetMask"), MessageBoxButtonEnum.OK);
                return false;
            }
            else if ((!string.IsNullOrEmpty(GateWay.Value)) && (!IsAddressValid(GateWay.Value)))
            {
                msgBox.ShowMessageBox(Description, TranslateHelper.Translate("InvalidGateWay"), MessageBoxButtonEnum.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true on success or rollback and false on most failures. For an unrecognised
        /// static-address error code, it returns the user's choice in the dialog instead.
        /// </summary>
        public bool SaveChanges(bool enableDhcp, bool rollback = false)
        {
            if (rollback)
            {
                // UpdateDefaultValue also sets Value, so this puts every edited value back to its
                // default; no WMI call is made.
                UpdateDefaults(EnableDhcp.DefaultValue, IpAddress.DefaultValue, SubnetMask.DefaultValue, GateWay.DefaultValue);
                return true;
            }

            uint result = 0;
            const string command = "select * from Win32_NetworkAdapterConfiguration ";
            using (var mc = new ManagementObjectSearcher(command))
            {
                // WMI reports the MAC with colons, while MacAddress holds
                // PhysicalAddress.ToString() hex without separators, so colons are stripped before
                // comparing.
                var wmi = mc.Get().OfType<ManagementObject>().FirstOrDefault(x => (x["MacAddress"] != null) && (((string)x["MacAddress"]).Replace(":", "") == MacAddress));
                if (wmi == null)
                {
                    Logger.WriteLineError("Adapter {0} is not enabled.", MacAddress);
                    HandleSetNetworkReturnValue(NetworkInterfaceErrors.Unknow);
                    return false;
                }
                if (enableDhcp)
                {
                    // EnableDHCP is only invoked when WMI says DHCP is off, so asking for DHCP on
                    // an adapter already using it skips straight to the common success path.
                    if (!(bool)wmi["DHCPEnabled"])
                    {
                        result = (uint)wmi.InvokeMethod("EnableDHCP", null);
                        if (result != 0)
                        {
                            // For return code 84 the netsh fallback is started without waiting for
                            // it or checking its exit code. Execution then falls through to the
                            // success path and returns true.
                            if (result == 84)
                            {
                                // do enable DHCP action in cmd, due to EnableDHCP() don't work for some machines
                                NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => x.GetPhysicalAddress().ToString() == MacAddress);
                                // The adapter name is embedded in a quoted netsh argument, so a
                                // name containing a quote character skips the fallback.
                                if (nic != null && !nic.Name.Contains("\""))
                                {
                                    try
                                    {
                                        Process process = new Process();
                                        process.StartInfo.FileName = "netsh.exe";
                                        process.StartInfo.Arguments = string.Format("interface ip set address \"{0}\" DHCP", nic.Name);
                                        process.StartInfo.UseShellExecute = false;
                                        process.StartInfo.CreateNoWindow = true;
                                        process.Start();
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.WriteLineError("netsh command exception : {0}", ex.Message);
                                    }
                                }
                            }
                            else
                            {
                                Logger.WriteLineError("Enable DHCP failed. Error code:" + result);
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // EnableStatic is only attempted when both address and mask are non-blank;
                    // with either blank, only the gateway step below can run.
                    if (!string.IsNullOrWhiteSpace(IpAddress.Value) && !string.IsNullOrWhiteSpace(SubnetMask.Value))
                    {
                        result = (uint)wmi.InvokeMethod("EnableStatic", new object[]
                                                        {
                                                            new[] {IpAddress.Value}, new[] {SubnetMask.Value}
                                                        });
                        if (result != 0)
                        {
                            var errorCode = NetworkInterfaceErrors.Unknow;
                            // A code such as 70 becomes InvalidIpAddress and shows its own
                            // message, and the handler returns null, so this returns false. A code
                            // outside the enum is shown as NetworkUnknownError with the raw
                            // number. The user's OK or Cancel then becomes the return value.
                            if (Enum.IsDefined(typeof(NetworkInterfaceErrors), (int)result))
                            {
                                errorCode = (NetworkInterfaceErrors)(int)result;
                            }
                            Logger.WriteLineError("Set static IP address failed. Error code:" + result);
                            return HandleSetNetworkReturnValue(errorCode, result) ?? false;
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(GateWay.Value))
                    {
                        // The single gateway is given metric 1; a blank gateway skips this call,
                        // so an existing gateway on the adapter is not cleared here.
                        result = (uint)wmi.InvokeMethod("SetGateways", new object[]
                                                        {
                                                            new[] {GateWay.Value}, new[] {(ushort)1}
                                                        });
                        if (result != 0)
                        {
                            HandleSetNetworkReturnValue(NetworkInterfaceErrors.InvalidGateWay);
                            Logger.WriteLineError("Set static default gateway failed. Error code:" + result);
                            return false;
                        }
                    }
                    // Only the static path commits the entered values as defaults here; the DHCP
                    // path relies on UpdateAddressInfo below to pick up whatever the adapter now
                    // reports.
                    UpdateDefaults(false, IpAddress.Value, SubnetMask.Value, GateWay.Value);
                }
            }
            // Raised before the live state is re-read, so listeners see the values as entered
            // rather than as re-read.
            var handler = ConfigInfoChanged;
            if (handler != null) handler(this, EventArgs.Empty);

            UpdateAddressInfo();
            // Set last: when this changes the flag, ValueChanged on EnableDhcp subscribes to or
            // unsubscribes from address-change notifications through OnEnableDhcpValueChanged.
            EnableDhcp.Value = enableDhcp;
            return true;
        }

        #endregion

        protected virtual void OnOperationStatusChanged()
        {
            EventHandler handler = OperationStatusChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public EventHandler OperationStatusChanged;
        public EventHandler NetworkConfigureChanged;
        internal EventHandler ConfigInfoChanged;

        /// <summary>
        /// Mirrors the subscription made in OnEnableDhcpValueChanged, which only happens for
        /// Ethernet and Wireless80211 adapters; removing an absent handler is harmless.
        /// </summary>
        internal virtual void Dispose()
        {
            if (NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            {
                NetworkChange.NetworkAddressChanged -= NetworkChangeOnNetworkAddressChanged;
            }
        }

        #region Private Methods

        private void OnNetworkConfigureChanged()
        {
            EventHandler handler = NetworkConfigureChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each UpdateDefaultValue call overwrites both value and default, so pending edits are
        /// discarded. The null checks allow this to run before Load has created the parameters.
        /// </summary>
        private void UpdateDefaults(bool enableDhcp, string address, string submask, string getway)
        {
            if (EnableDhcp != null)
                EnableDhcp.UpdateDefaultValue(enableDhcp);
            if (IpAddress != null)
                IpAddress.UpdateDefaultValue(address);
            if (SubnetMask != null)
                SubnetMask.UpdateDefaultValue(submask);
            if (GateWay != null)
                GateWay.UpdateDefaultValue(getway);
            OnNetworkConfigureChanged();
        }

        /// <summary>
        /// Handles every system address change, not only this adapter's; UpdateAddressInfo looks
        /// this adapter up again by Guid.
        /// </summary>
        private void NetworkChangeOnNetworkAddressChanged(object sender, EventArgs eventArgs)
        {
            Logger.WriteLineVerbose("Network log - NetworkChangeOnNetworkAddressChanged, update Ethernet tcpip setting");
            UpdateAddressInfo();
        }

        /// <summary>
        /// Refreshes status and addresses from the live adapter. The DHCP flag is left alone unless
        /// updateDhcp is true, because changing it here would fire OnEnableDhcpValueChanged. If the
        /// adapter is no longer listed, nothing changes and no event is raised.
        /// </summary>
        public void UpdateAddressInfo(bool updateDhcp = false)
        {
            try
            {
                // Adapters are matched by Guid, not MAC, so this still finds the adapter when the
                // WMI MAC lookup in SaveChanges would not.
                var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => new Guid(x.Id) == Guid);
                if (nic != null)
                {
                    OperationalStatus = nic.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up
                                            ? OperationStatus.Connected
                                            : OperationStatus.Disconnected;
                    bool enableDhcp = false;
                    string address = string.Empty;
                    string submask = string.Empty;
                    string getway = string.Empty;

                    ParseTcpIpInfo(nic, out enableDhcp, out address, out submask, out getway);
                    if (updateDhcp)
                    {
                        if (EnableDhcp != null)
                            EnableDhcp.UpdateDefaultValue(enableDhcp);
                    }
                    if (IpAddress != null)
                        IpAddress.UpdateDefaultValue(address);
                    if (SubnetMask != null)
                        SubnetMask.UpdateDefaultValue(submask);
                    if (GateWay != null)
                        GateWay.UpdateDefaultValue(getway);
                    OnNetworkConfigureChanged();
                }
            }
            catch (NetworkInformationException ex)
            {
                // When adapter information cannot be read, the adapter is marked disconnected and
                // all address defaults are blanked rather than left stale. Any other exception is
                // only logged.
                OperationalStatus = OperationStatus.Disconnected;
                if (IpAddress != null)
                    IpAddress.UpdateDefaultValue(string.Empty);
                if (SubnetMask != null)
                    SubnetMask.UpdateDefaultValue(string.Empty);
                if (GateWay != null)
                    GateWay.UpdateDefaultValue(string.Empty);
                OnNetworkConfigureChanged();
                Logger.WriteLineError("NetworkInterfaceInfo.UpdateAddressInfo happens NetworkInformationException:{0}", ex);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("NetworkInterfaceInfo.UpdateAddressInfo happens Exception:{0}", ex);
            }
        }

        private void Load(NetworkInterface networkInterface)
        {
            if (networkInterface == null)
            {
                throw new ArgumentNullException("networkInterface");
            }
            // Interface ids are parsed as GUIDs; an id in another format makes the Guid
            // constructor throw out of the constructor.
            Guid = new Guid(networkInterface.Id);
            NetworkInterfaceType = networkInterface.NetworkInterfaceType;
            Description = networkInterface.Description;
            OperationalStatus = networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up
                                    ? OperationStatus.Connected
                                    : OperationStatus.Disconnected;
            MacAddress = networkInterface.GetPhysicalAddress().ToString();
            bool enableDhcp = false;
            string address = string.Empty;
            string submask = string.Empty;
            string getway = string.Empty;
            ParseTcpIpInfo(networkInterface, out enableDhcp, out address, out submask, out getway);

            EnableDhcp = new NetworkInterfaceInfoParam<bool>(ParameterKeyEnableDhcp, enableDhcp);
            IpAddress = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4IpAddress, address);
            SubnetMask = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4Subnetmask, submask);
            GateWay = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4Gateway, getway);
            // The handler is attached before the direct call below, so later toggles are tracked
            // too. The direct call sets up the initial subscription and refresh for an adapter
            // that already uses DHCP.
            EnableDhcp.ValueChanged += OnEnableDhcpValueChanged;
            OnEnableDhcpValueChanged(null, null);
        }

        /// <summary>
        /// Runs on each change of EnableDhcp.Value and once from Load. When DHCP turns on, it
        /// subscribes for Ethernet and Wireless80211 adapters and refreshes immediately. Other
        /// adapter types still get the one-off refresh. When DHCP turns off, address changes stop
        /// overwriting the static values the user is editing.
        /// </summary>
        private void OnEnableDhcpValueChanged(object sender, EventArgs e)
        {
            // only handle network address change when dhcp is enabled
            if (EnableDhcp.Value)
            {
                if (NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    NetworkChange.NetworkAddressChanged += NetworkChangeOnNetworkAddressChanged;
                }
                NetworkChangeOnNetworkAddressChanged(null, null);
            }
            else
            {
                if (NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    NetworkChange.NetworkAddressChanged -= NetworkChangeOnNetworkAddressChanged;
                }
            }
        }


        /// <summary>
        /// Parses the TCP/IP settings.
        /// </summary>
        private void ParseTcpIpInfo(NetworkInterface networkInterface,
                out bool enbleDhcp, out string address, out string submask, out string getway)
        {
            // All out parameters are assigned on every path; a missing address or gateway yields
            // empty strings rather than null.
            IPInterfaceProperties ipProperties = networkInterface.GetIPProperties();
            IPv4InterfaceProperties ipv4 = ipProperties.GetIPv4Properties();
            if (ipv4 != null)
            {
                enbleDhcp = ipv4.IsDhcpEnabled;
            }
            else
            {
                enbleDhcp = false;
            }
            // Prefers an IPv4 address whose origin matches the DHCP flag. If a DHCP-enabled
            // adapter has no DHCP-origin address yet, it falls back to a manually assigned one; if
            // neither exists, address and mask are empty.
            UnicastIPAddressInformation address4 = enbleDhcp ?
                            ipProperties.UnicastAddresses.FirstOrDefault(
                            x => x.Address.AddressFamily == AddressFamily.InterNetwork &&
                                    x.PrefixOrigin == PrefixOrigin.Dhcp) :
                            ipProperties.UnicastAddresses.FirstOrDefault(
                            x => x.Address.AddressFamily == AddressFamily.InterNetwork &&
                                    x.PrefixOrigin == PrefixOrigin.Manual);
            if (address4 == null)
            {//if dhcp return null then we get static configuration;
                address4 = ipProperties.UnicastAddresses.FirstOrDefault(x =>
                                                                        x.Address.AddressFamily == AddressFamily.InterNetwork &&
                                                                        x.PrefixOrigin == PrefixOrigin.Manual);
            }
            if (address4 != null)
            {
                address = address4.Address.ToString();
                submask = address4.IPv4Mask != null ? address4.IPv4Mask.ToString() : GetDefaultSubnetMaskWithIpAddress(address);
            }
            else
            {
                address = string.Empty;
                submask = string.Empty;
            }
            // getways
            var getwayAddress = ipProperties.GatewayAddresses.FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork);
            if (getwayAddress != null)
            {
                getway = getwayAddress.Address.ToString();
                if (getway == "0.0.0.0")
                {
                    getway = string.Empty;
                }
            }
            else
            {
                getway = string.Empty;
            }
        }

        /// <summary>
        /// Returns null after a known error message, or for Success without any dialog. Unknow
        /// gives a nullable bool from the user's answer. The OK/Cancel choice with a Continue
        /// question is only offered while SystemSettingWindow is open; otherwise a plain OK box is
        /// shown.
        /// </summary>
        private bool? HandleSetNetworkReturnValue(NetworkInterfaceErrors errorCode, uint result = 0)
        {
            if (errorCode == NetworkInterfaceErrors.Success) return null;

            var msgDlg = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IMessageBoxService>();
            if (errorCode != NetworkInterfaceErrors.Unknow)
            {
                msgDlg.ShowMessageBox(Description, TranslateHelper.Translate(errorCode.ToString()), MessageBoxButtonEnum.OK);
                return null;
            }
            var uiService = Alsaren.Infrastructure.ServiceManager.Instance.GetService<IUiService>();
            bool ifApplyIsFromSystemSettingWindow = uiService.CheckWindowIsOpen("SystemSettingWindow");
            MessageBoxButtonEnum buttons = ifApplyIsFromSystemSettingWindow ? MessageBoxButtonEnum.OKCancel : MessageBoxButtonEnum.OK;
            string strContinue = ifApplyIsFromSystemSettingWindow ? "\r\n" + TranslateHelper.Translate("Continue") + "?" : string.Empty;
            // The raw WMI code is formatted into the translated text's {0} placeholder; callers
            // that pass no result show 0.
            MessageBoxResultExtend rst = (MessageBoxResultExtend)msgDlg.ShowMessageBox(Description,
                string.Format(TranslateHelper.Translate("NetworkUnknownError") + strContinue, result), buttons);
            return rst == MessageBoxResultExtend.OK;
        }

        public static string GetDefaultSubnetMaskWithIpAddress(string iPAddress)
        {
            if (!IsAddressValid(iPAddress)) return string.Empty;
            IPAddress ip = IPAddress.Parse(iPAddress);
            var ipBytes = ip.GetAddressBytes();
            var first8Bits = ipBytes[0];
            if (first8Bits >= 0 && first8Bits <= 127) return "255.0.0.0";
            else if (first8Bits >= 128 && first8Bits <= 191) return "255.255.0.0";
            else if (first8Bits >= 192 && first8Bits <= 223) return "255.255.255.0";
            else return "0.0.0.0";
        }

        /// <summary>
        /// Any form IPAddress.TryParse accepts passes, including IPv6 text; null or empty is
        /// rejected first.
        /// </summary>
        private static bool IsAddressValid(string address)
        {
            if (string.IsNullOrEmpty(address)) return false;
            IPAddress ipaddr;
            return IPAddress.TryParse(address, out ipaddr);
        }
        #endregion

        /// <summary>
        /// Applies an external static configuration to the editable values only, without touching
        /// the adapter; SaveChanges must follow to apply it. A DHCP adapter is always switched; a
        /// static one only when the address, mask or gateway differs by ordinal comparison.
        /// </summary>
        internal void SychronizeStaticNetworkInterfaceInfo(NIConfigInfo niConfigInfo)
        {
            if (EnableDhcp.Value)
            {
                SetStaticFromConfigInfo(niConfigInfo);
                return;
            }
            if ((string.CompareOrdinal(niConfigInfo.IpAddress, IpAddress.Value) != 0)
                || (string.CompareOrdinal(niConfigInfo.Mask, SubnetMask.Value) != 0)
                || (string.CompareOrdinal(niConfigInfo.Getway, GateWay.Value) != 0))
            {
                SetStaticFromConfigInfo(niConfigInfo);
            }
        }

        private void SetStaticFromConfigInfo(NIConfigInfo niConfigInfo)
        {
            // Turning DHCP off first unsubscribes from address changes, so a refresh cannot
            // overwrite the values assigned next. Defaults are unchanged, so the parameters report
            // Dirty until saved.
            EnableDhcp.Value = false;
            IpAddress.Value = niConfigInfo.IpAddress;
            SubnetMask.Value = niConfigInfo.Mask;
            GateWay.Value = niConfigInfo.Getway;
        }

        /// <summary>
        /// Called from the OperationalStatus setter before OperationStatusChanged is raised; this
        /// class does nothing here.
        /// </summary>
        internal virtual void UpdateCurrentNetworkStatus(OperationStatus status)
        {
        }
    }
}
