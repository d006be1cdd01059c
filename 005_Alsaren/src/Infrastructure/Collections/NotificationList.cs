/*
 * Wraps a List<T> and reports each add, insert, remove, replace and clear to one optional callback
 * as lists of removed and added items. Each of these members funnels into the virtual
 * OnCollectionChanged. That method either calls the callback at once or, while
 * LockOnCollectionChanged is held, queues the args in a CollectionChangedLocker. Disposing the
 * outermost lock merges the queue into a single notification. Sort, Reverse and TrimExcess change
 * the list without any notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Collections
{
    [Serializable]
    public class NotificationList<T> : IList<T>, IReadableList<T>
    {
        /// <summary>
        /// These fields are not serialized, so a deserialized list has no callback and reports
        /// nothing.
        /// </summary>
        [NonSerialized]
        private readonly CollectionChangedEventHandler<T> _collectionChangedCallback;

        [NonSerialized]
        private CollectionChangedLocker _locker;

        protected const int DefaultCapacity = 4;

        public int Count
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// One instance is shared by nested LockOnCollectionChanged calls. Counter counts the
        /// outstanding holders, and only the Dispose that brings it to zero flushes Args.
        /// </summary>
        public class CollectionChangedLocker : IDisposable
        {
            NotificationList<T> _owner;

            public List<CollectionChangedArgs<T>> Args { get; private set; }

            public int Counter { get; set; }

            public CollectionChangedLocker(NotificationList<T> owner)
            {
                if (owner == null)
                    throw new ArgumentNullException("owner");
                _owner = owner;
                this.Args = new List<CollectionChangedArgs<T>>();
                // Counter starts at 0, so the first holder makes it 1.
                this.Counter++;
            }

            public void Dispose()
            {
                this.Counter--;
                // With two nested locks, the first Dispose takes Counter from 2 to 1 and returns;
                // the second takes it to 0 and flushes.
                if (this.Counter > 0 )
                    return;
                if (_owner._collectionChangedCallback != null && Args.Count > 0)
                {
                    var added = new List<T>();
                    var removed = new List<T>();
                    foreach (var arg in Args)
                    {
                        if (arg.AddedItems != null)
                            added.AddRange(arg.AddedItems);
                        if (arg.RemovedItems != null)
                            removed.AddRange(arg.RemovedItems);
                    }
                    // Items both added and removed within the batch cancel out. For example, add
                    // A, then remove A, then add B reports only B as added. The results also collapse
                    // duplicates.
                    var realAdded = added.ToList();
                    var realRemoved = new List<T>();
                    // Each removal cancels one matching occurrence among the additions, regardless
                    // of order. Removing A and adding it back therefore also yields no event.
                    // Replacing X with Y through the indexer reports X removed and Y added.
                    foreach (var item in removed)
                    {
                        if (!realAdded.Remove(item))
                            realRemoved.Add(item);
                    }
                    // Duplicates collapse only after cancelling, so adding A twice and removing it
                    // once still reports A added once.
                    realAdded = realAdded.Distinct().ToList();
                    realRemoved = realRemoved.Distinct().ToList();
                    // No callback runs when everything cancelled out.
                    if (realAdded.Count > 0 || realRemoved.Count > 0)
                    {
                        _owner._collectionChangedCallback(_owner, new CollectionChangedArgs<T>(realRemoved, realAdded));
                    }
                }

                Args.Clear();
                if (_owner != null)
                {
                    // Clearing the owner's reference lets the next LockOnCollectionChanged start a
                    // fresh locker.
                    _owner._locker = null;
                    _owner = null;
                }
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Subclasses read this list directly; writing to it bypasses OnCollectionChanged.
        /// </summary>
        protected List<T> Items { get; private set; }

        T IList<T>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }

        public T this[int index]
        {
            get
            {
                return this.Items[index];
            }
            set
            {
                // A negative index is not checked here; reading Items[index] on the next line
                // throws the List's own ArgumentOutOfRangeException.
                if (index >= this.Count)
                    throw new ArgumentOutOfRangeException("index", string.Format("index out of range[0-{0}]", this.Count));
                // Assigning an equal value raises nothing. Otherwise the change is reported as the
                // old item removed and the new one added.
                if (!Object.Equals(this.Items[index], value))
                {
                    var removed = this.Items[index];
                    this.Items[index] = value;
                    this.OnCollectionChanged(new[] { removed }, new[] { value });
                }
            }
        }

        public NotificationList(CollectionChangedEventHandler<T> collectionChangedCallback = null, int capacity = DefaultCapacity)
        {
            // Capacity only presizes the inner list.
            if (capacity < 0)
                throw new ArgumentOutOfRangeException("capacity", "capcity less than zero");
            _collectionChangedCallback = collectionChangedCallback;
            Items = new List<T>(capacity);
        }

        public NotificationList(IEnumerable<T> collection, CollectionChangedEventHandler<T> collectionChangedCallback = null)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");
            // The source is copied into a new inner list.
            this.Items = new List<T>(collection);
            // The callback must be stored before the next line so that the initial items are
            // reported.
            _collectionChangedCallback = collectionChangedCallback;
            // Passes the internal list itself as the added items, even when it is empty. For
            // NamedList this call is what fills the name map.
            this.OnCollectionChanged(null, this.Items);
        }

        public void Add(T item)
        {
            Items.Add(item);
            OnCollectionChanged(null, new[] { item });
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // Appends by inserting at position Count.
            this.InsertRange(this.Count, collection);
        }

        public void Clear()
        {
            if (Items.Count > 0)
            {
                // Takes a snapshot first, so the removed list still holds the items after Clear.
                var removed = Items.ToList();
                Items.Clear();
                OnCollectionChanged(removed, null);
            }
        }

        public bool Contains(T item)
        {
            return Items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Items.CopyTo(array, arrayIndex);
        }

        public bool Exists(Predicate<T> match)
        {
            return Items.Exists(match);
        }

        public T Find(Predicate<T> match)
        {
            return Items.Find(match);
        }

        public IEnumerable<T> FindAll(Predicate<T> match)
        {
            return Items.FindAll(match);
        }

        public int FindIndex(Predicate<T> match)
        {
            return Items.FindIndex(match);
        }

        public int FindIndex(int startIndex, int count, Predicate<T> match)
        {
            return Items.FindIndex(startIndex, count, match);
        }

        public void ForEach(Action<T> action)
        {
            Items.ForEach(action);
        }

        public int IndexOf(T item)
        {
            return Items.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            Items.Insert(index, item);
            OnCollectionChanged(null, new[] { item });
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            // Materializes the sequence once, so a lazy source is enumerated only once and the
            // same items are both inserted and reported.
            var list = collection.ToList();
            Items.InsertRange(index, list);
            OnCollectionChanged(null, list);
        }

        public bool Remove(T item)
        {
            // Removes the first equal occurrence and notifies only when one was found.
            bool result = Items.Remove(item);
            if (result)
            {
                OnCollectionChanged(new[] { item }, null);
            }
            return result;
        }

        public void RemoveAt(int index)
        {
            // Validates before reading, so a bad index raises no notification.
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException();
            var removed = this[index];
            Items.RemoveAt(index);
            OnCollectionChanged(new[] { removed }, null);
        }

        /// <summary>
        /// Reordering raises nothing; NamedList's map stays valid because it is keyed by name, not
        /// by position.
        /// </summary>
        public void Reverse()
        {
            Items.Reverse();
        }

        public void Reverse(int index, int count)
        {
            Items.Reverse(index, count);
        }

        public void Sort()
        {
            Items.Sort();
        }

        public void Sort(IComparer<T> comparer)
        {
            Items.Sort(comparer);
        }

        public void Sort(Comparison<T> comparison)
        {
            Items.Sort(comparison);
        }

        public void Sort(int index, int count, IComparer<T> comparer)
        {
            Items.Sort(index, count, comparer);
        }

        public T[] ToArray()
        {
            return Items.ToArray();
        }

        public void TrimExcess()
        {
            Items.TrimExcess();
        }

        /// <summary>
        /// This is the hook that subclasses override; an override that skips the base call stops
        /// all callbacks.
        /// </summary>
        protected virtual void OnCollectionChanged(IList<T> removed, IList<T> added)
        {
            var args = new CollectionChangedArgs<T>(removed, added);
            if (_collectionChangedCallback != null)
            {
                // While a lock is held, args are queued even when they are empty, and merged on
                // the final Dispose.
                if (_locker != null)
                {
                    _locker.Args.Add(args);
                }
                else
                {
                    _collectionChangedCallback(this, args);
                }
            }
        }

        /// <summary>
        /// Nested calls return the same locker and increment Counter, so every call needs its own
        /// Dispose before the queue flushes.
        /// </summary>
        public IDisposable LockOnCollectionChanged()
        {
            if (_locker != null)
                _locker.Counter++;
            else
                _locker = new CollectionChangedLocker(this);

            return _locker;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public bool IsEmpty
        {
            get { return this.Count == 0; }
        }

        T IReadableList<T>.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }
}
