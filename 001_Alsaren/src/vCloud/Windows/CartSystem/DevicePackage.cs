/*
 * Describes a device by its network interfaces, port and version, and builds its address from the
 * first listed interface only.
 */
using System.Collections.Generic;
using System.Linq;

namespace vCloud.Windows.CartSystem
{
    /// <summary>
    /// 设备报文类
    /// </summary>
    internal class DevicePackage
    {
        /// <summary>
        /// 网络列表
        /// </summary>
        public IEnumerable<NetworkInfo> NetworkInfo { get; set; }


        /// <summary>
        /// 端口号
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// URL地址
        /// </summary>
        public string Url
        {
            get
            {
                var networkInfo = NetworkInfo.FirstOrDefault();
                if (networkInfo != null)
                    return $"http://{networkInfo.IP}:{Port}";
                return string.Empty;
            }
        }

        /// <summary>
        /// ToString override method
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var networkInfo = NetworkInfo.FirstOrDefault();
            if (networkInfo != null)
                return $" {networkInfo.IP}:{Port}";
            return string.Empty;
        }
    }
}
