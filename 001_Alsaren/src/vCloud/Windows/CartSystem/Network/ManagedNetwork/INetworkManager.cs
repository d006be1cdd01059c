/*
 * Client manager contract holding a readable list of network interface infos, raising a change
 * event that carries the affected items, and rebuilding the list on Refresh.
 */
using System;
using Alsaren.Infrastructure.Collections;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace vCloud.Windows.CartSystem.Network.ManagedNetwork
{
    public interface INetworkManager : IClientManager
    {
        IReadableList<NetworkInterfaceInfo> NetworkInterfaceInfos { get; }

        event EventHandler<CollectionChangedArgs<NetworkInterfaceInfo>> NetworkInterfaceInfoListChanged;

        void Refresh();
    }
}
