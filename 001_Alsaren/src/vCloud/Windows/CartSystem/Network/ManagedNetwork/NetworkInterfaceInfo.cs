/*
 * Tracks one network adapter's IPv4 settings (DHCP flag, address, mask, gateway, preferred and
 * standby DNS), reading them through System.Net.NetworkInformation and writing them back through
 * the WMI Win32_NetworkAdapterConfiguration class. Each setting is a NetworkInterfaceInfoParam
 * that holds a pending Value and a DefaultValue, where DefaultValue is the last value read from or
 * applied to the adapter. Callers change Values, either directly or through
 * SychronizeStaticNetworkInterfaceInfo, check ValidIpProperties, and then call SaveChanges to
 * apply them or roll them back. UpdateAddressInfo rereads the adapter and overwrites both Value
 * and DefaultValue. For Ethernet and Wi-Fi adapters, it also runs on system address-change
 * notifications while DHCP is on. Events report link status changes, refreshed configuration and
 * successful saves.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Alsaren.Infrastructure.Collections;
using Alsaren.IUS.Common.Log;
using Alsaren.Services.SystemServices.ManagedNetwork;

namespace vCloud.Windows.CartSystem.Network.ManagedNetwork
{
    /// <summary>
    /// One instance per adapter. Adapter-backed instances come from the NetworkInterface
    /// constructor, and settings-only instances come from the value constructor.
    /// </summary>
    public class NetworkInterfaceInfo
    {

        /// <summary>
        /// Each key becomes the Name of the matching NetworkInterfaceInfoParam, one key per
        /// setting.
        /// </summary>
        public const string ParameterKeyEnableDhcp = "AutoConfigIPAddress";

        public const string ParameterKeyIPv4IpAddress = "IPv4Setting";

        public const string ParameterKeyIPv4Subnetmask = "Subnetmask";

        public const string ParameterKeyIPv4Gateway = "DefaultGateway";

        public const string ParameterKeyPreferredDNSServer = "PreferredDNSServer";

        public const string ParameterKeyStandbyDNSServer = "StandbyDNSServer";

        private string _ipAddress;
        private string _macAddress;
        private string _description;
        private OperationStatus _operationalStatus;

        public string Id { get; private set; }

        public Guid Guid { get; private set; }

        public NetworkInterfaceType NetworkInterfaceType { get; private set; }

        public string MacAddress { get; private set; }

        public string Description { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// For instances built from an adapter, changes to this parameter's Value subscribe or
        /// unsubscribe the address-change handler in OnEnableDhcpValueChanged.
        /// </summary>
        public NetworkInterfaceInfoParam<bool> EnableDhcp { get; private set; }

        public OperationStatus OperationalStatus
        {
            get { return _operationalStatus; }
            // Acts only on a real change. The virtual UpdateCurrentNetworkStatus runs before
            // OperationStatusChanged, so an override sees the new state before subscribers are
            // told.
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

        public NetworkInterfaceInfoParam<string> IpAddress { get; private set; }
        public NetworkInterfaceInfoParam<string> SubnetMask { get; private set; }
        public NetworkInterfaceInfoParam<string> GateWay { get; private set; }
        public NetworkInterfaceInfoParam<string> PreferredDNSServer { get; private set; }
        public NetworkInterfaceInfoParam<string> StandbyDNSServer { get; private set; }

        /// <summary>
        /// Raised with the new status each time OperationalStatus actually changes.
        /// </summary>
        public event EventHandler<OperationStatus> OperationStatusChanged;

        /// <summary>
        /// Raised after UpdateDefaults or UpdateAddressInfo has written new values and defaults.
        /// </summary>
        public event EventHandler NetworkConfigureChanged;

        /// <summary>
        /// Raised only on the non-rollback path of SaveChanges, after every WMI call it made has
        /// returned zero. It fires before the adapter is reread.
        /// </summary>
        internal event EventHandler ConfigInfoChanged;

        /// <summary>
        /// Reads identity and current settings from the adapter through Load. A null adapter throws
        /// ArgumentNullException from Load.
        /// </summary>
        internal NetworkInterfaceInfo(NetworkInterface networkInterface)
        {
            Load(networkInterface);
            if (EnableDhcp == null || IpAddress == null || SubnetMask == null || GateWay == null)
            {
                throw new ArgumentNullException("TcpIpSetting parameters");
            }
        }

        /// <summary>
        /// Builds a settings-only instance from the given values without querying hardware. Guid
        /// stays Guid.Empty, MacAddress stays null, and no ValueChanged handler is attached.
        /// </summary>
        internal NetworkInterfaceInfo(bool enbleDhcp, string address, string submask, string getway, string preferredDnsServer, string standbyDnsServer)
        {
            EnableDhcp = new NetworkInterfaceInfoParam<bool>(ParameterKeyEnableDhcp, enbleDhcp);
            IpAddress = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4IpAddress, address);
            SubnetMask = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4Subnetmask, submask);
            GateWay = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4Gateway, getway);
            PreferredDNSServer = new NetworkInterfaceInfoParam<string>(ParameterKeyPreferredDNSServer, preferredDnsServer);
            StandbyDNSServer = new NetworkInterfaceInfoParam<string>(ParameterKeyStandbyDNSServer, standbyDnsServer);

            if (EnableDhcp == null || IpAddress == null || SubnetMask == null || GateWay == null)
            {
                throw new ArgumentNullException("TcpIpSetting parameters");
            }
        }

        /// <summary>
        /// The IP address and subnet mask are required. Gateway and both DNS servers may be empty,
        /// but if they are set they must parse. For example, an empty gateway passes, while a
        /// gateway of "abc" returns false.
        /// </summary>
        public bool ValidIpProperties()
        {
            if (!IsAddressValid(IpAddress.Value))
            {
                return false;
            }
            if (!IsAddressValid(SubnetMask.Value))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(GateWay.Value) && !IsAddressValid(GateWay.Value))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(PreferredDNSServer.Value) && !IsAddressValid(PreferredDNSServer.Value))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(StandbyDNSServer.Value) && !IsAddressValid(StandbyDNSServer.Value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// When rollback is true, every Value is reset to its DefaultValue, no WMI call is made,
        /// and the method returns true. Otherwise it applies the settings to the WMI adapter whose
        /// MAC matches, stopping at the first failing step with false. On success it raises
        /// ConfigInfoChanged, rereads the adapter and sets EnableDhcp.Value.
        /// </summary>
        public bool SaveChanges(bool enableDhcp, bool rollback = false)
        {
            if (rollback)
            {
                // UpdateDefaults writes each default back into Value, which discards pending
                // edits. If EnableDhcp changes, its ValueChanged handler also runs.
                UpdateDefaults(EnableDhcp.DefaultValue, IpAddress.DefaultValue,
                               SubnetMask.DefaultValue, GateWay.DefaultValue,
                               PreferredDNSServer.DefaultValue, StandbyDNSServer.DefaultValue);
                return true;
            }

            uint errorCode = 0;
            using (var mcWmi = new System.Management.ManagementObjectSearcher("select * from Win32_NetworkAdapterConfiguration "))
            {
                // Colons are stripped from the WMI MAC so it matches the separator-free form
                // produced by GetPhysicalAddress().ToString(). The comparison is ordinal and
                // case-sensitive. If no configuration has a MAC, or none matches, mo is null.
                var mo = mcWmi.Get().OfType<System.Management.ManagementObject>().FirstOrDefault(x => x["MacAddress"] != null && ((string)x["MacAddress"]).Replace(":", "") == MacAddress);
               
                if (mo == null)
                {
                    Logger.WriteLineError("Adapter " + MacAddress + " is not enabled.");
                    HandleSetNetworkReturnValue(NetworkInterfaceErrors.Unknow);
                    return false;
                }
                {
                    if (enableDhcp)
                    {
                        // EnableDHCP is invoked only when WMI reports DHCP as off. If it is
                        // already on, nothing is written and the method goes straight to the
                        // success steps.
                        if (!(bool)mo["DHCPEnabled"])
                        {
                            errorCode = (uint)mo.InvokeMethod("EnableDHCP", null);
                            if (errorCode != 0)
                            {
                                // Only return code 84 takes the netsh path. That path logs but
                                // does not fail the save, so execution still reaches the success
                                // steps.
                                if (errorCode == 84)
                                {
                                    var tempAdapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => x.GetPhysicalAddress().ToString() == MacAddress);
                                    if (tempAdapter != null)
                                    {
                                        try
                                        {
                                            // The adapter name is placed inside double quotes in
                                            // the netsh argument string, so a name containing a
                                            // quote is not passed on.
                                            if (tempAdapter.Name != null && tempAdapter.Name.Contains("\""))
                                            {
                                                Logger.WriteLineError("netsh command skipped, invalid adapter name.");
                                            }
                                            else
                                            {
                                                var proc = new System.Diagnostics.Process();
                                                proc.StartInfo.FileName = "netsh.exe";
                                                proc.StartInfo.Arguments = "interface ip set address \"" + tempAdapter.Name + "\" DHCP";
                                                proc.StartInfo.UseShellExecute = false;
                                                proc.StartInfo.CreateNoWindow = true;
                                                // The process is started and not awaited. Its exit
                                                // code is not checked, and only an exception from
                                                // starting it is logged.
                                                proc.Start();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.WriteLineError($"netsh command exception : {ex}");
                                        }
                                    }
                                }
                                else
                                {
                                    Logger.WriteLineError("Enable DHCP failed. Error code:" + errorCode);
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // EnableStatic is called only when both the address and the mask are
                        // non-blank. With either blank, that step is skipped and the gateway and
                        // DNS steps still run.
                        if (!string.IsNullOrWhiteSpace(IpAddress.Value) && !string.IsNullOrWhiteSpace(SubnetMask.Value))
                        {
                            errorCode = (uint)mo.InvokeMethod("EnableStatic", new object[] { new[] { IpAddress.Value }, new[] { SubnetMask.Value } });
                            if (errorCode != 0)
                            {
                                var errors = NetworkInterfaceErrors.Unknow;
                                // A return code that is defined in NetworkInterfaceErrors is
                                // passed on by name. Any other code becomes Unknow.
                                if (Enum.IsDefined(typeof(NetworkInterfaceErrors), (int)errorCode))
                                {
                                    errors = (NetworkInterfaceErrors)errorCode;
                                }
                                Logger.WriteLineError("Set static IP address failed. Error code:" + errorCode);
                                HandleSetNetworkReturnValue(errors, errorCode);
                                return false;
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(GateWay.Value))
                        {
                            // Sets one gateway with a metric of 1.
                            errorCode = (uint)mo.InvokeMethod("SetGateways", new object[] { new[] { GateWay.Value }, new ushort[] { 1 } });
                            if (errorCode != 0)
                            {
                                HandleSetNetworkReturnValue(NetworkInterfaceErrors.InvalidGateWay);
                                Logger.WriteLineError("Set static default gateway failed. Error code:" + errorCode);
                                return false;
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(PreferredDNSServer.Value) || !string.IsNullOrWhiteSpace(StandbyDNSServer.Value))
                        {
                            var newDNS = mo.GetMethodParameters("SetDNSServerSearchOrder");
                            if (string.IsNullOrWhiteSpace(StandbyDNSServer.Value))
                            {
                                newDNS["DNSServerSearchOrder"] = new[] { PreferredDNSServer.Value };
                            }
                            else if (string.IsNullOrWhiteSpace(PreferredDNSServer.Value))
                            {
                                newDNS["DNSServerSearchOrder"] = new[] { StandbyDNSServer.Value };
                            }
                            else
                            {
                                newDNS["DNSServerSearchOrder"] = new[] { PreferredDNSServer.Value, StandbyDNSServer.Value };
                            }
                            var ret = mo.InvokeMethod("SetDNSServerSearchOrder", newDNS, null);

                            errorCode = (uint)ret["ReturnValue"];
                            if (errorCode != 0)
                            {
                                Logger.WriteLineError("Set DNS Server failed. Error code:" + errorCode);
                                return false;
                            }
                        }

                        // Records the applied static values as the new defaults, so Dirty becomes
                        // false for each parameter. The DHCP path skips this step and relies on
                        // the reread in UpdateAddressInfo.
                        UpdateDefaults(false, IpAddress.Value, SubnetMask.Value, GateWay.Value, PreferredDNSServer.Value, StandbyDNSServer.Value);
                    }
                }
            }

            var handler = this.ConfigInfoChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            // Called without updateDhcp, so the EnableDhcp default is not taken from the adapter
            // here. The next line sets its Value, which can fire OnEnableDhcpValueChanged.
            UpdateAddressInfo();
            EnableDhcp.Value = enableDhcp;
            return true;
        }

        /// <summary>
        /// Removes the address-change handler for Ethernet and Wi-Fi adapters. Removing a handler
        /// that was never added has no effect on a .NET event.
        /// </summary>
        internal virtual void Dispose()
        {
            if (NetworkInterfaceType == NetworkInterfaceType.Ethernet
                || NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
            {
                NetworkChange.NetworkAddressChanged -= NetworkChangeOnNetworkAddressChanged;
            }
        }

        /// <summary>
        /// Writes each given value into both Value and DefaultValue, skipping parameters that are
        /// null, then raises NetworkConfigureChanged once.
        /// </summary>
        private void UpdateDefaults(bool enableDhcp, string address, string submask, string getway, string preferredDnsServer, string standbyDnsServer)
        {
            if (EnableDhcp != null)
            {
                EnableDhcp.UpdateDefaultValue(enableDhcp);
            }
            if (IpAddress != null)
            {
                IpAddress.UpdateDefaultValue(address);
            }
            if (SubnetMask != null)
            {
                SubnetMask.UpdateDefaultValue(submask);
            }
            if (GateWay != null)
            {
                GateWay.UpdateDefaultValue(getway);
            }
            if (PreferredDNSServer != null)
            {
                PreferredDNSServer.UpdateDefaultValue(preferredDnsServer);
            }
            if (StandbyDNSServer != null)
            {
                StandbyDNSServer.UpdateDefaultValue(standbyDnsServer);
            }
            OnNetworkConfigureChanged();
        }

        /// <summary>
        /// Runs on the system's address-change notification, which may arrive on a thread other
        /// than the caller's. It is also called directly to force a refresh.
        /// </summary>
        private void NetworkChangeOnNetworkAddressChanged(object sender, EventArgs eventArgs)
        {
            Logger.WriteLineVerbose("Network log - NetworkChangeOnNetworkAddressChanged, update Ethernet tcpip setting");
            UpdateAddressInfo();
        }

        /// <summary>
        /// Finds the live adapter by Guid, refreshes the link status, and overwrites every
        /// parameter's Value and DefaultValue with what it parses, so unsaved edits are lost. The
        /// EnableDhcp parameter is refreshed only when updateDhcp is true. If no adapter matches,
        /// nothing changes and no event fires.
        /// </summary>
        public void UpdateAddressInfo(bool updateDhcp = false)
        {
            try
            {
                // new Guid(x.Id) throws FormatException for an Id that is not a GUID. The general
                // catch below only logs that.
                var ni = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x => new Guid(x.Id) == Guid);
                if (ni != null)
                {
                    OperationalStatus = ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up ? OperationStatus.Connected : OperationStatus.Disconnected;

                    bool enbleDhcp = false;
                    string address = string.Empty, subnetMask = string.Empty,
                           getway = string.Empty, preferredDnsServer = string.Empty, standbyDnsServer = string.Empty;                    
                    ParseTcpIpInfo(ni, out enbleDhcp, out address, out subnetMask, out getway, out preferredDnsServer, out standbyDnsServer);

                    if(updateDhcp && EnableDhcp != null)
                    {
                        EnableDhcp.UpdateDefaultValue(enbleDhcp);
                    }
                    if (IpAddress != null)
                    {
                        IpAddress.UpdateDefaultValue(address);
                    }
                    if (SubnetMask != null)
                    {
                        SubnetMask.UpdateDefaultValue(subnetMask);
                    }
                    if (GateWay != null)
                    {
                        GateWay.UpdateDefaultValue(getway);
                    }
                    if (PreferredDNSServer != null)
                    {
                        PreferredDNSServer.UpdateDefaultValue(preferredDnsServer);
                    }
                    if (StandbyDNSServer != null)
                    {
                        StandbyDNSServer.UpdateDefaultValue(standbyDnsServer);
                    }
                    OnNetworkConfigureChanged();
                }
            }
            catch(NetworkInformationException ex)
            {
                // On NetworkInformationException the adapter is treated as disconnected and the
                // address fields are cleared. The EnableDhcp parameter is left as it was.
                OperationalStatus = OperationStatus.Disconnected;

                if (IpAddress != null)
                {
                    IpAddress.UpdateDefaultValue(string.Empty);
                }
                if (SubnetMask != null)
                {
                    SubnetMask.UpdateDefaultValue(string.Empty);
                }
                if (GateWay != null)
                {
                    GateWay.UpdateDefaultValue(string.Empty);
                }
                if (PreferredDNSServer != null)
                {
                    PreferredDNSServer.UpdateDefaultValue(string.Empty);
                }
                if (StandbyDNSServer != null)
                {
                    StandbyDNSServer.UpdateDefaultValue(string.Empty);
                }
                OnNetworkConfigureChanged();
                Logger.WriteLineError($"NetworkInterfaceInfo.UpdateAddressInfo happens NetworkInformationException:{ex}");
            }
            catch(Exception ex)
            {
                Logger.WriteLineError($"NetworkInterfaceInfo.UpdateAddressInfo happens Exception:{ex}");
            }
        }

        /// <summary>
        /// Copies the identity fields, parses the TCP/IP settings, and creates the six parameters
        /// with those values as both Value and DefaultValue.
        /// </summary>
        private void Load(NetworkInterface networkInterface)
        {
            if (networkInterface == null)
            {
                throw new ArgumentNullException("networkInterface");
            }
            Id = networkInterface.Id;
            Guid = new Guid(networkInterface.Id);
            NetworkInterfaceType = networkInterface.NetworkInterfaceType;
            Description = networkInterface.Description;
            Name = networkInterface.Name;
            // This goes through the property setter, so UpdateCurrentNetworkStatus and
            // OperationStatusChanged can run during construction if the value differs from the
            // field's default.
            OperationalStatus = networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up ? OperationStatus.Connected : OperationStatus.Disconnected;
            MacAddress = networkInterface.GetPhysicalAddress().ToString();
            bool enbleDhcp;
            string address, subnetMask, getway, preferredDnsServer, standbyDnsServer;

            ParseTcpIpInfo(networkInterface, out enbleDhcp, out address, out subnetMask, out getway, out preferredDnsServer, out standbyDnsServer);

            EnableDhcp = new NetworkInterfaceInfoParam<bool>(ParameterKeyEnableDhcp, enbleDhcp);
            IpAddress = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4IpAddress, address);
            SubnetMask = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4Subnetmask, subnetMask);
            GateWay = new NetworkInterfaceInfoParam<string>(ParameterKeyIPv4Gateway, getway);
            PreferredDNSServer = new NetworkInterfaceInfoParam<string>(ParameterKeyPreferredDNSServer, preferredDnsServer);
            StandbyDNSServer = new NetworkInterfaceInfoParam<string>(ParameterKeyStandbyDNSServer, standbyDnsServer);

            // The handler is attached and then called once by hand. As a result, an adapter that
            // already uses DHCP subscribes to address changes and refreshes right away, not only
            // after a later change.
            EnableDhcp.ValueChanged += OnEnableDhcpValueChanged;
            OnEnableDhcpValueChanged(null, null);
        }

        /// <summary>
        /// ValueChanged fires only on a real change, so subscribing on true and unsubscribing on
        /// false alternate. The adapter type check limits the subscription to Ethernet and Wi-Fi.
        /// Turning DHCP on also forces an immediate refresh.
        /// </summary>
        private void OnEnableDhcpValueChanged(object sender, EventArgs e)
        {
            if (EnableDhcp.Value)
            {
                if (NetworkInterfaceType == NetworkInterfaceType.Ethernet
                    || NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    NetworkChange.NetworkAddressChanged += NetworkChangeOnNetworkAddressChanged;
                }

                NetworkChangeOnNetworkAddressChanged(null, null);
            }
            else
            {
                if (NetworkInterfaceType == NetworkInterfaceType.Ethernet
                    || NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    NetworkChange.NetworkAddressChanged -= NetworkChangeOnNetworkAddressChanged;
                }
            }
        }

        protected virtual void OnOperationStatusChanged()
        {
            OperationStatusChanged?.Invoke(this, _operationalStatus);
        }

        /// <summary>
        /// Exceptions from GetIPProperties or GetIPv4Properties propagate to the caller.
        /// UpdateAddressInfo handles them, while Load passes them out of the constructor.
        /// </summary>
        public static void ParseTcpIpInfo(NetworkInterface networkInterface, out bool enbleDhcp,out string address,out string submask,out string getway, out string preferredDnsServer, out string standbyDnsServer)
        {
            var ipInterfaceProperties = networkInterface.GetIPProperties();
            var ipV4Setting = ipInterfaceProperties.GetIPv4Properties();
            if (ipV4Setting != null)
            {
                enbleDhcp = ipV4Setting.IsDhcpEnabled;
            }
            else
            {
                enbleDhcp = false;
            }

            // With DHCP on, the first IPv4 address from DHCP is preferred. In both modes, the
            // first manual IPv4 address is the fallback. For example, if DHCP is on but the
            // adapter holds only a manual address, the manual address is used. With no match,
            // address and mask are empty.
            var ipAddress = enbleDhcp ?
                                    ipInterfaceProperties.UnicastAddresses.FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork && x.PrefixOrigin == PrefixOrigin.Dhcp) :
                                    ipInterfaceProperties.UnicastAddresses.FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork && x.PrefixOrigin == PrefixOrigin.Manual);
            if (ipAddress == null)
            {
                ipAddress = ipInterfaceProperties.UnicastAddresses.FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork && x.PrefixOrigin == PrefixOrigin.Manual);
            }
            if (ipAddress != null)
            {
                address = ipAddress.Address.ToString();
                submask = ipAddress.IPv4Mask != null ? ipAddress.IPv4Mask.ToString() : GetDefaultSubnetMaskWithIpAddress(address);
            }else
            {
                address = string.Empty;
                submask = string.Empty;
            }

            var gatewAddress = 
                ipInterfaceProperties.GatewayAddresses.FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork);
            if (gatewAddress != null)
            {
                getway = gatewAddress.Address.ToString();
                if ("0.0.0.0" == getway)
                {
                    getway = string.Empty;
                }
            }else
            {
                getway = string.Empty;
            }

            var dnsAddress = ipInterfaceProperties.DnsAddresses;
            preferredDnsServer = string.Empty;
            standbyDnsServer = string.Empty;
            // Counts map as follows: one address fills preferred only; two fill both; exactly
            // three leave both empty; four or more fill preferred with the first address.
            // DnsAddresses can include non-IPv4 entries, which are converted as text.
            if (dnsAddress.Any())
            {
                if (dnsAddress.Count == 3)
                {
                    preferredDnsServer = string.Empty;
                    standbyDnsServer = string.Empty;
                }
                else
                {
                    preferredDnsServer = dnsAddress[0].ToString();
                    if (dnsAddress.Count == 2)
                    {
                        standbyDnsServer = dnsAddress[1].ToString();
                    }
                }
            }       
           
        }

        /// <summary>
        /// Named codes for WMI return values. Only these defined values survive the Enum.IsDefined
        /// check in SaveChanges.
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
        /// Returns true for any code other than Success, and null for Success.
        /// </summary>
        private bool? HandleSetNetworkReturnValue(NetworkInterfaceErrors errorCode, uint result = 0)
        {
            if (errorCode != NetworkInterfaceErrors.Success)
            {
                return true;
            }

            return new bool?();
        }

        public  static string GetDefaultSubnetMaskWithIpAddress(string iPAddress)
        {
            if (!IsAddressValid(iPAddress))
            {
                return string.Empty;
            }
            var oneByte = IPAddress.Parse(iPAddress).GetAddressBytes()[0];
            if (oneByte >= 0 && oneByte <= 127)
            {
                return "255.0.0.0";
            }
            else if (oneByte >= 128 && oneByte <= 191)
            {
                return "255.255.0.0";
            }
            else if (oneByte >= 192 && oneByte <= 223)
            {
                return "255.255.255.0";
            }
            return "0.0.0.0";
        }

        /// <summary>
        /// Null or empty returns false. Otherwise the result is whatever IPAddress.TryParse
        /// accepts, which includes IPv6 text and shortened IPv4 forms, so this checks that the text
        /// parses rather than that it has four dotted parts.
        /// </summary>
        private static bool IsAddressValid(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            IPAddress theAddress;
            return IPAddress.TryParse(address, out theAddress);
        }

        /// <summary>
        /// Copies a stored static configuration into the pending Values. With DHCP on it always
        /// copies. With DHCP off it copies only when some field differs by ordinal comparison.
        /// Nothing is applied to the adapter until SaveChanges runs.
        /// </summary>
        internal void SychronizeStaticNetworkInterfaceInfo(NIConfigInfo niConfigInfo)
        {
            if (EnableDhcp.Value)
            {
                SetStaticFromConfigInfo(niConfigInfo);
            }
            else
            {
                if (string.CompareOrdinal(niConfigInfo.IpAddress, IpAddress.Value) != 0 ||
                    string.CompareOrdinal(niConfigInfo.Mask, SubnetMask.Value) != 0 ||
                    string.CompareOrdinal(niConfigInfo.Getway, GateWay.Value) != 0 ||
                    string.CompareOrdinal(niConfigInfo.PreferredDNSServer, PreferredDNSServer.Value) != 0 ||
                    string.CompareOrdinal(niConfigInfo.StandbyDNSServer, StandbyDNSServer.Value) != 0)
                {
                    SetStaticFromConfigInfo(niConfigInfo);
                }                
            }
            
        }

        private void SetStaticFromConfigInfo(NIConfigInfo niConfigInfo)
        {
            // DHCP is turned off first. For instances with the ValueChanged handler attached, this
            // removes the address-change subscription, so a network event cannot refresh the
            // adapter and overwrite the values set on the next lines.
            EnableDhcp.Value = false;
            IpAddress.Value = niConfigInfo.IpAddress;
            SubnetMask.Value = niConfigInfo.Mask;
            GateWay.Value = niConfigInfo.Getway;
            PreferredDNSServer.Value = niConfigInfo.PreferredDNSServer;
            StandbyDNSServer.Value = niConfigInfo.StandbyDNSServer;
        }

        /// <summary>
        /// Hook for subclasses, called from the OperationalStatus setter before
        /// OperationStatusChanged fires. The base implementation does nothing.
        /// </summary>
        internal virtual void UpdateCurrentNetworkStatus(OperationStatus status)
        {
            
        }

        private void OnNetworkConfigureChanged()
        {            
            NetworkConfigureChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Produces one tab-separated line of the current Values, not the defaults, mainly for
        /// logging.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Description:" + Description + "\t");
            sb.Append("Name:" + Name + "\t");
            sb.AppendFormat("DHCP:{0}\t", EnableDhcp.Value);
            sb.Append("MAC:" + MacAddress + "\t");
            sb.Append("IP:" + IpAddress.Value + "\t");
            sb.Append("SubnetMask:" + SubnetMask.Value + "\t");
            sb.Append("Gateway:" + GateWay.Value + "\t");
            sb.Append("DNS1:" + PreferredDNSServer.Value + "\t");
            sb.Append("DNS2:" + StandbyDNSServer.Value + "\t");
            sb.AppendFormat("Type:{0}\t", NetworkInterfaceType);
            return sb.ToString();
        }
    }


    /// <typeparam name="T">Bool/String</typeparam>
    public class NetworkInterfaceInfoParam<T> : INamedObject<string>
    {
        /// <summary>
        /// Backing field for Value. The constructor writes it directly, so no ValueChanged fires at
        /// creation.
        /// </summary>
        private T _value;
        public string Name { get; private set; }

        public T Value
        {
            get { return _value; }
            set
            {
                // Object.Equals treats two nulls as equal and compares strings and bools by value,
                // so setting the same value again raises nothing.
                if (!Equals(_value, value))
                {
                    _value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The last value read from or applied to the adapter. SaveChanges with rollback restores
        /// Values from it.
        /// </summary>
        public T DefaultValue { get; internal set; }

        public bool Dirty
        {
            get
            {
                return !object.Equals(Value, DefaultValue);
            }
        }

        public NetworkInterfaceInfoParam(string name, T value)
        {
            Name = name;
            _value = value;
            DefaultValue = value;
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Value is set before DefaultValue, so handlers of ValueChanged still see the old default
        /// and Dirty reads true during the event. Once this call returns, Dirty is false.
        /// </summary>
        internal void UpdateDefaultValue(T value)
        {
            Value = value;
            DefaultValue = value;
        }
    }
}
