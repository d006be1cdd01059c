/*
 * Network status values with display resource keys, plus a contract exposing a read-only list of
 * network interfaces and an event raised when that list changes.
 */
using System;
using Alsaren.Infrastructure;
using System.ComponentModel;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Services.SystemServices.ManagedNetwork
{
    public enum OperationStatus
    {
        /// <summary>
        /// Only the first four statuses carry Description keys; Busy and Discovered have none, so
        /// they have no display text.
        /// </summary>
        [Description("NetStatus_Connecting")]
        Connecting,
        [Description("NetStatus_Connected")]
        Connected,
        [Description("NetStatus_Disconnecting")]
        Disconnecting,
        [Description("NetStatus_Disconnected")]
        Disconnected,
        Busy,
        Discovered
    }

    public interface INetworkManager
    {
        IReadableList<NetworkInterfaceInfo> NetworkInterfaceInfos { get; }
        event EventHandler<CollectionChangedArgs<NetworkInterfaceInfo>> NetworkInterfaceInfoListChanged;
    }
}
