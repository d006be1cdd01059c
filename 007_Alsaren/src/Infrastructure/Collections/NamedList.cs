/*
 * Keeps a list of named items that raises change notifications, plus a dictionary from each item's
 * Name to the item so keyed lookups need no scan. The dictionary changes only inside the
 * OnCollectionChanged override, which drops the names of removed items and records the names of
 * added ones before passing the change to the base class. ContainsKey, the indexer, GetItem and
 * TryGetItem read that dictionary. IndexOfKey walks the list itself to return a position.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Fixes the key type to string; both constructors forward their arguments unchanged.
    /// </summary>
    public class NamedList<TValue> : NamedList<string, TValue>, INamedList<TValue>
        where TValue : INamedObject<string>
    {
        public NamedList(CollectionChangedEventHandler<TValue> collectionChangedCallback = null, int capacity = 4)
            : base(collectionChangedCallback, capacity)
        {
        }

        public NamedList(IEnumerable<TValue> collection, CollectionChangedEventHandler<TValue> collectionChangedCallback = null)
            : base(collection, collectionChangedCallback)
        {
        }
    }

    public class NamedList<TKey, TValue> : NotificationList<TValue>, INamedList<TKey, TValue>
        where TValue : INamedObject<TKey>
    {
        /// <summary>
        /// Index by TKey
        /// </summary>
        private Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        public NamedList(CollectionChangedEventHandler<TValue> collectionChangedCallback = null, int capacity = 4)
            : base(collectionChangedCallback, capacity)
        {
        }

        /// <summary>
        /// The field initializer for the name index runs before this base call, so the index
        /// already exists if the base constructor reports the initial items through the
        /// OnCollectionChanged override.
        /// </summary>
        public NamedList(IEnumerable<TValue> collection, CollectionChangedEventHandler<TValue> collectionChangedCallback = null)
            : base(collection, collectionChangedCallback)
        {
        }

        public bool ContainsKey(TKey key)
        {
            // object.Equals is used because TKey is unconstrained; for a non-nullable value-type
            // key this test is never true.
            if (object.Equals(key, null))
            {
                throw new ArgumentNullException("key");
            }
            return _dictionary.ContainsKey(key);
        }

        public TValue this[TKey key]
        {
            get
            {
                if (object.Equals(key, null))
                {
                    throw new ArgumentNullException("key");
                }

                TValue value;
                if (!_dictionary.TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException(String.Format("Collection not contains item with key:{0}", key));
                }
                return value;
            }
        }

        /// <summary>
        /// A missing key and a failed cast to T are both logged, then rethrown with their original
        /// stack.
        /// </summary>
        public T GetItem<T>(TKey key)
            where T : TValue
        {
            try
            {
                return (T)GetItem(key);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("GetItem({0}) Failed. ex:{1}", key, ex.Message);
                throw;
            }
        }

        public int IndexOfKey(TKey key)
        {
            if (object.Equals(key, null))
            {
                throw new ArgumentNullException("key");
            }
            // Scans in list order, so when two items share a Name this returns the first one's
            // position, while the dictionary holds whichever was added last.
            for (var i = 0; i < Count; i++)
            {
                var item = Items[i];
                // Null entries are skipped rather than having Name read from them.
                if (object.Equals(item, null)) 
                {}
                else if (object.Equals(item.Name, key))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike the indexer, a null or unknown key yields default(TValue) instead of throwing.
        /// </summary>
        public TValue TryGetItem(TKey key)
        {
            if (object.Equals(key, null))
            {
                return default(TValue);
            }
            TValue value;
            if (_dictionary.TryGetValue(key, out value))
                return value;

            return default(TValue);
        }

        public TValue GetItem(TKey key)
        {
            if (!object.Equals(key, null))
            {
                TValue value;
                if (_dictionary.TryGetValue(key, out value))
                    return value;
            }

            // A null key also lands here, so this throws KeyNotFoundException where the indexer
            // would throw ArgumentNullException.
            throw new KeyNotFoundException(String.Format("Collection not contains item with key:{0}", key));
        }

        /// <summary>
        /// Called when <see cref="ObservableCollection<T>.CollectionChanged"/>.
        /// </summary>
        /// <param name="removed">The value of the IList<TValue> is <c>null</c> if there is no removed item.</param>
        /// <param name="added">The value of the IList<TValue> is <c>null</c> if there is no added item.</param>
        protected override void OnCollectionChanged(IList<TValue> removed, IList<TValue> added)
        {
            // Removals are applied before additions, so a change that removes and re-adds the same
            // Name leaves the new item indexed. If two items share a Name, removing either one
            // drops the key from the index.
            if (removed != null)
            {
                foreach (var item in removed)
                {
                    if (!object.Equals(item, null))
                    {
                        _dictionary.Remove(item.Name);
                    }
                }
            }

            if (added != null)
            {
                foreach (var item in added)
                {
                    if (!object.Equals(item, null))
                    {
                        // Assigning through the indexer overwrites an existing entry instead of
                        // throwing on a repeated Name.
                        _dictionary[item.Name] = item;
                    }
                }
            }

            base.OnCollectionChanged(removed, added);
        }
    }
}
