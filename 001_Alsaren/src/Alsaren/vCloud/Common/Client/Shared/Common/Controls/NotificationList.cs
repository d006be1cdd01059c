/*
 * Wraps a List<T> so that each add, insert, remove, clear or replacement reports the removed and
 * added items to one callback given at construction, as a CollectionChangedArgs.
 * LockOnCollectionChanged returns a shared IDisposable locker; while it is open, changes are
 * queued in it instead of reported, and disposing the outermost lock sends one combined report
 * holding only the net difference. A CallBackFeature mask, chosen at construction, strips the
 * removed or added side from every report before it is sent or queued. Reordering, searching and
 * copying go straight to the inner list and report nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alsaren.vCloud.Common.Client.Shared.Common.Args;

/*
 * 说明：.NET版本不断进步到.Net Framework 4.0/4.5，ObservableCollection也不只单单在数据同步到UI中使用，
 * 在Rich Internet Application(富互联网程序)中可以在各种Model之间对数据进行同步与异步处理。但
 * 现有的ObservableCollection有几点不足：
 * 1.对批量操作的支持不足（例如:UI界面批量删除，会引发N次单个项的删除通知）
 * 2.对于性能而言，批量操作的性能完全代表了程序对集合类处理的性能表现
 * 3.现有的ObservableCollection无法进行冻结，排序的操作
 * 本类型对ObservableCollection进行了重构，实现解决以上的问题，及添加了批量更新锁定的机制，功能类型与INotifyCollectionChanged 
 */

namespace Alsaren.vCloud.Common.Client.Shared.Common.Controls
{
    /// <summary>
    ///     与ObservableCollection进行功能一致性，批量更新功能
    /// </summary>
    public class NotificationList<T> : IList<T>, INotificationList<T>
    {
        /// <summary>
        /// The backing list; every mutation changes it first and then calls OnCollectionChanged.
        /// </summary>
        protected List<T> Items { get; private set; }

        /// <summary>
        /// May be null; then no change is reported or queued, even while a lock is open.
        /// </summary>
        private readonly CollectionChangedEventHandler<T> _collectionChangedCallback;
        /// <summary>
        /// Non-null only while at least one lock from LockOnCollectionChanged is undisposed; all
        /// nested locks share this one object.
        /// </summary>
        private CollectionChangedLocker _locker;
        /// <summary>
        /// By default both sides are reported; only the constructor taking a CallBackFeature
        /// changes this.
        /// </summary>
        private readonly CallBackFeature _callBackFeature = CallBackFeature.AddedItems | CallBackFeature.RemovedItems;
        protected const int DefaultCapacity = 4;

        public int Count => Items.Count;

        bool ICollection<T>.IsReadOnly => true;

        T IList<T>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = value; }
        }

        public T this[int index]
        {
            get { return Items[index]; }
            set
            {
                // When the new value Equals the old one, nothing changes and nothing is reported;
                // otherwise the old item is reported as removed and the new one as added, in a
                // single call.
                if (index >= Count)
                    throw new ArgumentOutOfRangeException("index", string.Format("index out of range[0-{0}]", Count));

                if (!Equals(Items[index], value))
                {
                    var oldItem = Items[index];
                    Items[index] = value;
                    OnCollectionChanged(new[] {oldItem}, new[] {value});
                }
            }
        }

        public bool IsEmpty => Count == 0;

        T INotificationList<T>.this[int index]
        {
            get { return this[index]; }
        }

        /// <summary>
        /// A capacity of zero is allowed; a negative one throws before any field is set.
        /// </summary>
        public NotificationList(CollectionChangedEventHandler<T> collectionChangedCallback = null,
            int capacity = DefaultCapacity)
        {
            if (capacity < 0)
                throw new ArgumentOutOfRangeException("capacity", "capcity less than zero");

            _collectionChangedCallback = collectionChangedCallback;
            Items = new List<T>(capacity);
        }

        /// <summary>
        /// The callback hears only the kinds of change callBackFeature names.
        /// </summary>
        public NotificationList(CollectionChangedEventHandler<T> collectionChangedCallback, CallBackFeature callBackFeature)
            : this(collectionChangedCallback)
        {
            _callBackFeature = callBackFeature;
        }

        public NotificationList(IEnumerable<T> collection, CollectionChangedEventHandler<T> collectionChangedCallback = null)
        {
            if (collection == null)
                throw new ArgumentNullException("collection");

            Items = new List<T>(collection);
            _collectionChangedCallback = collectionChangedCallback;
            // The initial items are reported as added, so the callback runs inside this
            // constructor, before the caller has the list back.
            OnCollectionChanged(null, Items);
        }

        #region Implements of IList<T>
        public void Add(T item)
        {
            Items.Add(item);
            OnCollectionChanged(null, new[] {item});
        }

        public void AddRange(IEnumerable<T> collection)
        {
            // Appending is an insert at Count, so the whole batch arrives as one report rather
            // than one per item.
            InsertRange(Count, collection);
        }

        public void Clear()
        {
            if (Items.Count > 0)
            {
                // The items are copied before clearing, since the report needs them; an empty list
                // reports nothing.
                var oldItems = Items.ToList();
                Items.Clear();
                OnCollectionChanged(oldItems, null);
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
            OnCollectionChanged(null, new[] {item});
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            // The input is read once into a list so the items inserted and the items reported are
            // the same, even for a lazy sequence; a null collection throws here.
            var newItems = collection.ToList();
            Items.InsertRange(index, newItems);
            OnCollectionChanged(null, newItems);
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed; a miss raises nothing and returns false.
            bool removed = Items.Remove(item);

            if (removed)
            {
                OnCollectionChanged(new[] {item}, null);
            }

            return removed;
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException();

            var item = Items[index];
            Items.RemoveAt(index);
            OnCollectionChanged(new[] {item}, null);
        }

        /// <summary>
        /// Reordering changes no membership, so neither Reverse nor Sort raises a report.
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
        #endregion


        /// <summary>
        ///     如果Item在集合中改变，默认改变集合将抛出带有改变数据的NotificationCollectionEventArgs
        /// </summary>
        /// <param name="removed">发生移除的项集合，如果为null，表示Add或Insert</param>
        /// <param name="added">发生增加的项集合，如果为null，表示Remove</param>
        protected virtual void OnCollectionChanged(IList<T> removed, IList<T> added)
        {
            // Filtering happens before queuing. For example, with only AddedItems set, removing
            // and then re-adding A under a lock reports A as added, because the removal was never
            // recorded.
            removed = _callBackFeature.HasFlag(CallBackFeature.RemovedItems) ? removed : null;
            added = _callBackFeature.HasFlag(CallBackFeature.AddedItems) ? added : null;
            var collectionChangeArgs = new CollectionChangedArgs<T>(removed, added);
            if (_collectionChangedCallback != null)
            {
                // While a lock is open, the report is kept for the locker's Dispose instead of
                // being sent now.
                if (_locker != null)
                {
                    _locker.Args.Add(collectionChangeArgs);
                    return;
                }

                _collectionChangedCallback(this, collectionChangeArgs);
            }
        }

        /// <summary>
        ///     锁定集合事件发生
        /// </summary>
        /// <returns></returns>
        public IDisposable LockOnCollectionChanged()
        {
            // A nested call returns the same locker with its counter raised, so each returned
            // handle must be disposed once before the queued reports go out.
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

        /// <summary>
        /// Counts the open locks on one list and keeps their queued reports; Dispose sends them
        /// when the count reaches zero.
        /// </summary>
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
                // Starts at one, for the lock that creates it.
                Counter++;
            }

            public void Dispose()
            {
                Counter -= 1;

                // Inner locks only lower the count; the outermost one does the flush.
                if (Counter > 0)
                    return;

                if (_owner._collectionChangedCallback != null && Args.Count > 0)
                {
                    var totalAddedItems = new List<T>();
                    var totalRemovedItems = new List<T>();

                    foreach (var args in Args)
                    {
                        if (args.AddedItems != null)
                        {
                            totalAddedItems.AddRange(args.AddedItems);
                        }

                        if (args.RemovedItems != null)
                        {
                            totalRemovedItems.AddRange(args.RemovedItems);
                        }
                    }

                    // Except is a set difference by the item's equality, so an item both removed
                    // and added cancels out and duplicates collapse. For example, remove A, add A,
                    // add B, add B gives one report: added [B], removed empty.
                    var changedAddedItems = totalAddedItems.Except(totalRemovedItems).ToList();
                    var changedRemovedItems = totalRemovedItems.Except(totalAddedItems).ToList();

                    // If every change cancelled out, no report is sent at all.
                    if (changedAddedItems.Count > 0 || changedRemovedItems.Count > 0)
                    {
                        _owner._collectionChangedCallback(_owner,
                            new CollectionChangedArgs<T>(changedRemovedItems, changedAddedItems));
                    }
                }


                // Detaching from the owner lets the next LockOnCollectionChanged start a fresh
                // locker with a count of one.
                Args.Clear();
                _owner._locker = null;
                _owner = null;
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
    }
}
