/*
 * Client manager contract exposing an inner and an outside network adapter as NetworkInterfaceInfo
 * values, with an explicit Dispose.
 */
using vCloud.Windows.CartSystem.Network.ManagedNetwork;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.CartSystem
{
    internal interface IInternetConnectManager : IClientManager
    {
        /// <summary>
        /// 内网网卡
        /// </summary>
        NetworkInterfaceInfo InnerNetwork { get; }

        /// <summary>
        /// 外网网卡
        /// </summary>
        NetworkInterfaceInfo OutSideNetwork { get; }

        void Dispose();
    }
}
