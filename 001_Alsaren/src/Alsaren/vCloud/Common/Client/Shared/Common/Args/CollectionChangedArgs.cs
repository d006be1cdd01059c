/*
 * Carries the items removed from and added to a collection as event data, putting an empty list in
 * place of either null argument so handlers can enumerate both.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Common.Args
{
    public class CollectionChangedArgs<T> : EventArgs
    {
        public IEnumerable<T> RemovedItems { get; }
        public IEnumerable<T> AddedItems { get; }

        public CollectionChangedArgs(IEnumerable<T> removed, IEnumerable<T> added)
        {
            RemovedItems = removed ?? new List<T>();
            AddedItems = added ?? new List<T>();
        }
    }
}
