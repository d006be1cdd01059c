// Written from its caller (LocalizationExtension: a "localhost" text shows as this machine's address and the local
// server's port): the machine's IPv4 address on its network.
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace vCloud.Windows.Helpers
{
    public static class LocalIpHelper
    {
        /// <summary>
        /// The first IPv4 address of this host that is not the loopback; the loopback when it has no other.
        /// </summary>
        public static string GetLocalIP()
        {
            var address = Dns.GetHostAddresses(Dns.GetHostName())
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return (address ?? IPAddress.Loopback).ToString();
        }
    }
}
