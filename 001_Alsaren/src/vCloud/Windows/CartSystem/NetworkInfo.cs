using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace vCloud.Windows.CartSystem
{
    /// <summary>
    /// 网络数据结构
    /// </summary>
    public class NetworkInfo
    {
        /// <summary>
        /// 配置名称
        /// </summary>
        public string SettingID { get; set; }= string.Empty;
        
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; } = string.Empty;
        
        /// <summary>
        /// 状态
        /// </summary>
        public OperationalStatus OperationalStatus { get; set; } = OperationalStatus.Down;
        
        /// <summary>
        /// 速度
        /// </summary>
        public int Speed { get; set; }

        /// <summary>
        /// IP地址
        /// </summary>
        public string IP { get; set; } = "0.0.0.0";

        /// <summary>
        /// 掩码
        /// </summary>
        public string Mask { get; set; } = "0.0.0.0";

        /// <summary>
        /// MAC地址
        /// </summary>
        public string MAC { get; set; } = "00-00-00-00-00-00";

        /// <summary>
        /// 网关
        /// </summary>
        public string Gateway { get; set; } = "0.0.0.0";

        /// <summary>
        /// DHCP服务
        /// </summary>
        public string DHCPServer { get; set; } = "0.0.0.0";

        /// <summary>
        /// DNS
        /// </summary>
        public List<string> DNS { get; set; } = new List<string>();
        
        /// <summary>
        /// DHCP模式
        /// </summary>
        public bool IsDhcp { get; set; } = true;
    }
}
