/*
 * Wraps Collection<T> so that every insert, replace, remove and clear raises Changed after the
 * list has changed, passing the removed items first and the added items second. AutoMeasureFeature
 * forwards Changed as its own result events, so Add, Remove and Clear on its result lists reach
 * the display without extra calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Carotid.CarotidMeasure.Features
{
    /// <summary>
    /// Written for the build: the results an automatic measure adds; each change, clearing too, is told
    /// with the items it removed and added.
    /// </summary>
    public class FeatureCollection<T> : Collection<T>
    {
        internal event EventHandler<CollectionChangedArgs<T>> Changed;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            // Collection<T>.Add also arrives here, at the end index, so each added item is
            // reported on its own, with no removed items.
            Changed?.Invoke(this, new CollectionChangedArgs<T>(null, new[] { item }));
        }

        protected override void SetItem(int index, T item)
        {
            var old = this[index];
            base.SetItem(index, item);
            Changed?.Invoke(this, new CollectionChangedArgs<T>(new[] { old }, new[] { item }));
        }

        protected override void RemoveItem(int index)
        {
            var old = this[index];
            base.RemoveItem(index);
            Changed?.Invoke(this, new CollectionChangedArgs<T>(new[] { old }, null));
        }

        protected override void ClearItems()
        {
            // The snapshot is taken before base.ClearItems, because the underlying list is empty
            // afterwards.
            var old = this.ToList();
            base.ClearItems();
            // Clearing an empty collection raises nothing.
            if (old.Count > 0)
            {
                Changed?.Invoke(this, new CollectionChangedArgs<T>(old, null));
            }
        }
    }
}
