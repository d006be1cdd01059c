/*
 * Sets up a Hyper-V based soft router on a Windows machine and reports the router's outside
 * address. Construction checks Hyper-V through dism and reads the default-route interface IP from
 * route.exe. With two or more physical Ethernet cards, it extracts an embedded PowerShell script
 * and runs it to build the outside, inside and Wi-Fi switches, trying up to three times; otherwise
 * it only makes sure a WifiWanSwitch exists on a wireless card. Both network properties then point
 * at the adapter whose name contains "InternetSwitch". GetIpFromRoute logs into the router's LuCI
 * web interface, caches the sysauth cookie and reads the WAN address over ubus.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Alsaren.vCloud.Common.Client.Shared.Common.Enums;
using Alsaren.IUS.Common.Log;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using vCloud.Windows.Utilities;

namespace vCloud.Windows.CartSystem
{
    public class SoftRouteConnectManager : IInternetConnectManager
    {
        /// <summary>
        /// Holds the sysauth cookie from the router login; an empty value means a login is needed
        /// before the next ubus call.
        /// </summary>
        private string SysAuth = "";

        private readonly INetworkManager _networkManager;
       
        /// <summary>
        /// Assigned the same InternetSwitch adapter as OutSideNetwork by Initialize; stays null if
        /// Initialize returns early or throws.
        /// </summary>
        public NetworkInterfaceInfo InnerNetwork { get; private set; }

        public NetworkInterfaceInfo OutSideNetwork { get; private set; }

        /// <summary>
        /// The handler is attached before Initialize runs, so any list change raised while
        /// Initialize refreshes the network manager already reaches AddWifiAdapter.
        /// </summary>
        public SoftRouteConnectManager()
        {
            _networkManager = AppManager.Instance.GetManager<INetworkManager>();
            _networkManager.NetworkInterfaceInfoListChanged += NetworkInterfaceConfigListChanged;
            Initialize();

            GetAllPhysicalAdapterNames();
        }

        /// <summary>
        /// Every exception is caught and logged here, so the constructor does not fail on setup
        /// errors, but switches and scripts may be left half applied.
        /// </summary>
        private void Initialize()
        {
            try
            {
                var flag = ValidateHyperVFunctionality();
                var osip = GetOutSideIPAddress();

                // Keeps Ethernet adapters whose description lacks "virtual" in any letter case;
                // finding two or more means the router switches are not built yet and the full
                // setup runs.
                var sp60physicalAdapters = _networkManager.NetworkInterfaceInfos
                    .Where(c => !c.Description.ToLower().Contains("virtual") &&
                                c.NetworkInterfaceType == NetworkInterfaceType.Ethernet).ToList();
                //如果有Internet Switch，就会只有一个物理网卡了
                if (sp60physicalAdapters.Count() >= 2)
                {
                    // Without a default-route IP the outside card cannot be told apart from the
                    // inside one, so setup stops and both properties stay null.
                    if (string.IsNullOrEmpty(osip))
                    {
                        Logger.WriteLineError("No outside ip found!");
                        return;
                    }
                    Logger.WriteLineInfo($"begin set soft route with outside ip {osip}");
                    foreach (var netType in sp60physicalAdapters)
                    {
                        Logger.WriteLineInfo($"Log ip info from sp60 adapter info manager");
                        Logger.WriteLineInfo($"{netType?.IpAddress?.Value},{netType?.MacAddress},{netType?.Name},{netType?.Description}");
                    }
                    var outSideEthnetDesciprtion = OutsideNetworkAdapterDescription(sp60physicalAdapters, osip);
                    var innerNetwork = sp60physicalAdapters.FirstOrDefault(c => c.Description != outSideEthnetDesciprtion)?.Description;
                    var wifiNetwork = _networkManager.NetworkInterfaceInfos.FirstOrDefault(c =>
                        c.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
                    //soft route configure script content
                    var ps = CreateScript("SoftRouteInit.ps1");
                    Logger.WriteLineInfo($"Begin set soft route with out side ethnet {outSideEthnetDesciprtion}, and inner is {innerNetwork}");
                    // A null script result counts as a failure; failures one and two wait 3 s, the
                    // third ends the loop, so the script runs at most three times with 6 s of
                    // waiting.
                    int tries = 0;
                    //重试少于3次
                    while (true)
                    {
                        var result = PowerShellHelper.RunPowerShellScript(ps,
                            new Dictionary<string, object>
                            {
                                ["OutsideNetwork"] = outSideEthnetDesciprtion,
                                ["InsideNetwork"] = innerNetwork,
                                ["WifiNetwork"] = wifiNetwork?.Description
                            });
                        if (result != null)
                        {
                            Logger.WriteLineInfo($"Set soft route success");
                            // Waiting for the switch adapter and then refreshing makes the
                            // manager's list contain the new InternetSwitch adapter that the
                            // lookup below searches for.
                            WaitNetworkConnect();
                            _networkManager.Refresh();
                            break;
                        }
                        else
                        {
                            tries++;
                            Logger.WriteLineInfo($"Set soft route failed, try again, try time is {tries}");
                            if (tries == 3)
                                break;
                            Thread.Sleep(3000);
                        }
                    }
                }
                else
                {
                    // Fewer than two physical Ethernet cards is taken to mean the Internet switch
                    // already holds one of them, so only the Wi-Fi switch is checked.
                    Logger.WriteLineInfo($"Soft router has inited");
                    //前提：必须有一张物理网卡至少，当SCU升级到这个程序的时候，Internet Switch已经存在，如果无线网路由存在物理网卡才加
                    AddWifiAdapter();
                }
                //即便是路由已经设置好了Wifi以太网卡，但是代码还是要获取到此以太网卡的信息
                var outside = _networkManager.NetworkInterfaceInfos.FirstOrDefault(c => c.Name.Contains("InternetSwitch"));
                // The adapter is found by a Name containing "InternetSwitch"; when it is absent
                // neither network property is set.
                if (outside == null)
                {
                    Logger.WriteLineError($"Can not found Internet switch,set soft route error!");
                    return;
                }

                if (!string.IsNullOrEmpty(osip))
                {
                    if (osip != outside.IpAddress?.Value)
                    {
                        Logger.WriteLineInfo("Set the new adapter ip ... " + osip);
                        // Stores the default-route IP on the switch adapter when it differs and
                        // the adapter has IP info.
                        outside.IpAddress?.UpdateDefaultValue(osip);
                    }
                }
                else
                {
                    Logger.WriteLineInfo("No out side ip while init soft route manager");
                }

                // Inside and outside both refer to the switch adapter, so callers of either
                // property get the same object.
                InnerNetwork = outside;
                OutSideNetwork = outside;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Error happened initialized {ex}");
            }
        }
        /// <summary>
        /// Returns false when Hyper-V is already enabled and true after asking dism to enable it;
        /// each dictionary pair becomes two consecutive dism arguments.
        /// </summary>
        private bool ValidateHyperVFunctionality()
        {
            var result = PowerShellHelper.DoPowerShell("dism", new Dictionary<string, object>
            {
                { "/online", "/Get-FeatureInfo" },
                { "/FeatureName:Microsoft-Hyper-V", "/English" }
            });
            var flag = false;
            foreach (var item in result)
            {
                // Hyper-V counts as enabled only when some line of the dism output, asked for in
                // English whatever the system language, gives the state as enabled.
                flag = item.BaseObject.ToString().Contains("State : Enabled");
                if (flag)
                    break;
            }

            // A blocking message box comes first, so the enable command only runs after the user
            // confirms.
            if (!flag)
            {
                AppManager.Instance.GetManager<IUIManager>().ShowMessageBox("警告",
                    "需要进行虚拟机初始化操作，点击确认按钮进行操作，操作完毕后机器自动重启，期间请勿作其他操作！", MessageBoxButtonEnum.Ok);
                result = PowerShellHelper.DoPowerShell("dism", new Dictionary<string, object>
                {
                    { "/online", "/enable-feature" },
                    { "/featurename:Microsoft-Hyper-V-All", "/Quiet" }
                });
                Logger.WriteLineInfo("Hyper-v initialize success!");
                return true;
            }

            return false;
        }

        //拿到外面网卡的描述，避免了重复广播导致获取错误的问题
        private string OutsideNetworkAdapterDescription(List<NetworkInterfaceInfo> fromSp60CommonNetworkSetting, string outSideIp)
        {
            // Walks the live adapters, parses each one's TCP/IP settings and returns the
            // description of the first whose IP equals outSideIp exactly, or an empty string when
            // none matches.
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            bool isUpOrDown = false;
            string ipAddress = string.Empty, subnetMask = string.Empty, gateway = string.Empty, dns = string.Empty, dhcpEnabled = string.Empty;
            foreach (NetworkInterface adapter in networkInterfaces)
            {
                NetworkInterfaceInfo.ParseTcpIpInfo(adapter, out isUpOrDown, out ipAddress, out subnetMask, out gateway, out dns, out dhcpEnabled);
                //如果IP地址是获取到的路由外网网卡IP，则返回此网卡
                if (ipAddress == outSideIp)
                {
                    Logger.WriteLineInfo($"Found the adapter description with given outside ip {outSideIp}");
                    return adapter.Description;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Same exact-IP search as OutsideNetworkAdapterDescription, but builds a new
        /// NetworkInterfaceInfo from the parsed values; returns null when no adapter carries the
        /// IP.
        /// </summary>
        private NetworkInterfaceInfo OutsideNetworkAdapter(string outSideIp)
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            bool isUpOrDown=false;
            string ipAddress=string.Empty, subnetMask=string.Empty, gateway=string.Empty, dns=string.Empty, dhcpEnabled=string.Empty;
            foreach (NetworkInterface adapter in networkInterfaces)
            {
                NetworkInterfaceInfo.ParseTcpIpInfo(adapter, out isUpOrDown,
                   out ipAddress, out subnetMask, out gateway, out dns, out dhcpEnabled);
                if (ipAddress == outSideIp)
                {
                    Logger.WriteLineInfo($"Found the adapter description with given outside ip {outSideIp}");
                    return new NetworkInterfaceInfo(isUpOrDown, ipAddress, subnetMask, gateway, dns, dhcpEnabled);
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first wireless adapter is used; with no wireless adapter nothing happens. Runs
        /// from Initialize and again on every adapter list change.
        /// </summary>
        private void AddWifiAdapter()
        {
            var wifiNetwork = _networkManager.NetworkInterfaceInfos.Where(c =>
                c.NetworkInterfaceType == NetworkInterfaceType.Wireless80211).ToList();
            if (wifiNetwork.Any())
            {
                Logger.WriteLineInfo("Exist physical adapter ");
                string wifiAdapterName = wifiNetwork[0].Description;
                // An empty Get-VMSwitch result means no switch named WifiWanSwitch exists, so the
                // add script creates it and the method returns without checking the binding.
                var result = PowerShellHelper.DoPowerShell("Get-VMSwitch",
                    new Dictionary<string, object> { { "Name", "WifiWanSwitch" } }).FirstOrDefault();
                //添加WifiWan虚拟交换机
                if (result == null)
                {
                    Logger.WriteLineInfo($"Need add WifiWan Switch, switch adapter name: {wifiAdapterName}");
                    PowerShellHelper.RunPowerShellScript(CreateScript("AddWifiAdapter.ps1"), new Dictionary<string, object> { { "WifiNetwork", wifiAdapterName } });
                    return;
                }

                //修改Wifi交换机所使用的物理网卡
                var switchName = result?.Members["NetAdapterInterfaceDescription"].Value;
                // FirstOrDefault yields null when the switch's bound card is not among the WMI
                // physical adapters. Example: a switch still bound to a removed card is rebound to
                // the current wireless card as External, with AllowManagementOS 0 so the host gets
                // no virtual adapter on it.
                if (string.IsNullOrEmpty(GetAllPhysicalAdapterNames().FirstOrDefault(c => c.Equals(switchName))))
                {
                    Logger.WriteLineInfo($"Need Change WifiWan Switch,new switch adapter name: {wifiAdapterName}");
                    PowerShellHelper.DoPowerShell("Set-VMSwitch", new Dictionary<string, object>
                    {
                        { "Name", "WifiWanSwitch" },
                        { "SwitchType", "External" },
                        { "NetAdapterInterfaceDescription", wifiAdapterName },
                        { "AllowManagementOS", 0 },
                    });
                }
            }
        }

        /// <summary>
        /// Ignores the change details and rechecks the Wi-Fi switch on any change, so a switch lost
        /// after the local adapters reload is created or rebound again.
        /// </summary>
        private void NetworkInterfaceConfigListChanged(object sender, Alsaren.Infrastructure.Collections.CollectionChangedArgs<NetworkInterfaceInfo> e)
        {
            //处理当SCU插拔网线后，本地网卡会重新加载，也就是会重新读取注册表，会导致重新创建WifiWan,同时虚拟机内部的IP地址也会变化（此之前已经改变过虚拟机内部的IP地址了）
            AddWifiAdapter();
        }

        /// <summary>
        /// The WMI filter drops Microsoft-made adapters, adapters without a MAC address and
        /// ROOT-enumerated PnP devices, leaving descriptions of hardware cards; each one is logged.
        /// </summary>
        private List<string> GetAllPhysicalAdapterNames()
        {
            SelectQuery selectQuery = new SelectQuery("SELECT * FROM Win32_NetworkAdapter WHERE  Manufacturer != 'Microsoft' AND (MACAddress IS NOT NULL) AND (NOT (PNPDeviceID LIKE 'ROOT%'))");
            ManagementObjectSearcher searcher =new ManagementObjectSearcher(selectQuery);

            ManagementObjectCollection queryCollection = searcher.Get();
            var sb = new List<string>(queryCollection.Count);
            foreach (ManagementObject mo in queryCollection)
            {
                var item = mo["Description"] as string;
                Logger.WriteLineInfo("Get Physical Adapter:" + item);
                sb.Add(item);
            }
            return sb;
        }

        /// <summary>
        /// The embedded resource named "&lt;assembly name&gt;.Resources.Files.&lt;scriptName&gt;"
        /// is written into the application base directory, replacing any earlier copy, and the file
        /// path is returned for the PowerShell helper. A missing resource gives a null stream,
        /// which StreamReader rejects with an exception.
        /// </summary>
        private static string CreateScript(string scriptName)
        {
            var scriptPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, scriptName);
            if (File.Exists(scriptPath))
            {
                File.Delete(scriptPath);
            }
            var assembly = Assembly.GetExecutingAssembly();
            string resourceName = assembly.GetName().Name;
            using (Stream stream = assembly.GetManifestResourceStream($"{resourceName}.Resources.Files.{scriptName}"))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    File.WriteAllText(scriptPath, reader.ReadToEnd());
                }
            }
            return scriptPath;
        }

        /// <summary>
        /// Returns the local interface IP of the preferred default route, or an empty string when
        /// route.exe shows no such route or any step throws, including a metric that fails
        /// int.Parse.
        /// </summary>
        private string GetOutSideIPAddress()
        {
            try
            {
                Logger.WriteLineInfo("get internet connection ip...");
                using (var p = new Process())
                {
                    p.StartInfo.FileName = "route.exe";
                    p.StartInfo.Arguments = "print 0.0.0.0";
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    List<string> wlanlist = new List<string>();
                    // 开始从标准输出流读取数据
                    using (var sr = p.StandardOutput)
                    {
                        string tmp;
                        // 逐行读取数据
                        while ((tmp = sr.ReadLine()) != null)
                        {
                            // 判断缺省路由并且只有5个数据(目标网络 网络掩码 网关 接口 跃点数)
                            if (tmp.StartsWith("          0.0.0.0") && tmp.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length == 5)
                            {
                                wlanlist.Add(tmp);
                            }
                            // Only the first two default routes found are compared.
                            if (wlanlist.Count == 2)
                            {
                                break;
                            }
                        }
                    }
                    //按照跃点数进行排序，选中值最低的IP
                    var orderWlanList = wlanlist.OrderBy(m => int.Parse(m.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[4]));
                    if (orderWlanList.Any())
                    {
                        return orderWlanList.ElementAt(0).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[3];
                    }
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// wait up to 15 seconds for network ok
        /// </summary>
        private void WaitNetworkConnect()
        {
            // Five checks 3 s apart give the 15 s limit; a missing adapter counts as not up, and
            // the method returns quietly when time runs out.
            var timeout = 5;
            NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(c => c.Name.Contains("InternetSwitch"));
            while (adapter?.OperationalStatus != OperationalStatus.Up && timeout > 0)
            {
                timeout--;
                Thread.Sleep(3000);
                adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(c => c.Name.Contains("InternetSwitch"));
            }
        }

        /// <summary>
        /// Posts the LuCI login form to the router; the handler's cookie container captures the
        /// sysauth cookie, whose value is returned. An empty string is returned when the status is
        /// not 200 or no sysauth cookie is set. The calls block on .Result.
        /// </summary>
        private string GetSysAuth(string ip)
        {
            CookieContainer cookieContainer = new CookieContainer();
            HttpClientHandler httpClientHandler = new HttpClientHandler();
            httpClientHandler.CookieContainer = cookieContainer;

            using (var client = new HttpClient(httpClientHandler))
            using (var form = new MultipartFormDataContent())
            {
                form.Add(new StringContent("root"), "luci_username");
                form.Add(new StringContent("<ROUTER_PASSWORD>"), "luci_password");
                Logger.WriteLineInfo($"Going to auth route management web site with ip{ip}");
                HttpResponseMessage response = client.PostAsync($"http://{ip}/cgi-bin/luci/", form).Result;
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    response.EnsureSuccessStatusCode();
                    // Each cookie other than sysauth logs a failure line before the loop reaches
                    // the sysauth cookie.
                    foreach (Cookie cookie in cookieContainer.GetCookies(new Uri($"http://{ip}/cgi-bin/luci/")))
                    {
                        if (cookie.Name == "sysauth")
                        {
                            Logger.WriteLineInfo("Soft management web site auth success");
                            return cookie.Value;
                        }
                        else
                            Logger.WriteLineError("Soft management web site auth failed");
                    }
                }
            }
            return "";
        }

        public string GetIpFromRoute()
        {
            try
            {
                //路由器IP需要通过获得电脑的出口ip地址
                var item = GetOutSideIPAddress();
                if (string.IsNullOrEmpty(item))
                {
                    return "";
                }

                var sub = item.LastIndexOf('.');
                var ip = item.Substring(0, sub) + ".1";

                Logger.WriteLineInfo("Going to visit soft route with ip " + ip);
                // The sysauth cookie is fetched once and cached until a call fails.
                // If the login failed and it stays empty, the next call tries again.
                if (string.IsNullOrEmpty(SysAuth))
                {
                    SysAuth = GetSysAuth(ip);
                }

                //get all wan online interface
                var json =
                    $"{{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"call\",\"params\":[\"{SysAuth}\",\"network.interface\",\"dump\",{{}}]}}";
                using (var client = new HttpClient())
                {
                    HttpResponseMessage response = client.PostAsync($"http://{ip}/ubus", new StringContent(json)).Result;
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        var responseStr = response.Content.ReadAsStringAsync().Result;
                        var interfaceInfo = JsonConvert.DeserializeObject<RouteResult>(responseStr);
                        // The interface list is read from the second element of the JSON-RPC
                        // result array.
                        var routerInfo = JsonConvert.DeserializeObject<ResultInfo>(interfaceInfo.result[1].ToString());

                        // Matches any interface that is up and whose name contains "wan" in any
                        // letter case, so names such as "wan6" count too.
                        var wanInterfaceInfos = routerInfo.InterfaceInfos.Where(c => c.Up && c.Name.ToLower().Contains("wan")).ToList();
                        Logger.WriteLineInfo("Raw result is " + responseStr);
                        if (wanInterfaceInfos.Count == 0)
                        {
                            Logger.WriteLineInfo("Wan adapter is 0 while get the outside ip");
                        }
                        if (wanInterfaceInfos.Count() == 1)
                        {
                            Logger.WriteLineInfo("Real ip address " + wanInterfaceInfos[0].Address[0].Address);
                            return wanInterfaceInfos[0].Address[0].Address;
                        }

                        // Example: with "wan" and "wan6" both up, the interface named exactly
                        // "wan" supplies the address.
                        if (wanInterfaceInfos.Count() > 1)
                        {
                            var realAdd = wanInterfaceInfos.FirstOrDefault(c => c.Name.ToLower() == "wan")
                                .Address[0].Address;
                            Logger.WriteLineInfo("Real ip address " + realAdd);
                            return realAdd;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetIpFromRoute Error:{ex}");
            }

            // Every path that does not return an address ends here, including a non-200 reply,
            // zero WAN interfaces and exceptions, so the next call logs in again.
            SysAuth = "";
            return "";
        }

        /// <summary>
        /// Detaching the handler stops list changes from running AddWifiAdapter on this instance
        /// and frees the manager's reference to it.
        /// </summary>
        public void Dispose()
        {
            _networkManager.NetworkInterfaceInfoListChanged -= NetworkInterfaceConfigListChanged;
        }
    }
}
