/*
 * Event data for a list change; a null removed or added list becomes an empty list, so handlers
 * can iterate both without null checks.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    public class CollectionChangedArgs<T> : EventArgs
    {
        public IList<T> RemovedItems { get; private set; }

        public IList<T> AddedItems { get; private set; }

        public CollectionChangedArgs(IList<T> removed, IList<T> added)
        {
            this.RemovedItems = removed ?? new List<T>();
            this.AddedItems = added ?? new List<T>();
        }
    }
}
