/*
 * Keeps values in a Dictionary under given keys or their own names, and reports each add, replace
 * and remove to an optional callback as DictionaryChangedArgs. Writes go through the private
 * Insert or through Remove and Clear, which call OnDictionaryChanged. That method invokes the
 * callback at once or, while LockOnDictionaryChanged is held, folds the change into one pending
 * DictionaryChangedArgs through OnUpdate. Disposing the outermost lock sends that args once if
 * IsModified is true. Reads hit the dictionary directly and raise nothing. The one-parameter
 * NotifyDictionary fixes the key type to string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Alsaren.Infrastructure.Collections {
    [Serializable]
    public class NotifyDictionary<TKey, TValue> : IReadableDictionary<TKey, TValue>, IDictionary<TKey, TValue>, INamedList<TKey, TValue> where TValue : class, INamedObject<TKey> {
        /// <summary>
        /// Typed as IDictionary to reach CopyTo, which Dictionary implements only explicitly.
        /// </summary>
        private IDictionary<TKey, TValue> Dictionary { get { return _dictionary; } }

        private readonly Dictionary<TKey, TValue> _dictionary;

        /// <summary>
        /// These fields are not serialized, so after deserialization the callback is null and
        /// nothing is reported.
        /// </summary>
        [NonSerialized]
        private readonly DictionaryChangedEventHandler<TKey, TValue> _collectionChangedCallback;

        [NonSerialized]
        private DictionaryChangedLocker _locker;

        /// <summary>
        /// Nested locks share this instance; Counter counts the holders, and all changes accumulate
        /// in the single Args object.
        /// </summary>
        private class DictionaryChangedLocker : IDisposable {
            private NotifyDictionary<TKey, TValue> _owner;

            public DictionaryChangedArgs<TKey, TValue> Args { get; private set; }

            public int Counter { get; set; }

            public DictionaryChangedLocker(NotifyDictionary<TKey, TValue> owner) {
                if (owner == null)
                    throw new ArgumentNullException("owner");
                _owner = owner;
                this.Args = new DictionaryChangedArgs<TKey, TValue>();
                this.Counter++;
            }

            public void Dispose() {
                this.Counter--;
                if (this.Counter > 0)
                    return;
                // The callback runs only for the last holder, and only when the accumulated Args
                // reports IsModified.
                if (_owner._collectionChangedCallback != null && Args.IsModified) {
                    _owner._collectionChangedCallback(_owner, Args);
                }

                // Detaching both sides lets the next LockOnDictionaryChanged create a fresh locker
                // with empty Args.
                this.Args = null;
                _owner._locker = null;
                _owner = null;
            }
        }

        #region IReadableDictionary<TKey,TValue>
        /// <summary>
        /// The getter throws ArgumentNullException for a null key and KeyNotFoundException for a
        /// missing one; the setter goes through Insert, so it adds or replaces.
        /// </summary>
        public TValue this[TKey key] {
            get {
                if (Object.Equals(key, null))
                    throw new ArgumentNullException("key");
                TValue val;
                if (!_dictionary.TryGetValue(key, out val)) {
                    throw new KeyNotFoundException(String.Format("Collection not contains item with key:{0}", key));
                }
                return val;
            }
            set {
                this.Insert(key, value);
            }
        }

        /// <summary>
        /// Keys and Values are live views of the inner dictionary, not snapshots.
        /// </summary>
        public ICollection<TKey> Keys {
            get {
                return _dictionary.Keys;
            }
        }

        public ICollection<TValue> Values { get { return _dictionary.Values; } }

        public int Count { get { return _dictionary.Count; } }



        public NotifyDictionary(DictionaryChangedEventHandler<TKey, TValue> collectionChangedCallback = null) {
            _collectionChangedCallback = collectionChangedCallback;
            _dictionary = new Dictionary<TKey, TValue>();
        }
        #endregion
        #region ICollection<KeyValuePair<TKey, TValue>> & ICollection<TValue>

        #region ICollection<KeyValuePair<TKey, TValue>>
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
            this.Dictionary.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes only when both key and value match, then reports through Remove(key).
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) {
            return Contains(item) && Remove(item.Key);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// Each Add overload goes through Insert, so an existing key is replaced and reported as
        /// Replaced instead of throwing as Dictionary.Add does.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item) {
            Insert(item.Key, item.Value);
        }

        /// <summary>
        /// A null item is ignored; the key is the item's own Name.
        /// </summary>
        public void Add(TValue item) {
            if (!Object.Equals(item, null)) {
                this.Insert(item.Name, item);
            }
        }

        public void Add(TKey key, TValue value) {
            this.Insert(key, value);
        }

        public bool Remove(TKey key) {
            if (Object.Equals(key, null))
                throw new ArgumentNullException("key");
            TValue value;
            // TryGetValue runs first so that the removed value can be reported.
            if (_dictionary.TryGetValue(key, out value) && _dictionary.Remove(key)) {
                this.OnDictionaryChanged(ValueChangedAction.Removed, new KeyValuePair<TKey, TValue>(key, value));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes whatever is stored under item.Name, even a different object with that name.
        /// </summary>
        public bool Remove(TValue item) {
            if (Object.Equals(item, null))
                return false;
            return this.Remove(item.Name);
        }

        public void Clear() {
            if (this.Count > 0) {
                // Snapshots every pair, so one Removed notification lists all of them.
                var removed = _dictionary.ToArray();
                _dictionary.Clear();
                this.OnDictionaryChanged(ValueChangedAction.Removed, removed);
            }
        }


        public bool Contains(KeyValuePair<TKey, TValue> item) {
            return _dictionary.Contains(item);
        }
        #endregion


        /// <summary>
        /// Unlike TryGetValue, a null key is passed on, and Dictionary throws
        /// ArgumentNullException.
        /// </summary>
        public bool ContainsKey(TKey key) {
            return _dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value) {
            if (Object.Equals(key, null)) {
                value = default(TValue);
                return false;
            }
            return _dictionary.TryGetValue(key, out value);
        }

        public TValue GetItem(TKey key) {
            if (Object.Equals(key, null))
                throw new ArgumentNullException("key");
            TValue val;
            if (_dictionary.TryGetValue(key, out val)) {
                return val;
            }
            throw new KeyNotFoundException(String.Format("Collection not contains item with key:{0}", key));
        }

        #region Private method
        /// <summary>
        /// Starting empty: Insert("a", v1) reports Added; Insert("a", v2) reports Replaced with old
        /// v1 and new v2; Insert("a", v2) again reports nothing.
        /// </summary>
        private void Insert(TKey key, TValue value) {
            if (Object.Equals(key, null))
                throw new ArgumentNullException("key");

            TValue oldValue;
            if (_dictionary.TryGetValue(key, out oldValue)) {
                if (Object.Equals(oldValue, value))
                    return;
                _dictionary[key] = value;
                this.OnDictionaryChanged(new DictionaryChangedArgs<TKey, TValue>(key, ValueChangedAction.Replaced, oldValue, value));
            }
            else {
                _dictionary[key] = value;
                this.OnDictionaryChanged(ValueChangedAction.Added, new KeyValuePair<TKey, TValue>(key, value));
            }
        }

        /// <summary>
        /// The Replaced path uses this overload because it carries both the old and the new value.
        /// </summary>
        private void OnDictionaryChanged(DictionaryChangedArgs<TKey, TValue> args) {
            if (_collectionChangedCallback != null) {
                if (_locker != null) {
                    _locker.Args.OnUpdate(args);
                }
                else {
                    _collectionChangedCallback(this, args);
                }
            }
        }

        private void OnDictionaryChanged(ValueChangedAction action, params KeyValuePair<TKey, TValue>[] modifiedItems) {
            if (_collectionChangedCallback != null) {
                if (_locker != null) {
                    _locker.Args.OnUpdate(action, modifiedItems);
                }
                else {
                    _collectionChangedCallback(this, new DictionaryChangedArgs<TKey, TValue>(action, modifiedItems));
                }
            }
        }

        #endregion


        /// <summary>
        /// Nested calls return the same locker and increment Counter; every call needs a matching
        /// Dispose before the merged change is sent.
        /// </summary>
        public IDisposable LockOnDictionaryChanged() {
            if (_locker != null)
                _locker.Counter++;
            else
                _locker = new DictionaryChangedLocker(this);

            return _locker;
        }

        #region IEnumerable
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            return _dictionary.GetEnumerator();
        }

        // Written for the build: the public enumerator is typed, as the measure module's loops over
        // the pairs (pair.Key, pair.Value) read it.
        IEnumerator IEnumerable.GetEnumerator() {
            return _dictionary.GetEnumerator();
        }

        /// <summary>
        /// Yields values only and is reached by casting to IEnumerable&lt;TValue&gt;; foreach over
        /// the class uses the public pair enumerator.
        /// </summary>
        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator() {
            return _dictionary.Values.GetEnumerator();
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() {
            return _dictionary.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// The dictionary keeps no order, so there is no index to return.
        /// </summary>
        int INamedList<TKey, TValue>.IndexOfKey(TKey key) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null or missing key gives null instead of an exception.
        /// </summary>
        TValue INamedList<TKey, TValue>.TryGetItem(TKey key) {
            if (Object.Equals(key, null))
                return default(TValue);
            TValue val;
            if (_dictionary.TryGetValue(key, out val)) {
                return val;
            }
            return default(TValue);
        }

        /// <summary>
        /// Logs and rethrows any failure, including an InvalidCastException when the stored value
        /// is not a T.
        /// </summary>
        T INamedList<TKey, TValue>.GetItem<T>(TKey key) {
            try {
                return (T)GetItem(key);
            }
            catch (Exception ex) {
                Logger.WriteLineError("GetItem({0}) Failed. ex:{1}", key, ex.Message);
                throw;
            }
        }
    }

    /// <summary>
    /// A string-keyed variant that adds only its constructor.
    /// </summary>
    [Serializable]
    public class NotifyDictionary<TValue> : NotifyDictionary<string, TValue>, IReadableDictionary<TValue>, INamedList<TValue> where TValue : class, INamedObject<string> {

        public NotifyDictionary(DictionaryChangedEventHandler<string, TValue> collectionChangedCallback = null) : base(collectionChangedCallback) { }

    }
}
