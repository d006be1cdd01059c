/*
 * Client manager for addresses of type T that raises typed collection change events.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    public interface IAddressManager<T> : IClientManager where T : IAddress
    {
        event EventHandler<CollectionChangedArgs<T>> AddressCollectionChanged;
    }
}
