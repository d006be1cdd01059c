/*
 * Keeps a list of named items that can also be looked up by name. List order and change
 * notifications come from NotificationList. NamedList<TKey,TValue> overrides OnCollectionChanged
 * so that every add, insert, remove, replace or clear also updates a private name-to-item
 * dictionary before the base reports the change. Lookups by name go through that dictionary, while
 * IndexOfKey scans the list in order. The one-parameter NamedList fixes the key type to string.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    [Serializable]
    public class NamedList<TValue>:NamedList<string,TValue>,INamedList<TValue> where TValue : INamedObject<string>
    {
        /// <summary>
        /// The argument is named so that null binds to the callback constructor rather than the
        /// collection one, which leaves the default capacity.
        /// </summary>
        public NamedList():this(collectionChangedCallback: null)
        {
            
        }

        public NamedList(CollectionChangedEventHandler<TValue> collectionChangedCallback = null, int capacity = DefaultCapacity)
            : base(collectionChangedCallback, capacity)
        { }

        public NamedList(IEnumerable<TValue> collection, CollectionChangedEventHandler<TValue> collectionChangedCallback = null)
            : base(collection, collectionChangedCallback)
        { }
    }

    [Serializable]
    public class NamedList<TKey, TValue> : NotificationList<TValue>, INamedList<TKey, TValue> where TValue : INamedObject<TKey>
    {
        /// <summary>
        /// Field initializers run before the base constructor, so this map already exists when the
        /// collection constructor's OnCollectionChanged call reaches the override below. When two
        /// items share a Name, the later one overwrites the entry: the indexer returns that one,
        /// while IndexOfKey returns the first in list order.
        /// </summary>
        private Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        public NamedList(CollectionChangedEventHandler<TValue> collectionChangedCallback = null, int capacity = DefaultCapacity)
            : base(collectionChangedCallback, capacity)
        { }

        public NamedList(IEnumerable<TValue> collection, CollectionChangedEventHandler<TValue> collectionChangedCallback = null)
            : base(collection, collectionChangedCallback)
        { }

        public bool ContainsKey(TKey key)
        {
            if (Object.Equals(key, null))
                throw new ArgumentNullException("key");
            return _dictionary.ContainsKey(key);
        }

        public TValue this[TKey key]
        {
            get
            {
                if (Object.Equals(key, null))
                    throw new ArgumentNullException("key");
                TValue val;
                if (!_dictionary.TryGetValue(key, out val))
                {
                    throw new KeyNotFoundException(String.Format("Collection not contains item with key:{0}", key));
                }
                return val;
            }
        }

        /// <summary>
        /// Logs and rethrows any failure, including a KeyNotFoundException from the lookup and an
        /// InvalidCastException when the stored item is not a T.
        /// </summary>
        public T GetItem<T>(TKey key) where T : TValue
        {
            try
            {
                return (T)this.GetItem(key);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("GetItem({0}) Failed. ex:{1}", key, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// A linear scan in list order that returns the first match, not the dictionary entry; null
        /// items are skipped.
        /// </summary>
        public int IndexOfKey(TKey key)
        {
            if (Object.Equals(key, null))
                throw new ArgumentNullException("key");
            for (int i = 0; i < this.Count; ++i)
            {
                var val = this.Items[i];
                if (!Object.Equals(val, null) && Object.Equals(val.Name, key))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// A null or missing key gives default(TValue) instead of an exception.
        /// </summary>
        public TValue TryGetItem(TKey key)
        {
            if (Object.Equals(key, null))
                return default(TValue);
            TValue val;
            if (_dictionary.TryGetValue(key, out val))
            {
                return val;
            }
            return default(TValue);
        }

        /// <summary>
        /// Unlike the indexer, a null key here ends in KeyNotFoundException rather than
        /// ArgumentNullException.
        /// </summary>
        public TValue GetItem(TKey key)
        {
            TValue val;
            if (!Object.Equals(key, null) && _dictionary.TryGetValue(key, out val))
            {
                return val;
            }
            throw new KeyNotFoundException(String.Format("Collection not contains item with key:{0}", key));
        }


        /// <summary>
        /// Removals are applied before additions. Replacing X with Y when both are named "a" then
        /// leaves Y mapped; the other order would delete Y's entry. The map is updated even without
        /// a callback and while a lock is held, because only the base defers the notification.
        /// </summary>
        protected override void OnCollectionChanged(IList<TValue> removed, IList<TValue> added)
        {
            if (removed != null)
            {
                foreach (var item in removed)
                {
                    if (!Object.Equals(item, null))
                        _dictionary.Remove(item.Name);
                }
            }

            if (added != null)
            {
                foreach (var item in added)
                {
                    if (!Object.Equals(item, null))
                    {
                        _dictionary[item.Name] = item;
                    }
                }
            }
            // Without this call no callback would run for NamedList.
            base.OnCollectionChanged(removed, added);
        }
    }
}
