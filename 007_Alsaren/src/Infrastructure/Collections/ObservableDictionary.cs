using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Represent key/value pairs that can be accessed by key.
    /// Provide notifications when items get added, removed, or when the whole list is refreshed.
    /// </summary>
    /// <typeparam name="TKey">The type of the keys in the dictionary.</typeparam>
    /// <typeparam name="TValue">The type of the values in the dictionary.</typeparam>
    public class ObservableDictionary<TKey, TValue> : NotificationObject, IDictionary<TKey, TValue>, INotifyCollectionChanged
    {
        /// <summary>
        /// "Item[]" is the property name WPF bindings watch for indexer changes.
        /// </summary>
        const string CountProperty = "Count";
        const string IndexerProperty = "Item[]";

        private readonly Dictionary<TKey, TValue> _dictionary;

        private IDictionary<TKey, TValue> Dictionary { get { return _dictionary; } }
        /// <summary>
        /// Gets an <see cref="T:ICollection{TKey}"/> containing the keys of the <see cref="T:IDictionary{String,INamedObject}"/>.
        /// </summary>
        public ICollection<TKey> Keys { get { return _dictionary.Keys; } }
        /// <summary>
        /// Gets an <see cref="T:ICollection{TValue}"/> containing the values in the <see cref="T:IDictionary{String,INamedObject}"/>.
        /// </summary>
        public ICollection<TValue> Values { get { return _dictionary.Values; } }

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get or set.</param>
        /// <returns>The value of the key/value pair at the specified index.</returns>
        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            // Setting through the indexer replaces an existing key, unlike Add, which throws on a
            // duplicate.
            set { Insert(key, value, false); }
        }

        /// <summary>
        /// Gets the number of key/value pairs contained in the <see cref="ObservableDictionary{TKey, TValue}"/>.
        /// </summary>
        public int Count { get { return _dictionary.Count; } }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableDictionary{TKey, TValue}"/> class.
        /// </summary>
        public ObservableDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Adds the specified key and value to the dictionary.
        /// </summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add.</param>
        public void Add(TKey key, TValue value)
        {
            Insert(key, value, true);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Insert(item.Key, item.Value, true);
        }

        /// <summary>
        /// Inserts into the dictionary with the given key and value.
        /// </summary>
        /// <param name="key">The key to insert or replace into the dictionary.</param>
        /// <param name="value">The value to insert or replace into the dictionary.</param>
        /// <param name="add">true if the key/value pairs can not be modified.</param>
        /// <exception cref="ArgumentNullException">key is null.</exception>
        /// <exception cref="ArgumentException">
        ///     <paramref name="add"/> is true and an element with the same key already exists in the dictionary.
        /// </exception>
        private void Insert(TKey key, TValue value, bool add)
        {
            // object.Equals allows value-type keys without boxing issues and rejects null before
            // the lookup.
            if (object.Equals(key, null))
            {
                throw new ArgumentNullException("key");
            }

            TValue result;
            if (_dictionary.TryGetValue(key, out result))
            {
                if (add)
                {
                    throw new ArgumentException("An item with the same key has already been added.");
                }

                // Setting an equal value returns early, so no notification is raised.
                if (object.Equals(result, value))
                {
                    return;
                }

                // The index is the key's position in the current enumeration order; it is read
                // before the write.
                var keys = Keys.ToList();
                var index = keys.IndexOf(key);

                _dictionary[key] = value;
                NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                    new KeyValuePair<TKey, TValue>(key, value),
                    new KeyValuePair<TKey, TValue>(key, result),
                    index);
                // Count is not raised for a replace because the number of pairs is unchanged.
                RaisePropertyChanged(IndexerProperty);
                OnCollectionChanged(args);
            }
            else
            {
                _dictionary[key] = value;
                NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                    new KeyValuePair<TKey, TValue>(key, value), Keys.ToList().IndexOf(key));
                RaisePropertyChanged(CountProperty);
                RaisePropertyChanged(IndexerProperty);
                OnCollectionChanged(args);
            }
        }

        /// <summary>
        /// Removes all keys and values from the <see cref="ObservableDictionary{TKey,TValue}"/>.
        /// </summary>
        public void Clear()
        {
            // Clearing an empty dictionary raises nothing; otherwise one Reset is raised instead
            // of one Remove per pair.
            if (_dictionary.Count > 0)
            {
                _dictionary.Clear();
                RaisePropertyChanged(CountProperty);
                RaisePropertyChanged(IndexerProperty);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Removes the value from the <see cref="ObservableDictionary{TKey,TValue}"/> that has the specifed key.
        /// </summary>
        /// <param name="key">The key of the value to remove.</param>
        /// <returns>true if the value with the specified key was sucessfully removed; false if the key does not exist in the dictionary.</returns>
        public bool Remove(TKey key)
        {
            if (object.Equals(key, null))
            {
                throw new ArgumentNullException("key");
            }

            TValue value;
            // The value is read before removal so the Remove notification can carry the old pair.
            _dictionary.TryGetValue(key, out value);

            var index = Keys.ToList().IndexOf(key);
            bool removed = _dictionary.Remove(key);
            if (removed)
            {
                RaisePropertyChanged(CountProperty);
                RaisePropertyChanged(IndexerProperty);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                                                         new KeyValuePair<TKey, TValue>(key, value), index));
            }
            return removed;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="value">When this method returns, contains the value associated with the specifed key, if the key is found; otherwise, the default value for the type of the <paramref name="value"/> paramter. This parameter is passed uninitialized.</param>
        /// <returns>true if the object that implements dictionary contains an element with the specified key.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Determines whether a value is contained in the <see cref="ObservableDictionary{TKey,TValue}"/> by the specifed key.
        /// </summary>
        /// <param name="key">The key to locate in the dictionary.</param>
        /// <returns>true if key is present; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException">key is null.</exception>
        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Determines whether a key/value pair is contained in the <see cref="ObservableDictionary{TKey,TValue}"/>.
        /// </summary>
        /// <param name="item">The key/value pair to locate in the dictionary.</param>
        /// <returns>true if the key/value pair is present; otherwise, false.</returns>
        /// <exception cref="ArgumentNullException">item is null.</exception>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            Dictionary.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the dictionary.
        /// </summary>
        /// <returns>An enumerator of the key/value pairs of the dictionary.</returns>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }
        }
    }
}
