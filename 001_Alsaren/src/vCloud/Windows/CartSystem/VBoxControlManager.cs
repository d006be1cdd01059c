/*
 * Finds a networked device on the local network by one of several search modes, records its
 * address in VBoxIp and its base URL in VBoxUrl, and then calls that device's HTTP API. Through
 * the API it reads a unique id and DICOM proxy settings, assigns the device to the user's account,
 * reboots it, or sets a static IP on it. Every HTTP call builds its address from _vBoxUrl, so a
 * search has to succeed before those calls are useful. SetPortMapped uses DicomPort and VBoxIp to
 * add a netsh portproxy rule that forwards the port from the outside network address to the
 * device, and UpdateIpConfig re-adds that rule after the device's IP changes. Status is reported
 * through events that carry translated strings, and most failures are logged and returned as false
 * or null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities.ConfigHelper;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.System.ViewModels;
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data;
using Alsaren.vCloud.Protocol.Infrastructures;
using System.IO;
using System.Diagnostics;
using OperationStatus = Alsaren.Services.SystemServices.ManagedNetwork.OperationStatus;

namespace vCloud.Windows.CartSystem
{
    internal class VBoxControlManager : IVBoxControlManager
    {
        /// <summary>
        /// Backing field for TerminalName; setting the property also tries to resolve TerminalId
        /// from it.
        /// </summary>
        private string _terminalName;
        private string _vBoxUrl;
        private int _netWorkShareFailedTime;

        public string TerminalName
        {
            get { return _terminalName; }
            // Stores the name, then looks for a terminal with that name among
            // ILiveUSManager.Terminals, ignoring case. A null or empty name, or a name with no
            // match, leaves TerminalId at its previous value.
            set
            {
                _terminalName = value;
                if (string.IsNullOrEmpty(_terminalName))
                    return;
                var terminal = AppManager.Instance.GetManager<ILiveUSManager>().Terminals.FirstOrDefault(x => _terminalName.Equals(x.Name, StringComparison.OrdinalIgnoreCase));
                if (terminal != null)
                {
                    TerminalId = terminal.Id;
                }
            }
        }

        /// <summary>
        /// Becomes true once SetPortMapped has run the netsh command without an exception. Mapping
        /// failures clear it, and UpdateIpConfig clears it to force a new rule.
        /// </summary>
        public bool PortIsMapped { get; private set; }

        /// <summary>
        /// Written only by AssignUltrasoundToUserAsync. It is true only after the account manager
        /// reports Success or TerminalExist.
        /// </summary>
        public bool IsUltrasoundAssigned { get; private set; }

        public string VBoxUrl
        {
            get { return _vBoxUrl; }
            private set
            {
                // Raises VBoxUrlChanged only when the value actually differs, so setting the same
                // URL again is silent. Setting it to empty from a non-empty value does raise the
                // event.
                if (_vBoxUrl != value)
                {
                    _vBoxUrl = value;
                    VBoxUrlChanged?.Invoke(this, _vBoxUrl);
                }
            }
        }

        public string VBoxIp { get; private set; }
        public string TerminalId { get; private set; }
        public string UniqueId { get; private set; }
        public int DicomPort { get; private set; }
        public int ShareNetworkFailedTime
        {
            get { 
                return _netWorkShareFailedTime;
                
            }
        }
        public event EventHandler<string> VBoxUrlChanged;
        public event EventHandler<string> UltrasoundStatusChanged;
        public event EventHandler<string> MapPortStatusChanged;
        public event EventHandler<int> VBoxPageLoadSuccess;
        /// <summary>
        /// First local UDP port tried for broadcast discovery. It is raised past ports already in
        /// use and after every failed attempt, and it is never reset, so later searches use higher
        /// ports.
        /// </summary>
        private int _listenerPort = 9999;

        public VBoxControlManager()
        {
        }

        /// <summary>
        /// Shape of the JSON reply read by VBoxPingMethod; Status is compared with the string
        /// "200", not with a number.
        /// </summary>
        private class PingMessage {
            public string Status { get; set; }
            public string Content { get; set; }
        }

        /// <summary>
        /// Broadcast discovery: binds a UDP socket on a free local port, broadcasts a short request
        /// naming that port, and waits up to 3 s for a single reply. On success it fills VBoxIp and
        /// VBoxUrl and returns true.
        /// </summary>
        public bool SearchvBoxDevices()
        {
            var port = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners();
            // Skips ports held by active UDP listeners; for example, if 9999 and 10000 are both
            // taken, 10001 is used.
            while (port.Any(x => x.Port == _listenerPort))
            {
                _listenerPort ++;
            }
            try
            {
                using (var listenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    listenerSocket.ReceiveTimeout = 3000;
                    var listenerEp = new IPEndPoint(IPAddress.Any, _listenerPort);
                    listenerSocket.Bind(listenerEp);
                    listenerSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    // BitConverter writes the int in machine byte order as 4 bytes, so the packet
                    // is 'L', 'T' and 4 port bytes, 6 bytes in all, sent to the broadcast address
                    // on port 8888.
                    var portBytes = BitConverter.GetBytes(listenerEp.Port);
                    using (var sendStream = new MemoryStream())
                    {
                        sendStream.WriteByte((byte)'L');
                        sendStream.WriteByte((byte)'T');
                        sendStream.Write(portBytes, 0, portBytes.Length);

                        listenerSocket.SendTo(sendStream.ToArray(), new IPEndPoint(IPAddress.Broadcast, 8888));
                    }

                    byte[] responseBytes = new byte[1024];
                    // ReceiveFrom overwrites remoteEp with the sender's endpoint; the starting
                    // value only satisfies the ref parameter.
                    EndPoint remoteEp = listenerEp;
                    listenerSocket.ReceiveFrom(responseBytes, ref remoteEp);
                    // The reply starts with a 4-byte length in machine byte order, followed by
                    // that many UTF-8 bytes of JSON. A length of 40 copies bytes 4 to 43. A
                    // negative length, or one longer than the 1020 bytes left in the buffer,
                    // throws, and the catch below handles it.
                    byte[] retStrLenBytes = new byte[4];
                    Buffer.BlockCopy(responseBytes, 0, retStrLenBytes, 0, 4);
                    int retStrLen = BitConverter.ToInt32(retStrLenBytes, 0);
                    byte[] retStrBytes = new byte[retStrLen];
                    Buffer.BlockCopy(responseBytes, 4, retStrBytes, 0, retStrLen);
                    string retStr = Encoding.UTF8.GetString(retStrBytes).TrimEnd();
                    // A blank reply returns false without touching VBoxIp or VBoxUrl.
                    if (string.IsNullOrWhiteSpace(retStr))
                    {
                        return false;
                    }
                    var model = JsonConvert.DeserializeObject<DevicePackage>(retStr);
                    if (model != null)
                    {
                        // Takes the IP of the first network entry; it is null when that list is
                        // empty.
                        VBoxIp = model.NetworkInfo.FirstOrDefault()?.IP;
                        VBoxUrl = model.Url;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the 3 s receive timeout, moves the next attempt to the
                // next port.
                _listenerPort++;
                Logger.WriteLineError(string.Format("VBox socket package error:{0}", ex));
            }
            return false;
        }

        /// <summary>
        /// Returns vboxIp when it answers a ping. Otherwise it asks VBoxPing to search using the
        /// gateway and local address and returns the IP found. It returns an empty string when
        /// nothing is found or an exception occurs.
        /// </summary>
        private string SearchBoxWithPing(string gateway, string vboxIp, string localIp)
        {
            try
            {
                if (!VBoxPing.Instance.Ping(vboxIp))
                {
                    var ip = VBoxPing.Instance.SearchVBoxIp(gateway, localIp);
                    if (!string.IsNullOrEmpty(ip))
                    {
                        return ip;
                    }
                    return string.Empty;
                }
                return vboxIp;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Search VBox Error:{0}", ex));
            }
            return string.Empty;
        }

        public bool SearchvBoxWithUDP()
        {
            try
            {
                // Collects the IP of each connected network interface. With none connected, the
                // search fails at once.
                var listenterAddress = AppManager.Instance.GetManager<INetworkManager>().NetworkInterfaceInfos.Where(c => c.OperationalStatus == OperationStatus.Connected).Select(c => c.IpAddress.Value).ToList();
                if (!listenterAddress.Any())
                {
                    Logger.WriteLineError("No networkinterface connected!");
                    return false;
                }
              
                var endPoint =  VBoxUdpSearch.Instance.StartSearch(listenterAddress);
                if(!string.IsNullOrEmpty(endPoint))
                {
                    VBoxIp = endPoint;
                    // The endpoint is treated as a bare address, so the URL gets port 8080
                    // appended.
                    VBoxUrl = "http://" + endPoint + ":8080";
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Search VBox Error:{0}", ex));
            }
            return false;
        }

        /// <summary>
        /// GETs /api/userconfig. On HTTP 200 with a parsed body, it stores the user name and
        /// returns the content. A non-200 or unparsable response raises UltrasoundStatusChanged
        /// with a failure text. An exception is only logged. Both failure paths return null.
        /// </summary>
        public async Task<UltrasoundContent> GetUltrasoundUniqueIdAsync()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var response = await client.GetAsync(_vBoxUrl + "/api/userconfig");
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        var model = JsonConvert.DeserializeObject<UltrasoundMessage>(await response.Content.ReadAsStringAsync());
                        if (model != null)
                        {
                            // Going through the property setter also resolves TerminalId from this
                            // name.
                            TerminalName = model.Content.UserName;
                            Logger.WriteLineInfo("Get UniqueId:" + model.Content.UniqueId);
                            return model.Content;
                        }
                    }
                }
                UltrasoundStatusChanged?.Invoke(this, TranslateHelper.Translate("UltrasoundUniqueIdFailed"));
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Get vBox uniqueId exception: {0}", ex));
            }
            return null;
        }

        public async Task<DicomContent> GetDicomPortAsync()
        {
            try
            {
                Logger.WriteLineInfo("Begin Get Dicom Port");
                // Reset first, so DicomPort is non-zero only when the latest reply enables the
                // DICOM service.
                DicomPort = 0;
                using (HttpClient client = new HttpClient())
                {
                    var response = await client.GetAsync(_vBoxUrl + "/api/remoteproxy");
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        var dicom = JsonConvert.DeserializeObject<DicomMessage>(await response.Content.ReadAsStringAsync())?.Content;
                        if (dicom != null)
                        {
                            if (dicom.UseDicomService)
                            {
                                DicomPort = dicom.DicomPort;
                                Logger.WriteLineInfo(string.Format("Dicom Port:{0}", DicomPort));
                            }
                            // The content is returned even when the service is disabled, so
                            // SetPortMapped can report PortNotEnabled.
                            return dicom;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Get vBox uniqueId exception: {0}", ex));
            }
            // Only failure paths reach this line; the success path returns earlier.
            Logger.WriteLineInfo("End Get Dicom Port");
            return null;
        }

        public void SetPortMapped(DicomContent content)
        {
            try
            {
                // With a SoftRouteConnectManager no mapping is made and no event is raised, so
                // PortIsMapped keeps its value.
                var software = AppManager.Instance.GetManager<IInternetConnectManager>() as SoftRouteConnectManager;
                if (software != null)
                {
                    return ;
                }
                Logger.WriteLineInfo("Begin Set Port Map");
                var iInternetConnectManager = AppManager.Instance.GetManager<IInternetConnectManager>();
                // The rule needs an outside network address to listen on; without one the method
                // returns without raising an event.
                if (iInternetConnectManager.OutSideNetwork == null || string.IsNullOrWhiteSpace(iInternetConnectManager.OutSideNetwork.IpAddress.Value))
                {
                    Logger.WriteLineError("Local pc's ip is not assigned");
                    return;
                }

                int port;
                if (content.UseDicomService)
                {
                    port = content.DicomPort;
                }
                else
                {
                    // With the service disabled, DicomPort is cleared so UpdateIpConfig will not
                    // try to map it again.
                    DicomPort = 0;
                    MapPortStatusChanged?.Invoke(this, TranslateHelper.Translate("PortNotEnabled"));
                    return;
                }
                // When content comes from GetDicomPortAsync, DicomPort already equals port, so
                // whether a new rule is added depends only on PortIsMapped.
                if (PortIsMapped && DicomPort == port)
                {
                    MapPortStatusChanged?.Invoke(this, TranslateHelper.Translate("PortMappingSuccess"));
                    return;
                }
                DicomPort = port;
                var network = iInternetConnectManager.OutSideNetwork.IpAddress.Value;
                IPAddress parsedAddress;
                // Both the outside address and VBoxIp must parse as IP addresses; the parsed value
                // itself is discarded. This also limits the netsh arguments to address literals.
                if (!IPAddress.TryParse(network, out parsedAddress) || !IPAddress.TryParse(VBoxIp, out parsedAddress))
                {
                    Logger.WriteLineError("Invalid ip address for port mapping");
                    PortIsMapped = false;
                    MapPortStatusChanged?.Invoke(this, TranslateHelper.Translate("PortMappingFail"));
                    return;
                }

                // Runs a hidden cmd.exe and writes the command to its standard input with "&exit"
                // appended, so the shell ends after netsh. ReadToEnd blocks until that output
                // stream closes. For outside address A, VBoxIp B and port 104, the rule listens on
                // A:104 and connects to B:104.
                using (var process = new Process())
                {
                    process.StartInfo.FileName = "cmd.exe";
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.CreateNoWindow = true;
                    var addr = "netsh interface portproxy add v4tov4  listenaddress=" + network + " listenport=" + port +
                               " connectaddress=" + VBoxIp +
                               "  connectport=" + port;
                    Logger.WriteLineInfo("The command for make netsh is:" + addr);
                    process.Start();
                    process.StandardInput.WriteLine(addr + "&exit");
                    process.StandardOutput.ReadToEnd();
                    process.Close();
                }
       
                // The netsh output is not inspected; reaching this line without an exception
                // counts as mapped.
                PortIsMapped = true;
                MapPortStatusChanged?.Invoke(this, TranslateHelper.Translate("PortMappingSuccess"));
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Set vBox port mapped exception: {0}", ex));
                PortIsMapped = false;
                MapPortStatusChanged?.Invoke(this, TranslateHelper.Translate("PortMappingFail"));
            }
            Logger.WriteLineInfo("End Set Port Map");
        }

        /// <summary>
        /// Checks the device's server URL against the configured server, then asks the account
        /// manager to assign the terminal with this unique id. The outcome is reported through
        /// UltrasoundStatusChanged.
        /// </summary>
        public async Task AssignUltrasoundToUserAsync(string serverUrl, string uniqueId)
        {
            try
            {
                Logger.WriteLineInfo("Begin assign ultrasound to user");
                IsUltrasoundAssigned = false;
                if (!string.IsNullOrEmpty(serverUrl))
                {
                    var clientServerConfigManager = AppManager.Instance.GetManager<IClientServerConfigManager>();
                    // A non-empty serverUrl must contain the configured server address as a
                    // substring. An empty one skips the check.
                    if (!serverUrl.Contains(clientServerConfigManager.ServerAddress))
                    {
                        UltrasoundStatusChanged?.Invoke(this, TranslateHelper.Translate("CheckVBoxServerSetting"));
                        return;
                    }
                }
                var result = await AppManager.Instance.GetManager<IAccountManager>().AssignTerminalByUniqueIdAsync(uniqueId);
                if (result != null)
                {
                    // TerminalExist is treated as success. Any other result is reported using its
                    // enum name as the translation key.
                    if (result.Result == AssignResult.Success || result.Result == AssignResult.TerminalExist)
                    {
                        Logger.WriteLineInfo("Assign Terminal " + uniqueId + " Success");
                        IsUltrasoundAssigned = true;
                        UltrasoundStatusChanged?.Invoke(this, TranslateHelper.Translate("AssignSuccess"));
                        return;
                    }
                    UltrasoundStatusChanged?.Invoke(this, TranslateHelper.Translate(result.Result.ToString()));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("Assign ultrasound uniqueId exception: {0}", ex));
            }
            // Reached only when the result is null, the result is not a success, or an exception
            // occurred; the success and server-mismatch paths return earlier.
            IsUltrasoundAssigned = false;
            Logger.WriteLineInfo("End assign ultrasound to user");
        }

        public async void UpdateIpConfig(string ip)
        {
            string[] a = VBoxUrl.Split(':');
            if (a.Length != 3)
            {
                return;
            }
            VBoxIp = ip;
            VBoxUrl = "http://" + ip + ":" + a[2];
            // Clearing PortIsMapped first makes SetPortMapped add a new rule that points at the
            // new IP instead of returning early.
            if (DicomPort != 0)
            {
                PortIsMapped = false;
                SetPortMapped(new DicomContent() { UseDicomService = true, DicomPort = DicomPort });
            }
        }

        /// <summary>
        /// Clears the URL, which raises VBoxUrlChanged if it had a value, and clears the IP.
        /// Assigning null to TerminalName leaves TerminalId untouched, because the setter returns
        /// before the lookup.
        /// </summary>
        public void SetInitialValues()
        {
           
            VBoxUrl = string.Empty;
            VBoxIp = string.Empty;
            TerminalName = null;
        }

        public void Dispose()
        {
        }

        public void SetFixedIp(string ip)
        {
            VBoxIp = ip;
            if(ip == "10.10.10.1")
            {
                VBoxUrl = "http://" + ip;
                return;
            }
            VBoxUrl = "http://" + ip+":8080";
        }
        public void RaisePageLoadedSuccess(int code)
        {
            VBoxPageLoadSuccess?.Invoke(this, code);
        }
        /// <summary>
        /// Clears earlier results, then runs the search for the chosen mode. The token reaches only
        /// the Ping and BroadCast searches. An unknown mode returns false.
        /// </summary>
        public bool SearchvBox(VBoxSearchMode mode, CancellationToken token, string fixedIp = "")
        {
            Logger.WriteLineInfo(string.Format("Begin search vBox Lan ip,Mode:{0}", mode));
            SetInitialValues();
            switch (mode)
            {
                case VBoxSearchMode.FixedIp:
                    return DoFixedIpSearch(fixedIp);
                case VBoxSearchMode.Ping:
                    return DoPingSearch(token);
                case VBoxSearchMode.BroadCast:
                    return DoBroadCasetSearch(token);
                case VBoxSearchMode.UDPSocket:
                     return SearchvBoxWithUDP();
                default:
                    return false;
            }
        }

        private bool DoFixedIpSearch(string fixedIp)
        {
            if (!string.IsNullOrEmpty(fixedIp))
            {
                SetFixedIp(fixedIp);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Requires both the inner and outside addresses. It derives two targets from the inner
        /// address by replacing the last octet: a.b.c.57 gives the fixed address a.b.c.3 and the
        /// gateway a.b.c.1.
        /// </summary>
        private bool DoPingSearch(CancellationToken cancelToken)
        {
            var iInternetConnectManager = AppManager.Instance.GetManager<IInternetConnectManager>();
            if (string.IsNullOrEmpty(iInternetConnectManager.InnerNetwork?.IpAddress?.Value) || string.IsNullOrEmpty(iInternetConnectManager.OutSideNetwork?.IpAddress?.Value))
            {
                Logger.WriteLineError("Can not find ipaddress to search vbox");
                return false;
            }
            var selfIp = iInternetConnectManager.InnerNetwork.IpAddress.Value;
            var index = selfIp.LastIndexOf('.');
            var fixedIp = selfIp.Substring(0, index) + ".3";
            var mGatewayIp = selfIp.Substring(0, index) + ".1";
            Logger.WriteLineInfo(string.Format("Begin search vBox url with network{0},index {1},fix ip {2}, gateway{3}", selfIp,index, fixedIp, mGatewayIp));
            var ip = SearchBoxWithPing(mGatewayIp, fixedIp, selfIp);
            if (string.IsNullOrEmpty(ip))
            {
                Logger.WriteLineError("Can not find Vbox,Check network!");
                return false;
            }
            // When the device answered at another address, it is first told to take the fixed
            // address. Its ping to the gateway is then polled up to 5 times, 1 s apart. After five
            // failed polls the method still continues.
            if (ip != fixedIp)
            {
                if (!SetVBoxFixIp(fixedIp, mGatewayIp, ("http://" + ip + ":8080")))
                {
                    Logger.WriteLineError("Set vbox fix ip fail!");
                    return false;
                }
                int count = 5;
                while (count > 0)
                {
                    if (VBoxPingMethod(fixedIp, mGatewayIp))
                        break;
                    Thread.Sleep(1000);
                    count--;
                    Logger.WriteLineInfo(string.Format("Retry Vbox ping gateway:{0}", count));
                }
            }
            // Both paths end with the derived fixed address, not the address where the device was
            // found.
            VBoxIp = fixedIp;
            VBoxUrl = ("http://" + fixedIp + ":8080");
            return true;
        }

        private bool DoBroadCasetSearch(CancellationToken cancelToken)
        {
            // SearchvBox has just cleared VBoxUrl, so the loop runs. The counter is decremented
            // before each attempt, so there are at most 9 attempts, each waiting up to 3 s for a
            // reply plus a 3 s pause. Cancellation is checked only between attempts.
            int outTime = 10;
            while (string.IsNullOrEmpty(VBoxUrl))
            {
                outTime--;
                if (outTime <= 0)
                {
                    Logger.WriteLineError("BroadCast search timeout");
                    return false;
                }
                if (cancelToken.IsCancellationRequested)
                {
                    return false;
                }
                if (SearchvBoxDevices())
                {
                    return true;
                }
                Thread.Sleep(3000);
            }
            return true;
        }

        /// <summary>
        /// async void: callers cannot await it or see whether it failed. Errors are only logged,
        /// and a non-200 response is silently ignored.
        /// </summary>
        public async void RebootVBox()
        {
            try
            {
                Logger.WriteLineInfo("Reboot VBox");
                using (HttpClient client = new HttpClient())
                {
                    var response = await client.PostAsync(_vBoxUrl + "/api/vbox?flag=reboot&address=", null);
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        Logger.WriteLineInfo("Reboot vBox Success");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("RebootVBox exception: {0}", ex));
            }
        }

        private bool SetVBoxFixIp(string ip, string gateway, string url)
        {
            try
            {
                if (string.IsNullOrEmpty(ip) || string.IsNullOrEmpty(gateway))
                {
                    return false;
                }

                var content = new StringContent(JsonConvert.SerializeObject(new { Protocol = "eth", Gateway = "", isDHCP = false, IpAddress = ip, Subnet = "255.255.255.0", DefaultGateway = gateway, DnsAddresses = new List<string> { gateway, "" } }));
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                using (HttpClient client = new HttpClient())
                {
                    var response = client.PostAsync(url + "/api/ip", content).Result;
                    if (response != null && response.StatusCode == HttpStatusCode.OK)
                    {
                        Logger.WriteLineInfo("SetVBoxFixIp Success,IP:" + ip);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("SetVBoxFixIp exception: {0}", ex));
            }
            return false;
        }

        /// <summary>
        /// Asks the device at ip:8080 to ping the gateway. It returns true only for HTTP 200 with a
        /// body whose Status is "200"; every other outcome, including an exception, returns false.
        /// </summary>
        private bool VBoxPingMethod(string ip, string gateway)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var result = client.PostAsync("http://" + ip + ":8080" + "/api/vbox?flag=ping&address=" + gateway, null).GetAwaiter().GetResult();
                    if (result != null && result.StatusCode == HttpStatusCode.OK)
                    {
                        var model = JsonConvert.DeserializeObject<PingMessage>(result.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                        if (model?.Status == "200")
                        {
                            Logger.WriteLineInfo(string.Format("VBox Ping Result:{0}", model));
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("VBoxPingMethod Error:{0}", ex));
            }
            return false;
        }
    }
}
