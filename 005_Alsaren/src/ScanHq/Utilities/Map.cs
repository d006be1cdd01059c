/*
 * Dictionary wrapper that raises NotifyChanged after each Add, Remove, Clear or indexer write, and
 * can batch those raises. While a NotifyLock is alive, raises are suppressed, and one raise
 * follows when the last lock is disposed. Keys implementing IComparable<TKey> are stored in a
 * SortedDictionary, others in a Dictionary. Reading a missing key through either indexer inserts
 * an entry instead of throwing. CopyFrom, CopyTo, DeepCopy and Swap rebuild one map from another,
 * and PushBack deep-copies keys and values implementing IDeepCopy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Utilities;

namespace Alsaren.ScanHq.Utilities
{
    [Obfuscation(Exclude = true)]
    public class Map<TKey, TValue> : IDictionary<TKey, TValue>, ICollection, IReadOnlyMap<TKey, TValue>, IEquatable<Map<TKey, TValue>>, INotify, IDeepCopy<Map<TKey, TValue>>
    {
        /// <summary>
        /// Supplies values for missing keys read through the indexers; it is null unless the Func
        /// constructor is used.
        /// </summary>
        private readonly Func<TValue> _valueGenerator;

        /// <summary>
        /// Chosen by InitImpl in every constructor, and all members forward to it.
        /// </summary>
        private IDictionary<TKey, TValue> _impl;

        public int        Count
        {
            get { return _impl.Count; }
        }

        public bool       IsReadOnly
        {
            get { return false; }
        }

        public bool       IsSynchronized
        {
            get { return ((ICollection)_impl).IsSynchronized; }
        }

        public ICollection<TKey>  Keys
        {
            get { return _impl.Keys; }
        }

        public object     SyncRoot
        {
            get { return ((ICollection)_impl).SyncRoot; }
        }

        public TValue this[TKey key]
        {
            // A missing key is not an error here: RobustSetValue stores a value and returns it.
            // For example, a Map<string, List<int>> built with () => new List<int>() yields and
            // keeps a fresh empty list. This insertion raises no NotifyChanged.
            get
            {
                TValue value;
                if (!TryGetValue(key, out value))
                {
                    RobustSetValue(key, ref value);
                }
                return value;
            }

            set
            {
                // if there are exception... Let it go.
                _impl[key] = value;
                // Raised even when the stored value is unchanged.
                RaiseNotifyChanged();
            }
        }

        public ICollection<TValue> Values
        {
            get { return _impl.Values; }
        }

        /// <summary>
        /// Copies entries as they are, without deep copy and without the source's value generator
        /// or handlers.
        /// </summary>
        public Map(Map<TKey, TValue> dictionary)
        {
            InitImpl();

            foreach (KeyValuePair<TKey, TValue> kvp in dictionary)
            {
                _impl.Add(kvp);
            }
        }

        public Map(Func<TValue> valueGenerator)
            : this()
        {
            _valueGenerator = valueGenerator;
        }

        /// <summary>
        /// Capacity not take effect in this type
        /// </summary>
        public Map(int capacity)
        {
            InitImpl();
        }
        
        public Map()
        {
            InitImpl();
        }

        public void Add(TKey key, TValue value)
        {
            _impl.Add(key, value);
            RaiseNotifyChanged();
        }

        public void Clear()
        {
            _impl.Clear();
            RaiseNotifyChanged();
        }

        public bool ContainsKey(TKey key)
        {
            return _impl.ContainsKey(key);
        }

        public bool CopyFrom(Map<TKey,TValue> source)
        {
            // Copying a map onto itself is refused and returns false, because Clear would first
            // empty the source.
            if (source != null && this != source)
            {
                // The lock turns the Clear and every PushBack into a single NotifyChanged when the
                // block ends.
                using (Lock())
                {
                    Clear();

                    foreach (var item in source)
                    {
                        PushBack(item.Key, item.Value);
                    }
                    return true;
                }
            }
            return false;
        }

        public void CopyTo(Map<TKey, TValue> dest)
        {
            if (dest != null)
            {
                if (this != dest)
                {
                    // Unlike CopyFrom, dest raises NotifyChanged for the Clear and once per entry,
                    // and a null dest throws instead of returning false.
                    dest.Clear();

                    foreach (var item in this)
                    {
                        dest.PushBack(item.Key, item.Value);
                    }
                }
            }
            else
            {
                throw new NullReferenceException("dest is null reference!");
            }
        }

        public Map<TKey, TValue> DeepCopy()
        {
            // That constructor ignores the capacity, and the copy gets no value generator and no
            // handlers.
            Map<TKey, TValue> dest = new Map<TKey, TValue>(this.Count);
            foreach (var item in this)
            {
                dest.PushBack(item.Key, item.Value);
            }
            return dest;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            return Equals((Map<TKey, TValue>)obj);
        }

        public bool Equals(Map<TKey, TValue> other)
        {
            if (other == null) return false;
            if (this.Count != other.Count) return false;

            // Both maps are locked and entries are matched by key, so equal contents in a different
            // order compare equal.
            lock (this.SyncRoot)
            {
                lock (other.SyncRoot)
                {
                    try
                    {
                        ICollection<KeyValuePair<TKey, TValue>> coll0 = this._impl;
                        IDictionary<TKey, TValue> coll1 = other._impl;
                        KeyValuePair<TKey, TValue>[] itm0 = new KeyValuePair<TKey, TValue>[this.Count];
                        KeyValuePair<TKey, TValue>[] itm1 = new KeyValuePair<TKey, TValue>[this.Count];
                        coll0.CopyTo(itm0, 0);
                        coll1.CopyTo(itm1, 0);

                        for (int idx = 0; idx < Count; idx++)
                        {
                            // Each entry is looked up by key in the other map and values are
                            // compared with the default comparer, which accepts null.
                            TValue otherValue;
                            if (coll1.TryGetValue(itm0[idx].Key, out otherValue) && EqualityComparer<TValue>.Default.Equals(itm0[idx].Value, otherValue))
                                continue;
                            return false;
                        }
                    }
                    catch
                    {
                        // Any exception while copying or comparing is reported as not equal.
                        return false;
                    }
                }
            }
            return true;
        }

        public KeyValuePair<TKey, TValue> First()
        {
            // For a SortedDictionary this is the smallest key; for a Dictionary it follows
            // enumeration order. Throws on an empty map.
            return _impl.First();
        }

        #region INotify

        /// <summary>
        /// Depth of live NotifyLock instances; RaiseNotifyChanged does nothing while it is above
        /// zero.
        /// </summary>
        private int                   _notifyLevel;

        public event EventHandler     NotifyChanged;

        internal class NotifyLock: IDisposable
        {
            private readonly Map<TKey, TValue> _owner;

            internal NotifyLock(Map<TKey, TValue> owner)
            {
                _owner = owner;
                // Nested locks stack: with two locks alive the level is 2, and only the Dispose
                // that brings it back to 0 raises, once, whether or not anything changed.
                _owner._notifyLevel ++;
            }

            public void          Dispose()
            {
                _owner._notifyLevel --;
                if (_owner._notifyLevel == 0)
                {
                    _owner.RaiseNotifyChanged();
                }
            }
        }
        #endregion

        void   ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_impl).CopyTo(array, index);
        }

        IEnumerator               IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)_impl).GetEnumerator();
        }


        private void InitImpl()
        {
            // String or int keys implement IComparable of themselves and give sorted iteration; a
            // key type without it falls back to hash order.
            if (typeof(IComparable<TKey>).IsAssignableFrom(typeof(TKey)))
                _impl = new SortedDictionary<TKey, TValue>();
            else
                _impl = new Dictionary<TKey, TValue>();
        }

        private NotifyLock Lock()
        {
            return new NotifyLock(this);
        }

        public void PushBack(TKey key, TValue newItem)
        {
            var oldKey = key;
            var oldValue = newItem;
            // Keys and values implementing IDeepCopy are copied with their own DeepCopy before
            // insertion. Other reference objects are inserted as the same instances.
            var newKey = oldKey as IDeepCopy<TKey>;
            if (newKey != null) oldKey = newKey.DeepCopy();
            var newValue = oldValue as IDeepCopy<TValue>;
            if (newValue != null) oldValue = newValue.DeepCopy();
            // Add throws on a duplicate key; CopyFrom and CopyTo avoid this by clearing the target
            // first.
            Add(oldKey, oldValue);
        }

        private void RaiseNotifyChanged()
        {
            if (_notifyLevel > 0) return;
            NotifyChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool Remove(TKey key)
        {
            var ret = _impl.Remove(key);
            RaiseNotifyChanged();
            return ret;
        }

        protected void RobustSetValue(TKey key, ref TValue value)
        {
            // Value types keep the default(TValue) left by the failed TryGetValue, for example 0
            // for int. Reference types get the generator's value, or null with an error logged
            // when there is no generator.
            if (!typeof(TValue).IsValueType)
            {
                if (_valueGenerator == null)
                {
                    Logger.WriteLineError("Access map<{0},{1}> with not existing key.",
                        typeof(TKey).Name, typeof(TValue).Name);
                }
                else
                {
                    value = _valueGenerator();
                }
            }
            _impl[key] = value;
        }

        public void Swap(Map<TKey, TValue> other)
        {
            // A copy of other is taken first, because other is cleared before this map's entries
            // move into it.
            var tmp = new Map<TKey, TValue>(other);
            // backup other

            using (var otherLock = other.Lock())
            {
                other.Clear();

                foreach (var kvp in this)
                {
                    other.Add(kvp.Key, kvp.Value);
                }
            }

            using (var ownLock = Lock())
            {
                Clear();

                foreach (var kvp in tmp)
                {
                    Add(kvp.Key, kvp.Value);
                }
            }          
        }
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _impl.TryGetValue(key, out value);
        }

        /// <summary>
        /// Behaves like the public indexer but also logs every missing key.
        /// </summary>
        TValue IReadOnlyMap<TKey, TValue>.this[TKey key]
        {
            get
            {
                TValue value;
                if (!TryGetValue(key, out value))
                {
                    Logger.WriteLineError("IReadOnlyMap.Item[{0}] does not exist", key);
                    RobustSetValue(key, ref value);
                }
                return value;
            }
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _impl.GetEnumerator();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            // Matches key and value together, unlike Remove below, which drops the key whatever
            // its value.
            return _impl.Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            _impl.CopyTo(array,arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return Remove(item.Key);
        }
    }
}
