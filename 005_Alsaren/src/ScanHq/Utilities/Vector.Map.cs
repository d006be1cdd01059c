/*
 * Presents a map that holds concrete TValue values as a read-only map and pair sequence over the
 * TValueInterface type those values implement, built on the inherited Map<TKey, TValue>. Lookups
 * forward to the base map and widen the value. Enumeration through the interface type builds its
 * pairs from the current keys. Every DeepCopy path creates this same three-parameter type and
 * fills it with CopyFrom, so copies keep both views.
 */
#define EXTENSION_SMALL

using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.ScanHq.Utilities
{
    [Obfuscation(Exclude = true)]
    public class Map<TKey, TValue, TValueInterface> : Map<TKey, TValue>,
        IReadOnlyMap<TKey, TValueInterface>,
        IEnumerable<KeyValuePair<TKey, TValueInterface>>,
        IDeepCopy<IReadOnlyMap<TKey, TValueInterface>>,
        IEquatable<Map<TKey, TValue, TValueInterface>>,
        IDeepCopy<Map<TKey, TValue, TValueInterface>>
        where TValue : TValueInterface
    {
        public Map<TKey, TValue, TValueInterface> DeepCopy()
        {
            var copy = new Map<TKey, TValue, TValueInterface>();
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>
        /// A foreach on this type binds to this public method and yields pairs with the concrete
        /// TValue; the cast dispatches through the TValue-typed interface, not the TValueInterface
        /// enumerator below.
        /// </summary>
        public new IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }

        /// <summary>
        /// Looks up each key once and builds a list of widened pairs, so the enumeration is a
        /// snapshot taken at the call and later changes to the map do not affect it.
        /// </summary>
        IEnumerator<KeyValuePair<TKey, TValueInterface>> IEnumerable<KeyValuePair<TKey, TValueInterface>>.GetEnumerator()
        {
            var keys = Keys;
            var values = new List<KeyValuePair<TKey, TValueInterface>>(keys.Count);
            foreach (var key in keys)
            {
                values.Add(new KeyValuePair<TKey, TValueInterface>(key, this[key]));
            }
            return values.GetEnumerator();
        }

        #region IReadOnlyMap
        TValueInterface Alsaren.Infrastructure.Collections.IReadOnlyMap<TKey, TValueInterface>.this[TKey key]
        {
            get
            {
                return ((Alsaren.Infrastructure.Collections.IReadOnlyMap<TKey, TValue>)this)[key];
            }
        }

        /// <summary>
        /// On a miss, item receives whatever the base TryGetValue left in value, converted to
        /// TValueInterface, and the method returns false.
        /// </summary>
        bool IReadOnlyMap<TKey, TValueInterface>.TryGetValue(TKey key, out TValueInterface item)
        {
            TValue value;
            var exist = TryGetValue(key, out value);
            item = value;
            return exist;
        }

        IReadOnlyMap<TKey, TValueInterface> IDeepCopy<IReadOnlyMap<TKey, TValueInterface>>.DeepCopy()
        {
            return DeepCopy();
        }

        /// <summary>
        /// Rewraps the base pair, because a KeyValuePair holding TValue cannot be converted to one
        /// holding TValueInterface.
        /// </summary>
        KeyValuePair<TKey, TValueInterface> IReadOnlyMap<TKey, TValueInterface>.First()
        {
            var key_value_pair = First();
            return new KeyValuePair<TKey, TValueInterface>(key_value_pair.Key, key_value_pair.Value);
        }
        #endregion

        bool IEquatable<Map<TKey, TValue, TValueInterface>>.Equals(Map<TKey, TValue, TValueInterface> other)
        {
            return Equals(other);
        }

        Map<TKey, TValue, TValueInterface> IDeepCopy<Map<TKey, TValue, TValueInterface>>.DeepCopy()
        {
            var copy = new Map<TKey, TValue, TValueInterface>();
            copy.CopyFrom(this);
            return copy;
        }
    }
}
