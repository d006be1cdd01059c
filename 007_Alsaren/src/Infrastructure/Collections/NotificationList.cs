using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Every mutating member reports its change through the callback as a removed list and an added
    /// list. Reverse and Sort reorder items in place and raise nothing.
    /// </summary>
    public class NotificationList<T> : IList<T>, IReadableList<T>
    {
        private readonly CollectionChangedEventHandler<T> _collectionChangedCallback;

        #region Properties

        protected List<T> Items { get; private set; }

        protected const int DefaultCapacity = 4;

        #endregion

        #region Ctors

        /// <summary>
        ///  create NotificationList. 
        /// default callback is null.
        /// default capacity is 4
        /// </summary>
        /// <param name="collectionChangedCallback"> CollectionChangedEventHandler callback</param>
        /// <param name="capacity"> default capacity of List</param>
        public NotificationList(CollectionChangedEventHandler<T> collectionChangedCallback = null,
            int capacity = DefaultCapacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity", "capcity less than zero");
            }
            _collectionChangedCallback = collectionChangedCallback;
            // A negative capacity is rejected above, so List<T> never sees one.
            Items = new List<T>(capacity);
        }

        /// <summary>
        /// create NotificationList from the items of a collection
        /// </summary>
        public NotificationList(IEnumerable<T> collection, CollectionChangedEventHandler<T> collectionChangedCallback = null)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            Items = new List<T>(collection);
            _collectionChangedCallback = collectionChangedCallback;
            // The callback fires at once with every initial item as added, so a handler passed
            // here runs while the constructor is still executing.
            OnCollectionChanged(null, Items);
        }
        #endregion

        #region Indexers

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// when the new value differs from the old one, CollectionChangedEventHandler will be fired.
        /// </summary>
        /// <value>
        /// The element in specified index.
        /// </value>
        /// <param name="index">index</param>
        /// <returns>element</returns>
        /// <exception cref="ArgumentOutOfRangeException">if index &gt;= Count</exception>
        public T this[int index]
        {
            get { return Items[index]; }
            set
            {
                // Only the upper bound is checked here. A negative index reaches Items[index] and
                // throws from List<T> itself.
                if (index >= Count)
                {
                    throw new ArgumentOutOfRangeException("index", string.Format("index out of range[0-{0}]", Count));
                }
                // Setting an equal value is a no-op and raises nothing. For example, assigning 5
                // over 5 fires no callback.
                if (!Equals(Items[index], value))
                {
                    var old = Items[index];
                    Items[index] = value;
                    OnCollectionChanged(new[] { old }, new[] { value });
                }
            }
        }
        #endregion

        #region IList<T> Members
        /// <summary>
        /// add item for this collection
        /// </summary>
        /// <param name="item">item to add</param>
        public void Add(T item)
        {
            Items.Add(item);
            OnCollectionChanged(null, new T[] { item });
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // Appending is an insert at Count, so the whole range is reported as one added batch.
            InsertRange(Count, collection);
        }

        /// <summary>
        /// Remove all items from collection and
        /// raise the callback with the removed items.
        /// </summary>
        public void Clear()
        {
            if (Items.Count > 0)
            {
                // The items are copied before clearing so the callback still receives what was
                // removed.
                List<T> items = Items.ToList();
                Items.Clear();
                OnCollectionChanged(items, null);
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

        /// <summary>
        /// insert item at index, and raise Added Event.
        /// if you do not want raise event, please use Items to manage it.
        /// </summary>
        /// <param name="index">0-based index</param>
        /// <param name="item">item</param>
        public void Insert(int index, T item)
        {
            Items.Insert(index, item);
            OnCollectionChanged(null, new[] { item });
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            // The input is materialised once, so a lazy sequence is enumerated only one time. The
            // same list is inserted and reported, so the two always agree.
            var items = collection.ToList();
            Items.InsertRange(index, items);
            OnCollectionChanged(null, items);
        }
        /// <summary>
        /// remove item, and raise Removed Event.
        /// if you do not want raise event, please use Items to manage it.
        /// </summary>
        /// <param name="item">item to remove</param>
        /// <returns>true if item in this list, otherwise false</returns>
        public bool Remove(T item)
        {
            var result = Items.Remove(item);
            if (result)
            {
                // Nothing is raised when the item was absent.
                OnCollectionChanged(new[] { item }, null);
            }
            return result;
        }

        /// <summary>
        /// Removes the element at the specified index.
        /// CollectionChangedEventHandler will be fired.
        /// </summary>
        /// <param name="index">0-based index</param>
        /// <exception cref="ArgumentOutOfRangeException">if index &lt; 0 or index &gt;= Count</exception>
        public void RemoveAt(int index)
        {
            if ((index < 0) ||
                (index >= Count))
            {
                throw new ArgumentOutOfRangeException();
            }
            var item = Items[index];
            Items.RemoveAt(index);
            OnCollectionChanged(new[] { item }, null);
        }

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
        #endregion

        /// <summary>
        /// Raises the collection changed callback, or queues the change while the list is locked.
        /// </summary>
        protected virtual void OnCollectionChanged(IList<T> removed, IList<T> added)
        {
            var args = new CollectionChangedArgs<T>(removed, added);
            if (_collectionChangedCallback != null)
            {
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

        private CollectionChangedLocker _locker;

        /// <summary>
        /// defers the collection changed callback
        /// until the returned instance is disposed.
        /// </summary>
        public IDisposable LockOnCollectionChanged()
        {
            if (_locker != null)
            {
                _locker.Counter++;
            }
            else
            {
                _locker = new CollectionChangedLocker(this);
            }
            return _locker;
        }

        public class CollectionChangedLocker : IDisposable
        {
            private NotificationList<T> _owner;
            public List<CollectionChangedArgs<T>> Args { get; private set; }

            public int Counter { get; set; }
            public CollectionChangedLocker(NotificationList<T> owner)
            {
                if (owner == null)
                    throw new ArgumentNullException("owner");
                _owner = owner;
                Args = new List<CollectionChangedArgs<T>>();
                Counter++;
            }

            public void Dispose()
            {

                // Each Dispose undoes one lock. The merge runs only when the count reaches zero.
                Counter--;
                if (Counter > 0)
                    return;
                if (_owner._collectionChangedCallback != null && Args.Count > 0)
                {
                    var allAdded = new List<T>();
                    var allRemoved = new List<T>();
                    foreach (var item in Args)
                    {
                        if (item.AddedItems != null)
                        {
                            allAdded.AddRange(item.AddedItems);
                        }
                        if (item.RemovedItems != null)
                        {
                            allRemoved.AddRange(item.RemovedItems);
                        }
                    }
                    // Items both added and removed inside the lock cancel out. For example, adding
                    // X and then removing X reports nothing. Copies are counted one by one, so a
                    // value added twice and removed once is reported as added once.
                    var realAdded = ExceptEach(allAdded, allRemoved);
                    var realRemoved = ExceptEach(allRemoved, allAdded);
                    if (realAdded.Count > 0 || realRemoved.Count > 0)
                    {
                        _owner._collectionChangedCallback(_owner, new CollectionChangedArgs<T>(realRemoved, realAdded));
                    }
                    
                }
                
                Args.Clear();
                // The locker is detached so the next LockOnCollectionChanged starts a fresh one.
                _owner._locker = null;
                _owner = null;
            }

            private static List<T> ExceptEach(List<T> source, List<T> other)
            {
                var remaining = new List<T>(other);
                var result = new List<T>();
                foreach (var item in source)
                {
                    if (!remaining.Remove(item))
                    {
                        result.Add(item);
                    }
                }
                return result;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        public int Count { get { return Items.Count; } }

        /// <summary>
        /// This always reports true, even though the list accepts changes through Add, Insert and
        /// the other members.
        /// </summary>
        bool ICollection<T>.IsReadOnly
        {
            get { return true; }
        }

        T IList<T>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = value; }
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        T IReadableList<T>.this[int index]
        {
            get { return this[index]; }
        }
    }
}
