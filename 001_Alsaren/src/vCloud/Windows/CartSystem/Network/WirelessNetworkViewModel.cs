/*
 * Presents one wireless network as a selectable item. It mirrors the model's connection status
 * into the Connect toggle and the Description text. It shows password entry and a clear-password
 * button depending on whether the network is the user-named "other" entry, whether it is secured,
 * and whether a profile is already stored. The constructor subscribes to the model's profile and
 * connection events and runs both refresh paths once, so the item starts in sync; Dispose removes
 * those subscriptions. Connecting first creates a profile when needed, then asks the interface to
 * connect, and keeps the toggle disabled until a connection event reports a settled status.
 */
using System;
using System.Linq;
using System.Timers;
using System.Windows;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using Alsaren.Infrastructure.Commands;
using ButtonCommand = Alsaren.Infrastructure.Commands.ButtonCommand;
using ToggleCommand = Alsaren.Infrastructure.Commands.ToggleCommand;
using OperationStatus = Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus;
using WirelessNetwork = Alsaren.Services.SystemServices.ManagedNetwork.WirelessNetwork;

namespace vCloud.Windows.CartSystem.Network
{
    public class WirelessNetworkViewModel : ViewModel, IDisposable
    {
        private readonly WirelessNetwork _wirelessNetwork;
        /// <summary>
        /// The interface that performs connect and disconnect; its operational status decides
        /// whether a failure hint appears.
        /// </summary>
        private readonly WirelessInterfaceInfo _tcpIpInterfaceInfo;
        private readonly IUIManager _uiManager;
        private readonly IPlatformManager _platforManager;
        private double _linkQuality;
        private string _password;
        private string _networkName;
        private bool _isSelected;
        private bool _isCurrent;

        /// <summary>
        /// 判断网络为"其它"无线网络,对应条目用户输入网络名称 
        /// </summary>
        public bool IsOtherNetwork
        {
            get { return _wirelessNetwork.IsOthers; }
        }

        /// <summary>
        /// 密码框可见性
        /// </summary>
        public bool IsShowPassword
        {
            // A secured network with no stored profile shows the box, and it is hidden once a
            // profile exists, except for the "other" entry, which always shows it. There is no
            // backing field, so OnWirelessNetWorkProfileChanged raises the notification.
            get { return IsOtherNetwork || (IsSecurityEnabled && !_wirelessNetwork.IsExistProfileInfo); }
        }

        /// <summary>
        /// 网络是否有加密
        /// </summary>
        public bool IsSecurityEnabled
        {
            get { return _wirelessNetwork.IsSecurityEnabled; }
        }


        /// <summary>
        /// 其它网络  用户输入网络名称
        /// </summary>
        public string NetworkName
        {
            get { return _networkName; }
            set
            {
                if (_networkName != value)
                {
                    _networkName = value;
                    OnPropertyChanged(() => NetworkName);
                }
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(() => Password);
                }
            }
        }

        /// <summary>
        /// 选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(() => IsSelected);
                }
            }
        }


        /// <summary>
        /// 当前项,即如果当前项已经连接则为true
        /// </summary>
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                if (_isCurrent != value)
                {
                    _isCurrent = value;
                    OnPropertyChanged(() => IsCurrent);
                }
            }
        }

        /// <summary>
        /// 设定链路质量
        /// </summary>
        public double LinkQuality
        {
            get { return _linkQuality; }
            set
            {
                //链路质量需要外部设置进值
                _linkQuality = value;
                // Unlike the other setters, this notifies on every assignment, even when the value
                // is unchanged.
                OnPropertyChanged(() => LinkQuality);
            }
        }

        /// <summary>
        /// 连接状态切换命令
        /// </summary>
        public ToggleCommand Connect { get; private set; }
        /// <summary>
        /// 清除密码
        /// </summary>
        public ButtonCommand ClearPassword { get; private set; }
        /// <summary>
        /// 模型
        /// </summary>
        public WirelessNetwork Model
        {
            get { return _wirelessNetwork; }
        }

        /// <summary>
        /// 配置名称
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// vcloud WirelessNetwork构造函数
        /// </summary>
        /// <param name="wirelessNetwork"></param>
        public WirelessNetworkViewModel(WirelessNetwork wirelessNetwork, WirelessInterfaceInfo tcpIpInterfaceInfo)
        {
            // The platform manager supplies the main dispatcher, and the UI manager shows hint
            // messages.
            _platforManager = AppManager.Instance.GetManager<IPlatformManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            Name = wirelessNetwork.Name;
            Description = wirelessNetwork.Name.Translate();
            _wirelessNetwork = wirelessNetwork;
            _tcpIpInterfaceInfo = tcpIpInterfaceInfo;
            LinkQuality = wirelessNetwork.LinkQuality;
            // Both commands must exist before the two refresh calls below, which set ClearPassword
            // visibility and the Connect state.
            ClearPassword = new ButtonCommand("ClearPassword", OnClearPasswordExcute);
            Connect = new ToggleCommand("Connect", OnConnectedExecute);
            //wirelessNetwork对象配置信息改变时触发
            _wirelessNetwork.WirelessNetworkProfileChanged += OnWirelessNetWorkProfileChanged;
            //wirelessNetwork对象连接状态改变时触发
            _wirelessNetwork.WirelessNetworkConnectionChanged += OnWirelessNetworkConnectionChanged;
            // Called once with null arguments to set the initial password and clear-button state;
            // the handler ignores its arguments.
            OnWirelessNetWorkProfileChanged(null, null);
            UpdateStatus();
        }

        /// <summary>
        /// 配置信息改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnWirelessNetWorkProfileChanged(object sender, EventArgs e)
        {
            // The clear button appears only for a named network that already has a stored profile.
            ClearPassword.IsVisible = !IsOtherNetwork && _wirelessNetwork.IsExistProfileInfo;
            OnPropertyChanged(() => IsShowPassword);
        }

        /// <summary>
        /// 对象连接状态改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWirelessNetworkConnectionChanged(object sender, EventArgs e)
        {
            if (_wirelessNetwork == null)
            {
                return;
            }
            // The refresh runs synchronously on the main dispatcher, because it changes bound
            // command state.
            _platforManager.MainDispatcher.Invoke(() =>
            {
                UpdateStatus();
                // Connect is disabled only after an accepted connection attempt. It is re-enabled
                // once the model settles on Connected or Disconnected, and other statuses keep it
                // disabled. If the interface itself reports Disconnected at that point, a failure
                // hint is shown.
                if (!Connect.IsEnabled)
                {
                    if (_wirelessNetwork.ConnectionStatus == OperationStatus.Disconnected ||
                        _wirelessNetwork.ConnectionStatus == OperationStatus.Connected)
                    {
                        Connect.IsEnabled = true;
                        if (_tcpIpInterfaceInfo.OperationalStatus == OperationStatus.Disconnected)
                        {
                            _uiManager.ShowHintMessage("ConnectingFailed".Translate());
                        }
                    }
                }
            });
        }

        private void UpdateStatus()
        {
            Connect.IsChecked = _wirelessNetwork.ConnectionStatus == OperationStatus.Connected;
            Connect.Description = _wirelessNetwork.ConnectionStatus == OperationStatus.Connected ? "Disconnect" : "Connect";
            // Connected and Discovered add the translated status name in parentheses after the
            // translated name; for example, "Lab" while Connected becomes translated "Lab" + "(" +
            // translated "Connected" + ")". Any other status shows the translated name alone.
            Description = (_wirelessNetwork.ConnectionStatus == OperationStatus.Connected
                          || _wirelessNetwork.ConnectionStatus == OperationStatus.Discovered) ? Name.Translate() + "(" + _wirelessNetwork.ConnectionStatus.ToString().Translate() + ")" : Name.Translate();
        }

        /// <summary>
        /// 切换连接的命令执行函数
        /// </summary>
        /// <param name="obj"></param>
        void OnConnectedExecute(object obj)
        {
            // UpdateStatus keeps the toggle checked only while Connected, so this branch
            // disconnects through the interface.
            if (Connect.IsChecked)
            {
                _tcpIpInterfaceInfo.TryDisConnectNetwork();
            }
            else
            {
                if (IsOtherNetwork)
                {
                    // The "other" entry takes its SSID from the typed name and always saves a
                    // profile with the typed password. On success, the interface's network with
                    // that name, if there is one, raises its profile-changed event.
                    _wirelessNetwork.SSID = NetworkName;
                    if (_wirelessNetwork.SetNetworkProfile(Password))
                    {
                        _tcpIpInterfaceInfo.WirelessNetworks.FirstOrDefault(x => x.Name == _wirelessNetwork.SSID)?.RaiseWirelessNetworkProfileChanged();
                    }
                }
                else if(!_wirelessNetwork.IsExistProfileInfo)
                {
                    // For a listed network without a profile, an open network gets one with an
                    // empty key, and a secured one gets one only if a password was typed. A
                    // secured network with an empty password gets no profile, yet the attempt
                    // below still runs.
                    if(!_wirelessNetwork.IsSecurityEnabled)
                    {
                        _wirelessNetwork.SetNetworkProfile(string.Empty);
                    }
                    else if(!string.IsNullOrEmpty(Password))
                    {
                        _wirelessNetwork.SetNetworkProfile(Password);
                    }
                }

                // The attempt runs after every branch above. A refusal shows a hint at once;
                // acceptance disables the toggle until a settled connection event re-enables it.
                if (!_tcpIpInterfaceInfo.TryConnectToNetwork(_wirelessNetwork))
                {
                    _uiManager.ShowHintMessage("ConnectingFailed".Translate());
                }
                else
                {
                    Connect.IsEnabled = false;
                }
            }
        }
        private void OnClearPasswordExcute(object obj)
        {
            // Deletes the stored profile and empties the typed password; the clear button's
            // visibility is not changed here.
            _wirelessNetwork.DeleteNetworkProfile();
            Password = string.Empty;
        }

        #region IDisposable成员
        /// <summary>
        /// Unsubscribing removes the model's references to this view model, so its handlers stop
        /// running for a discarded item.
        /// </summary>
        public void Dispose()
        {
            _wirelessNetwork.WirelessNetworkProfileChanged -= OnWirelessNetWorkProfileChanged;
            _wirelessNetwork.WirelessNetworkConnectionChanged -= OnWirelessNetworkConnectionChanged;
        }
        #endregion //IDisposable成员
    }
}
