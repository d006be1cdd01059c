/*
 * Finds the machine's wired adapters and, when the Wireless optional feature is set to "1", its
 * wireless adapters. Each is wrapped in a NetworkInterfaceInfo kept in a notifying list, which is
 * exposed read-only. At construction the stored static settings are loaded first, then the
 * adapters are enumerated, and then the stored settings are applied to them. After that, each
 * adapter's ConfigInfoChanged event is routed to NetworkConfigInfo, so the stored file follows
 * later edits. Wireless adapters that appear or disappear are added or removed through WLAN
 * notifications, and list changes reach subscribers through NetworkInterfaceInfoListChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Management;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using System.Net.NetworkInformation;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    /// <summary>
    /// 网络管理器实现类
    /// </summary>
    public class NetworkManagerImpl : INetworkManager
    {
        #region Field        

        //当前设备网络接口信息集合
        private readonly NotificationList<NetworkInterfaceInfo> _networkInterfaceInfos;
      
        //无线网卡控制对象
        private WlanClient _wlanClient;

        /// <summary>
        /// Loads and saves the static settings. It also receives every adapter settings change
        /// routed through NetworkInterfaceConfigInfoChanged.
        /// </summary>
        private readonly NetworkConfigInfo _networkConfigInfo;

        #endregion

        #region Event

        /// <summary>
        /// 当网络接口信息集合发生变化事件
        /// </summary>
        public event EventHandler<CollectionChangedArgs<NetworkInterfaceInfo>> NetworkInterfaceInfoListChanged;        

        #endregion

        #region Property

        /// <summary>
        /// 当前设备网络接口信息集合,最大数量4个
        /// </summary>
        public IReadableList<NetworkInterfaceInfo> NetworkInterfaceInfos
        {
            get { return _networkInterfaceInfos; }
        }       

        #endregion

        #region Constructor

        /// <summary>
        /// NetworkManager构造函数
        /// </summary>
        public NetworkManagerImpl()
        {
            // This must be created first, because Initialize calls SynchronizeNiConfigInfos on it.
            _networkConfigInfo = new NetworkConfigInfo();
            // The list reports its changes to OnNetworkInterfaceInfoListChanged, which re-raises
            // them as this class's event.
            _networkInterfaceInfos = new NotificationList<NetworkInterfaceInfo>(OnNetworkInterfaceInfoListChanged, 4);
            Initialize();
        }

        private void Initialize()
        {
            // Wireless support is on only when the setting is exactly "1". Otherwise _wlanClient
            // stays null, no WLAN notifications are received, and no wireless adapter is ever
            // listed.
            if ("1" == ResourceManager.AppSettings("Product-OptionalFeatures", "Wireless", "0"))
            {
                _wlanClient = new WlanClient();
                //监听网卡资源，网卡添加或者拔除时会接受到通知
                _wlanClient.WlanInterfaceChangedNotification += OnWlanInterfaceChangedNotification;
            }

            // Adapters must be in the list before synchronizing; otherwise there would be nothing
            // to apply the stored settings to.
            TryFindEthernetAndWirelessTcpIpInfos();       
            _networkConfigInfo.SynchronizeNiConfigInfos(_networkInterfaceInfos);             
        }    

        #endregion

        #region Method

        /// <summary>
        /// 获取并设置有线网卡和无线网卡TCP/IP信息
        /// </summary>
        private void TryFindEthernetAndWirelessTcpIpInfos()
        {
            try
            {
                using (_networkInterfaceInfos.LockOnCollectionChanged()) // 用锁锁住整个执行过程
                {
                    NetworkInterface[] networks = NetworkInterface.GetAllNetworkInterfaces(); //查找所有可用网络接口
                    //遍历查找到的每一张网卡
                    foreach (NetworkInterface networkInterface in networks)
                    {
                        // The virtual WiFi miniport is skipped by an exact description match, so
                        // it is never listed.
                        if (networkInterface.Description == "Microsoft Virtual WiFi Miniport Adapter")
                        {
                            continue;
                        }

                        //获取有线网卡
                        if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                        {
                            // Ethernet-type adapters whose description mentions Bluetooth, in any
                            // letter case, are left out.
                            if (!networkInterface.Description.ToUpper().Contains("BLUETOOTH"))
                            {
                                NetworkInterfaceInfo networkInterfaceInfo = new NetworkInterfaceInfo(networkInterface);
                                // Subscribing before adding ensures that any later settings change
                                // on this adapter reaches NetworkConfigInfo.
                                networkInterfaceInfo.ConfigInfoChanged += NetworkInterfaceConfigInfoChanged;
                                _networkInterfaceInfos.Add(networkInterfaceInfo);
                            }
                        }

                        if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            // The feature flag is checked again because _wlanClient exists only
                            // when the flag is "1". Without this check, the lookup below would
                            // dereference null.
                            if ("1" != ResourceManager.AppSettings("Product-OptionalFeatures", "Wireless", "0"))
                            {
                                continue;
                            }
                            // The WLAN client's interface is matched to this adapter by Id. An
                            // adapter the WLAN client does not report is skipped.
                            WlanClient.WlanInterface wlanInterface = _wlanClient.Interfaces.FirstOrDefault(x => x.NetworkInterface.Id == networkInterface.Id);
                            if (wlanInterface != null)
                            {                                                       
                                WirelessInterfaceInfo wirelessInterfaceInfo = new WirelessInterfaceInfo(wlanInterface);
                                wirelessInterfaceInfo.ConfigInfoChanged += NetworkInterfaceConfigInfoChanged;
                                _networkInterfaceInfos.Add(wirelessInterfaceInfo);
                            }
                        }                       
                    }
                }                
            }
            catch (Exception ex)
            {
                // Failures are only logged. Adapters added before the failure stay in the list,
                // and synchronizing still runs on them.
                Logger.WriteLineError("Network log - TryFindEthernetAndWirelessTcpIpInfos error: {0}", ex);
            }
        }

        //当无线网卡发生变化的时候调用的处理逻辑
        private void OnWlanInterfaceChangedNotification(WlanWin32Apis.WlanNotificationData notifyData)
        {                    
            // Only ACM notifications are handled, and within them only interface arrival and
            // removal change the list. Other ACM codes are just logged.
            if (notifyData.notificationSource == WlanWin32Apis.WlanNotificationSource.ACM)
            {
                try
                {
                    Logger.WriteLineVerbose("Network log - WlanWin32Apis.WlanNotificationSource.ACM - {0}", (WlanWin32Apis.WlanNotificationCodeAcm)notifyData.notificationCode);
                    switch ((WlanWin32Apis.WlanNotificationCodeAcm)notifyData.notificationCode)
                    {
                        case WlanWin32Apis.WlanNotificationCodeAcm.InterfaceArrival:
                            Logger.ForceWriteLine("Wlan Notification Code: InterfaceArrival");
                            // The Guid check avoids adding an adapter twice, for example one
                            // already found during startup enumeration.
                            var interfaceList1 = _networkInterfaceInfos.FirstOrDefault(x => x.Guid == notifyData.interfaceGuid);
                            if (interfaceList1 == null)
                            {                                
                                // The new adapter is looked up in the WLAN client by the
                                // notification's Guid. If the client does not report it, nothing
                                // is added.
                                var wlanInterfaceNew = _wlanClient.Interfaces.FirstOrDefault(x => x.Guid == notifyData.interfaceGuid);
                                if (wlanInterfaceNew != null)
                                {                                 
                                    WirelessInterfaceInfo wirelessInterfaceInfo = new WirelessInterfaceInfo(wlanInterfaceNew);
                                    wirelessInterfaceInfo.ConfigInfoChanged += NetworkInterfaceConfigInfoChanged; 
                                    _networkInterfaceInfos.Add(wirelessInterfaceInfo);

                                    Logger.ForceWriteLine("Wirelessnetwork adapter added, name is {0}", wirelessInterfaceInfo.Description);
                                }
                            }                            
                            break;

                        case WlanWin32Apis.WlanNotificationCodeAcm.InterfaceRemoval:
                            Logger.ForceWriteLine("Wlan Notification Code: InterfaceRemoval");
                            var interfaceList2 = _networkInterfaceInfos.FirstOrDefault(x => x.Guid == notifyData.interfaceGuid);                            
                            if (interfaceList2 != null)
                            {
                                // Unsubscribing and disposing before removal stops the departed
                                // adapter from pushing settings changes into the stored file.
                                interfaceList2.ConfigInfoChanged -= NetworkInterfaceConfigInfoChanged;
                                interfaceList2.Dispose();
                                _networkInterfaceInfos.Remove(interfaceList2);
                                Logger.ForceWriteLine("Wirelessnetwork adapter removed, name is {0}", interfaceList2.Description);
                            }
                            break;                 
                    }
                }
                catch (Exception exception)
                {
                    // Errors are logged with the notification code, and the handler returns
                    // normally.
                    Logger.WriteLineError("{0} exception: {1}", (WlanWin32Apis.WlanNotificationCodeAcm)notifyData.notificationCode, exception);
                }               
            }          
        }

        //当网络接口列表中的元素发生变化时做出相应处理
        private void OnNetworkInterfaceInfoListChanged(object sender, CollectionChangedArgs<NetworkInterfaceInfo> e)
        {            
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null reference.
            var handler = NetworkInterfaceInfoListChanged;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        /// <summary>
        /// 处理网卡更改事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void NetworkInterfaceConfigInfoChanged( object sender, EventArgs eventArgs)
        {
            try
            {
                // Events from senders that are not a NetworkInterfaceInfo are ignored. Otherwise
                // the adapter's new settings go to NetworkConfigInfo, which updates, adds or drops
                // the stored entry and rewrites the file.
                NetworkInterfaceInfo networkInterfaceInfo = sender as NetworkInterfaceInfo;
                if (networkInterfaceInfo != null)
                {
                    _networkConfigInfo.NetworkInterfaceConfigInfoChanged(networkInterfaceInfo);
                }                
            }
            catch (Exception exception)
            {
                Logger.WriteLineError("Network interface config info changed exception :{0}", exception);
            }
            
        }

        #endregion             
    }
}
