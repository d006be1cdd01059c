/*
 * Carries the items removed and added by one collection change, and replaces a null list with an
 * empty one so handlers never see null.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    public class CollectionChangedArgs<T>:EventArgs
    {
        public IList<T> RemovedItems { get; private set; }

        public IList<T> AddedItems { get; private set; }
        public CollectionChangedArgs(IList<T> removed, IList<T> added)
        {
            RemovedItems = removed ?? new List<T>();
            AddedItems = added ?? new List<T>();
        }
    }
}
