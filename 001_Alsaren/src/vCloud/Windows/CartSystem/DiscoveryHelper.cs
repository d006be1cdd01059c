/*
 * Finds the address of a device on the local IPv4 network in two ways. VBoxPing takes every
 * address that shares the gateway's first three octets and pings them across ten tasks. The first
 * reply cancels a shared token, which stops the other tasks and ends the caller's wait.
 * VBoxUdpSearch binds a UDP socket on a free port and sends a short request carrying that port to
 * every host of each local subnet. It then waits until a receive task decodes a length-prefixed
 * JSON reply and signals an event. Both classes are single instances that clear their result and
 * replace their token source at the start of every search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.CartSystem
{
    public class VBoxPing
    {
        /// <summary>
        /// Read by every ping task before each address; the task that gets a reply cancels it,
        /// which stops the remaining tasks and wakes the WaitAll in SearchVBoxIp.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private static volatile VBoxPing _instance;

        private List<Task> _taskList = new List<Task>();

        /// <summary>
        /// Result of the latest search or successful Ping; empty until a host answers.
        /// </summary>
        private string _vboxIp = string.Empty;

        /// <summary>
        /// Runs once as a static field initializer, while _instance is still null, so this is where
        /// the private constructor is called.
        /// </summary>
        public static VBoxPing Instance = _instance ?? (_instance = new VBoxPing());

        private VBoxPing()
        {
        }

        /// <summary>
        /// Returns the first address in the gateway's range that answers a ping, or an empty string
        /// when gateway is empty or nothing answers within 35 seconds; skipIp is compared with each
        /// candidate's text form and left out.
        /// </summary>
        public string SearchVBoxIp(string gateway, string skipIp)
        {
            Logger.WriteLineInfo("Start Search");
            if (string.IsNullOrEmpty(gateway))
            {
                return string.Empty;
            }

            // Cleared first so a value from an earlier search cannot be returned.
            _vboxIp = string.Empty;
            // A search still running holds the old token; cancelling it makes its tasks stop at
            // their next address.
            if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
            {
                _tokenSource.Cancel();
            }

            _tokenSource = new CancellationTokenSource();

            List<IPAddress> ipAddresses = new List<IPAddress>();
            int index = gateway.LastIndexOf('.');
            string tmp = gateway.Substring(0, index + 1);
            for (int i = 2; i <= 255; i++)
            {
                IPAddress address = IPAddress.Parse($"{tmp}{i}");
                if (!skipIp.Equals(address.ToString()))
                {
                    ipAddresses.Add(address);
                }
            }

            // Nine slices of 26 cover list positions 0 to 233; at up to 1000 ms per ping a slice
            // takes about 26 seconds, inside the 35-second wait.
            for (int i = 0; i < 9; i++)
            {
                IEnumerable<IPAddress> addressSection = ipAddresses.Skip(i * 26).Take(26);
                StartPingThread(addressSection);
            }

            // The tail from position 234 goes to a tenth task: 20 addresses, or 19 when skipIp was
            // in the range.
            IEnumerable<IPAddress> ipSection = ipAddresses.Skip(234);
            StartPingThread(ipSection);

            try
            {
                // Returns when all tasks end or after 35000 ms; a reply cancels the token, which
                // makes WaitAll throw OperationCanceledException, so the empty catch is the normal
                // early exit on success.
                Task.WaitAll(_taskList.ToArray(), 35000, _tokenSource.Token);
            }
            catch (Exception)
            {
            }

            Logger.WriteLineInfo("VBox IP:" + _vboxIp);
            return _vboxIp;
        }

        /// <summary>
        /// Checks one known address with a 1000 ms ping and stores it as the result on success; an
        /// empty ip returns false without sending, and an exception from Send is not caught here.
        /// </summary>
        public bool Ping(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return false;
            }

            Ping ping = new Ping();
            if (ping.Send(ip, 1000).Status == IPStatus.Success)
            {
                _vboxIp = ip;
                Logger.WriteLineInfo("VBox IP:" + _vboxIp);
                return true;
            }

            return false;
        }

        private void StartPingThread(IEnumerable<IPAddress> ipaddresses)
        {
            // Created unstarted and started only after being added to _taskList.
            Task task = new Task(() =>
            {
                foreach (IPAddress address in ipaddresses)
                {
                    try
                    {
                        // Checked before each address so a reply found by another task ends this
                        // loop without more pings.
                        if (_tokenSource.IsCancellationRequested)
                        {
                            return;
                        }

                        Ping ping = new Ping();
                        if (ping.Send(address, 1000).Status == IPStatus.Success)
                        {
                            // The result is written before the token is cancelled, so it is in
                            // place when WaitAll in the search returns.
                            _vboxIp = address.ToString();
                            _tokenSource.Cancel();
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing address is logged and the loop goes on to the next one.
                        Logger.WriteLineError($"Ping Error:{address}{e}");
                    }
                }
            }, _tokenSource.Token);
            _taskList.Add(task);
            task.Start();
        }
    }

    public class VBoxUdpSearch
    {
        private static volatile VBoxUdpSearch _instance;

        /// <summary>
        /// Replaced on each StartSearch; cancelling it ends both the sender loop and the receive
        /// loop.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        private System.Net.Sockets.Socket _socket;

        private string _vboxIp;

        /// <summary>
        /// Starting port for the reply socket; raised past ports already in use and after any
        /// failed search, and kept between searches.
        /// </summary>
        private int _listenerPort = 9099;

        /// <summary>
        /// Set by the receive task once a reply is decoded; StartSearch blocks on it.
        /// </summary>
        private ManualResetEvent _manualReset = new ManualResetEvent(false);

        public static VBoxUdpSearch Instance = _instance ?? (_instance = new VBoxUdpSearch());

        private VBoxUdpSearch()
        {
        }

        /// <summary>
        /// Returns the IP from the first valid reply, or an empty string when nothing answers in
        /// time or any step throws.
        /// </summary>
        public string StartSearch(IList<string> localIps)
        {
            try
            {
                if (_tokenSource != null && !_tokenSource.IsCancellationRequested)
                {
                    _tokenSource.Cancel();
                }

                _tokenSource = new CancellationTokenSource();

                _vboxIp = string.Empty;
                _manualReset.Reset();
                // Walks up from the current port until no active UDP listener uses it, e.g. with
                // 9099 taken the socket gets 9100 if that is free.
                IPEndPoint[] endPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners();
                while (endPoints.Any(x => x.Port == _listenerPort))
                {
                    _listenerPort++;
                }

                _socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Dgram,
                    System.Net.Sockets.ProtocolType.Udp);

                int inIoctl = int.MinValue;
                uint vendorIoctl = 402653184u;
                uint connectionResetCommand = (uint)inIoctl | vendorIoctl | 12u;
                byte[] valueBytes = new byte[] { System.Convert.ToByte(false) };
                _socket.IOControl((int)connectionResetCommand, valueBytes, null);

                _socket.Bind(new IPEndPoint(IPAddress.Any, _listenerPort));

                StartReceiveThread();
                StartSendPacages(localIps);

                // Waits 30 seconds per local address, e.g. two addresses give 60000 ms; an empty
                // list gives a zero wait and the search ends at once.
                _manualReset.WaitOne(30 * localIps.Count * 1000);

                // Closing the socket also ends a ReceiveFrom still blocking in the receive task.
                StopSearch();
                Logger.WriteLineInfo("Find VBox IP:" + _vboxIp);
                return _vboxIp;
            }
            catch (Exception e)
            {
                // The next search starts one port higher.
                _listenerPort++;
                Logger.WriteLineError($"Start UDP Search Error:{e}");
            }

            return string.Empty;
        }

        /// <summary>
        /// Also called at the end of every StartSearch; when no socket exists the resulting
        /// exception is caught and logged.
        /// </summary>
        public void StopSearch()
        {
            try
            {
                _tokenSource?.Cancel();
                _socket.Close();
                _socket.Dispose();
                _socket = null;
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Stop Search Error:{e}");
            }
        }

        /// <summary>
        /// Sends to each local subnet in turn on a pool task; cancellation during a delay surfaces
        /// as TaskCanceledException and ends the loop quietly.
        /// </summary>
        private void StartSendPacages(IList<string> localIps)
        {
            Task.Run(async () =>
            {
                try
                {
                    foreach (string localIp in localIps)
                    {
                        await SendMsgToServerAsync(localIp);
                    }
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception e)
                {
                    Logger.WriteLineError($"StartSendPacages Error:{e}");
                }
            }, _tokenSource.Token);
        }

        private async Task SendMsgToServerAsync(string localIp)
        {
            int index = localIp.LastIndexOf('.');
            string tmp = localIp.Substring(0, index + 1);
            int localIndex = int.Parse(localIp.Substring(index + 1, localIp.Length - index - 1));
            for (int i = 0; i <= 255; i++)
            {
                if (_tokenSource.IsCancellationRequested)
                {
                    return;
                }

                if (i == 1 || i == localIndex)
                {
                    continue;
                }

                IPAddress address = IPAddress.Parse($"{tmp}{i}");

                // Each request is six bytes: the letters L and T, then the port the reply socket
                // is bound to, as a 4-byte integer in BitConverter order.
                byte[] port = System.BitConverter.GetBytes(_listenerPort);
                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                {
                    ms.WriteByte((byte)'L');
                    ms.WriteByte((byte)'T');
                    ms.Write(port, 0, port.Length);
                    _socket.SendTo(ms.ToArray(), new IPEndPoint(address, 8888));
                }

                // 10 ms between requests puts one subnet at about 2.5 seconds; cancellation throws
                // out of the delay.
                await Task.Delay(10, _tokenSource.Token);
            }
        }

        private void StartReceiveThread()
        {
            Task.Run(() =>
            {
                // Loops until a reply is decoded, the token is cancelled or StopSearch clears the
                // socket.
                while (_socket != null && !_tokenSource.IsCancellationRequested)
                {
                    try
                    {
                        byte[] buffer = new byte[1024];

                        EndPoint point = new IPEndPoint(IPAddress.Any, 0);
                        int length = _socket.ReceiveFrom(buffer, ref point);
                        // A reply starts with a 4-byte length, so shorter datagrams are ignored.
                        if (length < 4)
                        {
                            continue;
                        }

                        byte[] indexBuffer = new byte[4];
                        Buffer.BlockCopy(buffer, 0, indexBuffer, 0, 4);
                        int size = System.BitConverter.ToInt32(indexBuffer, 0);
                        // The stated length must fit in what arrived, e.g. 50 bytes received
                        // allows a size up to 46; with the 1024-byte buffer the JSON is at most
                        // 1020 bytes.
                        if (size < 0 || size > length - 4)
                        {
                            continue;
                        }

                        byte[] jsonBuffer = new byte[size];
                        Buffer.BlockCopy(buffer, 4, jsonBuffer, 0, size);
                        string json = System.Text.Encoding.UTF8.GetString(jsonBuffer).TrimEnd();
                        if (string.IsNullOrWhiteSpace(json))
                        {
                            // A blank payload pauses the loop for a second before the next
                            // receive.
                            System.Threading.Thread.Sleep(1000);
                            continue;
                        }

                        DevicePackage package = JsonConvert.DeserializeObject<DevicePackage>(json);
                        if (package != null)
                        {
                            // Takes the IP of the first NetworkInfo entry; an empty list gives
                            // null, and the event is still set, so StartSearch returns null at
                            // once.
                            _vboxIp = package.NetworkInfo.FirstOrDefault()?.IP;
                            _manualReset.Set();
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors, including the one from a closed socket, are logged and the loop
                        // condition decides whether to continue.
                        Logger.WriteLineError($"Receive UDP Error:{e}");
                    }
                }
            }, _tokenSource.Token);
        }
    }
}
