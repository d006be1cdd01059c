using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// A simple <see cref="IDictionary"/> support <see cref="INamedObject"/>.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys in the <see cref="NotifyDictionary{TKey,TValue}"/>.</typeparam>
    /// <typeparam name="TValue">The type of the values in the <see cref="NotifyDictionary{TKey,TValue}"/>.</typeparam>
    public class NotifyDictionary<TKey, TValue> : IReadableDictionary<TKey, TValue>, INamedList<TKey, TValue>
        where TValue : class, INamedObject<TKey>
    {
        private readonly Dictionary<TKey, TValue> _dictionary;
        private readonly DictionaryChangedEventHandler<TKey, TValue> _collectionChangedCallback;
        private DictionaryChangedLocker _locker;

        /// <summary>
        /// Gets the underlaying <see cref="IDictionary{TKey,TValue}"/>.
        /// </summary>
        private IDictionary<TKey, TValue> Dictionary { get { return _dictionary; } }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get or set.</param>
        /// <returns>The value of the key/value pair at the specified index.</returns>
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
            // Assigning an existing key replaces it and reports Replaced; it does not throw.
            set { Insert(key, value); }
        }

        /// <summary>
        /// Gets the number of key/value pairs contained in the <see cref="NotifyDictionary{TKey,TValue}"/>.
        /// </summary>
        public int Count { get { return _dictionary.Count; } }

        /// <summary>
        /// Gets an <see cref="ICollection{TKey}"/> containing the keys of the <see cref="IDictionary{String,INamedObject}"/>.
        /// </summary>
        public ICollection<TKey> Keys { get { return _dictionary.Keys; } }

        /// <summary>
        /// Gets an <see cref="ICollection{TValue}"/> containing the values in the <see cref="IDictionary{String,INamedObject}"/>.
        /// </summary>
        public ICollection<TValue> Values { get { return _dictionary.Values; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotifyDictionary{TKey,TValue}"/> class.
        /// </summary>
        /// <param name="collectionChangedCallback">Delegate of the event CollectionChanged.</param>
        public NotifyDictionary(DictionaryChangedEventHandler<TKey, TValue> collectionChangedCallback = null)
        {
            _collectionChangedCallback = collectionChangedCallback;
            _dictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// Duplicate key is not allowed.
        /// </summary>
        /// <param name="item">The value of the element to add.</param>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Insert(item.Key, item.Value);
        }

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// Duplicate key is not allowed.
        /// </summary>
        /// <param name="item">The value of the element to add.</param>
        public void Add(TValue item)
        {
            if (!object.Equals(item, null))
            {
                Insert(item.Name, item);
            }
        }

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// Duplicate key is not allowed.
        /// </summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add.</param>
        public void Add(TKey key, TValue value)
        {
            // Despite the summary, a duplicate key replaces the old value rather than throwing.
            Insert(key, value);
        }

        /// <summary>
        /// Removes the value from the <see cref="IDictionary{TKey,TValue}"/> that has the specifed key.
        /// </summary>
        /// <param name="key">The key of the value to remove.</param>
        /// <returns>true if the <see cref="IDictionary{TKey,TValue}"/> contains an element with the specified key; otherwise, false.</returns>
        public bool Remove(TKey key)
        {
            if (object.Equals(key, null))
            {
                throw new ArgumentNullException("key");
            }

            TValue value;
            if (_dictionary.TryGetValue(key, out value) && _dictionary.Remove(key))
            {
                OnDictionaryChanged(ValueChangedAction.Removed, new KeyValuePair<TKey, TValue>(key, value));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes item from the <see cref="IDictionary{TKey,TValue}"/>.
        /// </summary>
        public bool Remove(TValue item)
        {
            if (!object.Equals(item, null))
            {
                return Remove(item.Name);
            }

            return false;
        }

        /// <summary>
        /// Removes all keys and values from the <see cref="IDictionary{TKey,TValue}"/>.
        /// </summary>
        public void Clear()
        {
            if (Count > 0)
            {
                // The pairs are copied before clearing so one Removed notification can list all of
                // them.
                var removed = _dictionary.ToArray();
                _dictionary.Clear();
                OnDictionaryChanged(ValueChangedAction.Removed, removed);
            }
        }

        /// <summary>
        /// Determines whether a key/value pair is contained in the <see cref="IDictionary{TKey,TValue}"/>.
        /// </summary>
        /// <param name="item">The key/value pair to locate in the dictionary.</param>
        /// <returns>true if the key/value pair is present; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _dictionary.Contains(item);
        }

        /// <summary>
        /// Determines whether a key is contained in the <see cref="IDictionary{TKey,TValue}"/>.
        /// </summary>
        /// <param name="key">The key to locate in the dictionary.</param>
        /// <returns>true if key is present; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="value">When this method returns, contains the value associated with the specifed key, if the key is found; otherwise, the default value for the type of the <paramref name="value"/> paramter. This parameter is passed uninitialized.</param>
        /// <returns>true if the object that implements dictionary contains an element with the specified key.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            // A null key returns false here instead of throwing.
            if (object.Equals(key, null))
            {
                value = default(TValue);
                return false;
            }
            return _dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Returns the value associated with the specified key;
        /// If key is not exist, throw a <see cref="KeyNotFoundException"/>
        /// </summary>
        /// <param name="key">The key to locate in the dictionary.</param>
        /// <returns>The value associated with the specified key.</returns>
        public TValue GetItem(TKey key)
        {
            if (object.Equals(key, null))
            {
                throw new ArgumentNullException("key");
            }

            TValue value;
            if (_dictionary.TryGetValue(key, out value))
                return value;

            throw new KeyNotFoundException(String.Format("Collection not contains item with key:{0}", key));
        }

        /// <summary>
        /// Inserts into the dictionary with the given key and value.
        /// </summary>
        /// <param name="key">The key to insert or replace into the dictionary.</param>
        /// <param name="value">The value to insert or replace into the dictionary.</param>
        /// <exception cref="ArgumentNullException"><paramref name="key"/> is null.</exception>
        private void Insert(TKey key, TValue value)
        {
            if (object.Equals(key, null))
            {
                throw new ArgumentNullException("key");
            }

            TValue result;
            if (_dictionary.TryGetValue(key, out result))
            {
                // An equal value returns early, so nothing is reported.
                if (object.Equals(result, value))
                {
                    return;
                }

                _dictionary[key] = value;
                OnDictionaryChanged(new DictionaryChangedArgs<TKey, TValue>(key, ValueChangedAction.Replaced, result, value));
            }
            else
            {
                _dictionary[key] = value;
                OnDictionaryChanged(ValueChangedAction.Added, new KeyValuePair<TKey, TValue>(key, value));
            }
        }

        private void OnDictionaryChanged(DictionaryChangedArgs<TKey, TValue> args)
        {
            if (_collectionChangedCallback != null)
            {
                // While a lock is held, changes are merged into the pending args instead of being
                // sent.
                if (_locker != null)
                {
                    _locker.Args.OnUpdate(args);
                }
                else
                {
                    _collectionChangedCallback(this, args);
                }
            }
        }

        private void OnDictionaryChanged(ValueChangedAction action, params KeyValuePair<TKey, TValue>[] modifiedItems)
        {
            if (_collectionChangedCallback != null)
            {
                if (_locker != null)
                {
                    _locker.Args.OnUpdate(action, modifiedItems);
                }
                else
                {
                    _collectionChangedCallback(this, new DictionaryChangedArgs<TKey, TValue>(action, modifiedItems));
                }
            }
        }

        /// <summary>
        /// Locks nest: each call raises the counter and returns the same locker, and the callback
        /// fires once, when the outermost lock is disposed.
        /// </summary>
        public IDisposable LockOnDictionaryChanged()
        {
            if (_locker != null)
            {
                _locker.Counter++;
            }
            else
            {
                _locker = new DictionaryChangedLocker(this);
            }
            return _locker;
        }

        #region IEnumerable,IEnumerable<KeyValuePair<TKey, TValue>>,IEnumerable<TValue>

        /// <summary>
        /// Returns an enumerator that iterates through the dictionary.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> that can be used to iterate through the dictionary.</returns>
        public IEnumerator GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        /// <summary>
        /// Enumerating as IEnumerable&lt;TValue&gt; yields values only, while the public
        /// GetEnumerator yields pairs.
        /// </summary>
        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
        {
            return _dictionary.Values.GetEnumerator();
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        #endregion IEnumerable,IEnumerable<KeyValuePair<TKey, TValue>>,IEnumerable<TValue>

        private class DictionaryChangedLocker : IDisposable
        {
            private NotifyDictionary<TKey, TValue> _owner;
            public DictionaryChangedArgs<TKey, TValue> Args { get; private set; }
            public int Counter { get; set; }

            public DictionaryChangedLocker(NotifyDictionary<TKey, TValue> owner)
            {
                if (owner == null) throw new ArgumentNullException("owner");

                _owner = owner;
                Args = new DictionaryChangedArgs<TKey, TValue>();

                Counter++;
            }

            public void Dispose()
            {
                // Inner disposals only lower the counter; the last one sends the merged changes,
                // if any, and detaches the locker so the next lock starts fresh.
                Counter--;

                if (Counter > 0)
                    return;

                if (_owner._collectionChangedCallback != null && Args.IsModified)
                {
                    _owner._collectionChangedCallback(_owner, Args);
                }

                Args = null;
                _owner._locker = null;
                _owner = null;
            }
        }

        
        int INamedList<TKey, TValue>.IndexOfKey(TKey key)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike GetItem, this returns null for a null or missing key.
        /// </summary>
        TValue INamedList<TKey, TValue>.TryGetItem(TKey key)
        {
            if (object.Equals(key, null))
            {
                return null;
            }
            TValue value;
            if (_dictionary.TryGetValue(key, out value))
                return value;

            return null;
        }

        T INamedList<TKey, TValue>.GetItem<T>(TKey key)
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

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            Dictionary.CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return false; }
        }
    }

    /// <summary>
    /// A non-key dictionary based on <see cref="String"/> type.
    /// </summary>
    /// <typeparam name="TValue">The type of the values in the <see cref="NotifyDictionary{TKey,TValue}"/>.</typeparam>
    public class NotifyDictionary<TValue> : NotifyDictionary<String, TValue>, IReadableDictionary<TValue>
        where TValue : class, INamedObject<string>
    {
        public NotifyDictionary(DictionaryChangedEventHandler<string, TValue> collectionChangedCallback = null)
            : base(collectionChangedCallback)
        {
        }
    }
}
