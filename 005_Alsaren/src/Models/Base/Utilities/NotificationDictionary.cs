/*
 * Dictionary wrapper that reports changes through a callback given at construction, passing the
 * key, the old value and the new value. Writes through the indexer and Remove trigger the
 * callback. Reads, lookups and enumeration go straight to the inner Dictionary and report nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsaren.Models.Base.Utilities
{
    public class NotificationDictionary<TKey, TValue>:
        IReadOnlyNotificationDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        private readonly Action<TKey, TValue, TValue> _itemChanged;

        public int Count
        {
            get { return _dictionary.Count; }
        }

        /// <summary>
        /// 下标器
        /// </summary>
        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            // object.Equals compares values, so assigning a value equal to the stored one returns
            // without a callback. A new key reports default(TValue) as its old value: setting "a"
            // to 1 on an empty int dictionary reports ("a", 0, 1).
            set
            {
                TValue oldValue = default(TValue);
                if (_dictionary.ContainsKey(key))
                {
                    if (Equals(_dictionary[key], value)) return;
                    oldValue = _dictionary[key];
                    _dictionary.Remove(key);
                }

                _dictionary[key] = value;
                HandleItemChanged(key, oldValue, value);
            }
        }


        public NotificationDictionary(Action<TKey, TValue, TValue> itemChanged)
        {
            // May be null, in which case changes are applied silently.
            _itemChanged = itemChanged;
        }

        /// <summary>
        /// 申明是否已包含申明的key
        /// </summary>
        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        /// <summary>
        /// 尝试获取申明的key
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public bool Remove(TKey key)
        {
            bool resBo = false;

            if (_dictionary.ContainsKey(key))
            {
                var oldValue = _dictionary[key];
                resBo = (_dictionary.Remove(key));

                // The callback fires only when a key was actually removed, with default(TValue) as
                // the new value.
                if (resBo)
                    HandleItemChanged(key, oldValue, default(TValue));
            }

            return resBo;
        }
        #region Notify
        private void HandleItemChanged(TKey key, TValue oldValue, TValue newValue)
        {
            // Runs synchronously after the change is applied, so the callback already sees the new
            // contents.
            _itemChanged?.Invoke(key, oldValue, newValue);
        }

        #endregion

        #region InnerDictionary

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// 获取声明键
        /// </summary>
        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            // Keys and Values expose live views of the inner dictionary, not copies.
            get { return _dictionary.Keys; }
        }

        /// <summary>
        /// 获取申明值
        /// </summary>
        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get { return _dictionary.Values; }
        }

        #endregion
    }
}
