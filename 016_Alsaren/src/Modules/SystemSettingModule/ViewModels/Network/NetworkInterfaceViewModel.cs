namespace Alsaren.Modules.SystemSettingModule.ViewModels.Network
{
    using System;
    using System.ComponentModel;
    using System.Text;

    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Collections;
    using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
    using Alsaren.Modules.SystemSettingModule.ViewModels.Specials;
    using Alsaren.Presentation.ViewModels.SystemSetting.ViewModels;
    using Alsaren.Services.MessageService;
    using Alsaren.Services.SystemServices.ManagedNetwork;
    using Alsaren.Utilities;

    /// <summary>
    /// 代表单张网卡的view model
    /// </summary>
    public class NetworkInterfaceViewModel:GroupViewModel
    {
        #region Field

        /// <summary>
        /// Auto config IP address flag
        /// </summary>
        protected readonly BoolViewModel AutoConfigIpAddress;
        /// <summary>
        /// Number IP address
        /// </summary>
        protected IpAddressViewModel IpAddress;
        /// <summary>
        /// Number of the subnet mask
        /// </summary>
        protected IpAddressViewModel SubnetMask;
        /// <summary>
        /// Number of the gateway
        /// </summary>
        protected IpAddressViewModel Gateway;
        /// <summary>
        /// Confirm button, when this button 
        /// clicked, the configuration will be
        /// applied if modified
        /// </summary>
        protected readonly SingleButtonViewModel ConfirmButton;

        /// <summary>
        /// the operational status of the network interface
        /// </summary>
        private OperationStatus _status;

        /// <summary>
        /// Get the current interface info from the service layer
        /// </summary>
        private readonly NetworkInterfaceInfo _info;
        #endregion

        #region Property
        /// <summary>
        /// Property of the network card info
        /// </summary>
        protected NetworkInterfaceInfo Info
        {
            get { return _info; }
        }

        /// <summary>
        /// 获取状态
        /// </summary>
        public OperationStatus OperationalStatus
        {
            get
            {
                // Mirrors the service info's status; OperationStatusChanged copies it across.
                return _status;
            }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged(() => OperationalStatus);
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="info">NetworkInterfaceInfoBase objct from the service layer</param>
        public NetworkInterfaceViewModel(NetworkInterfaceInfo info)
            : base(info.MacAddress)
        {
            if (info == null)
            {
                // This check runs only after base(info.MacAddress) has already read info.
                throw new ArgumentNullException("TcpIpInfo");
            }
            _info = info;

            Description = info.Description;
            // The capacity of 4 is only a hint; six items are added below.
            Parameters = new NamedList<NamedViewModelBase>(null, 4);

            AutoConfigIpAddress = new BoolViewModel("AutoConfigIPAddress");

            IpAddress = new IpAddressViewModel("IPv4Setting", 15);
            SubnetMask = new IpAddressViewModel("Subnetmask", 15);
            Gateway = new IpAddressViewModel("DefaultGateway", 15);
            // The confirm action is OnExcuteSet, which applies manual addresses or DHCP.
            ConfirmButton = new SingleButtonViewModel("NetworkConfigureSet", "Confirm", OnExcuteSet, false);

            // Read-only MAC shown with dashes, e.g. "001A2B3C4D5E" becomes "00-1A-2B-3C-4D-5E".
            Parameters.Add(new SingleStringViewModel("PhysicalAddress", 256, true) { Value = FormatinfoMacAddress(info.MacAddress) });
            Parameters.Add(AutoConfigIpAddress);
            Parameters.Add(IpAddress);
            Parameters.Add(SubnetMask);
            Parameters.Add(Gateway);
            Parameters.Add(ConfirmButton);
        }
        #endregion

        /// <summary>
        /// Execute with Confirm button clicked 
        /// to update the value to the service layer
        /// </summary>
        /// <param name="obj"></param>
        private void OnExcuteSet(object obj)
        {
            // Manual addresses are written to the info and validated first; when they fail
            // validation nothing is applied. With DHCP no addresses are written.
            if (!AutoConfigIpAddress.IsChecked)
            {
                SetValueToInfo();
                if (!Info.ValidIpProperties())
                    return;
            }
            string tip = AutoConfigIpAddress.IsChecked
                             ? "EnableDHCP"
                             : "DisableDHCP";
            string wait = AutoConfigIpAddress.IsChecked
                                 ? "GettingIp"
                                 : "SettingIp";

            IWizardManager wizardManager = ServiceManager.Instance.GetService<IWizardManager>();
            // If a wizard is already open the click does nothing, so two configuration runs cannot
            // overlap.
            if (!wizardManager.IsOpen)
            {
                // The DHCP choice is read when the wizard runs the action, not when the click
                // happens.
                wizardManager.Startup(tip, wait, () => StartAutoConfigTask(AutoConfigIpAddress.IsChecked));
            }
        }
        #region Privatemethod

        #region 重写 OnIsActiveChanged()
        /// <summary>
        /// 重写 OnIsActiveChanged()，注册所有需要更新的变量的事件
        /// 并使其Parent（左边的非视图的Model）发生变化时相应更新
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            if (IsActive)
            {
                // Onece to active, connect all the eveninfo handler
                // and update the view.
                _info.UpdateAddressInfo();

                // Index 1 means checked; a null EnableDhcp counts as manual.
                AutoConfigIpAddress.UpdateValue(string.Empty,
                    _info.EnableDhcp != null && _info.EnableDhcp.Value ? 1 : 0);

                IpAddress.UpdateValue(_info.IpAddress.Value);
                SubnetMask.UpdateValue(_info.SubnetMask.Value);
                Gateway.UpdateValue(_info.GateWay.Value);

                // The address fields are activated together with this card and deactivated with
                // it.
                IpAddress.IsActive = true;
                SubnetMask.IsActive = true;
                Gateway.IsActive = true;

                SubnetMask.SetDefaultSubnetMask += ExecuteSetDefaultSubnetMask;
                AutoConfigIpAddress.IsCheckedChanged += AutoConfigIpAddressChanged;
                // Applies the enable rule once here, since the check-changed handler only fires on
                // later changes.
                IpAddress.IsEnabled = !AutoConfigIpAddress.IsChecked;
                SubnetMask.IsEnabled = !AutoConfigIpAddress.IsChecked;
                Gateway.IsEnabled = !AutoConfigIpAddress.IsChecked;
                // Copies the current status now, because the handler only runs on later changes.
                OperationStatusChanged(null, null);
                _info.NetworkConfigureChanged += OnNetworkConfigureChanged;
                _info.OperationStatusChanged += OperationStatusChanged;
            }
            else
            {
                // Every handler added above is removed here; any new subscription needs a matching
                // removal to avoid duplicates on the next activation.
                SubnetMask.SetDefaultSubnetMask -= ExecuteSetDefaultSubnetMask;
                AutoConfigIpAddress.IsCheckedChanged -= AutoConfigIpAddressChanged;
                _info.NetworkConfigureChanged -= OnNetworkConfigureChanged;
                _info.OperationStatusChanged -= OperationStatusChanged;
                IpAddress.IsActive = false;
                SubnetMask.IsActive = false;
                Gateway.IsActive = false;
            }
        }
        #endregion

        /// <summary>
        /// Operation status changed
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="eventArgs">The event args </param>
        private void OperationStatusChanged(object sender, EventArgs eventArgs)
        {
            OperationalStatus = _info.OperationalStatus;
        }

        /// <summary>
        /// The value have been changed when the eveint raised
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="eventArgs">The event args </param>
        private void OnNetworkConfigureChanged(object sender, EventArgs eventArgs)
        {
            // As in the activation path, a null EnableDhcp counts as manual.
            AutoConfigIpAddress.Index = _info.EnableDhcp != null && _info.EnableDhcp.Value ? 1 : 0;

            IpAddress.UpdateValue(_info.IpAddress.Value);
            SubnetMask.UpdateValue(_info.SubnetMask.Value);
            Gateway.UpdateValue(_info.GateWay.Value);
        }

        private void AutoConfigIpAddressChanged(object sender, EventArgs e)
        {
            bool isAutoConfig = AutoConfigIpAddress.IsChecked;
            IpAddress.IsEnabled = !isAutoConfig;
            SubnetMask.IsEnabled = !isAutoConfig;
            Gateway.IsEnabled = !isAutoConfig;
        }

        /// <summary>
        /// with the AutoConfigIpAddress flag opendefault, to set the SubnetMask
        /// dectect and update the value
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="eventArgs">The event args </param>
        private void ExecuteSetDefaultSubnetMask(object sender, EventArgs eventArgs)
        {
            // Fills in the subnet mask that GetDefaultSubnetMaskWithIpAddress derives from the IP
            // address typed so far.
            string subnetMask = NetworkInterfaceInfo.GetDefaultSubnetMaskWithIpAddress(IpAddress.Value);
            SubnetMask.UpdateValue(subnetMask);
        }

        /// <summary>
        /// With confirm button been clicked start the the auto config task
        /// </summary>
        /// <param name="enableDhcp">Whether DHCP is to be enabled</param>
        private void StartAutoConfigTask(bool enableDhcp)
        {
            string task = AutoConfigIpAddress.IsChecked
                                        ? "EnableDHCP"
                                        : "DisableDHCP";
            string success = AutoConfigIpAddress.IsChecked
                                        ? "EnableDHCPSuccess"
                                        : "DisableDHCPSuccess";
            string fail = AutoConfigIpAddress.IsChecked
                                       ? "EnableDHCPFailed"
                                       : "DisableDHCPFailed";
            UtilityService.ITaskManager taskManager = ServiceManager.Instance.GetService<UtilityService.ITaskManager>();

            // Runs in the background; the wizard is closed with a success or failure message when
            // SaveChanges returns.
            taskManager.StartNewTaskProxy(task, () =>
                                                      {
                                                          IWizardManager WizardManager = ServiceManager.Instance.GetService<IWizardManager>();
                                                          // SaveChanges returning false counts as failure: a
                                                          // warning is shown, then the wizard closes.
                                                          if (!_info.SaveChanges(enableDhcp))
                                                          {
                                                              WizardManager.ShowMessage("Warning", fail);
                                                              WizardManager.Close();
                                                          }
                                                          else
                                                          {
                                                              WizardManager.Close(success,true);
                                                          }
                                                      });

        }

        /// <summary>
        /// With user input the MAC address, with NIC style formart the MAC
        /// xx-xx-xx-xx-xx-xx: x stand with a HEX digit, xx with two.
        /// </summary>
        /// <param name="macAddress"></param>
        /// <returns></returns>
        private string FormatinfoMacAddress(string macAddress)
        {
            if (string.IsNullOrEmpty(macAddress))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            // Takes two characters at a time, so the input must have even length; with an odd
            // length Substring throws.
            for (int i = 0; i < macAddress.Length; i += 2)
            {
                sb.Append(macAddress.Substring(i, 2));
                sb.Append('-');
            }
            // Removes the dash added after the last pair.
            return sb.ToString().TrimEnd(new[] { '-' });
        }

        private void SetValueToInfo()
        {
            Info.GateWay.Value = Gateway.Value;
            Info.SubnetMask.Value = SubnetMask.Value;
            Info.IpAddress.Value = IpAddress.Value;
        }
        #endregion
    }
}
