using System;
using System.Collections.Generic;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Community
{
    /// <summary>
    /// Base of the contacts and group managers: the cloud client and the local store they work
    /// on, and the event that reports their address collection changes.
    /// </summary>
    public abstract class AddressManagerBase<T> : ClientManager, IAddressManager<T> where T : IAddress
    {
        protected AddressManagerBase()
        {
            VCloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            LocalDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
        }

        public event EventHandler<CollectionChangedArgs<T>> AddressCollectionChanged;

        protected IvCloudClientManager VCloudClientManager { get; }

        protected ILocalDataManager LocalDataManager { get; }

        protected void OnAddressCollectionChanged(IEnumerable<T> addedItems, IEnumerable<T> removedItems)
        {
            AddressCollectionChanged?.Invoke(this, new CollectionChangedArgs<T>(removedItems, addedItems));
        }
    }
}
