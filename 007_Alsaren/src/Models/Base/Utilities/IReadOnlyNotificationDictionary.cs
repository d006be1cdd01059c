/*
 * A read-only dictionary view with lookup, Count and enumeration; Keys and Values use Dictionary's
 * own collection types, so an implementer needs a Dictionary<TKey, TValue> behind it.
 */
using System.Collections.Generic;

namespace Alsaren.Models.Base.Utilities
{
    public interface IReadOnlyNotificationDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        int Count { get; }
        TValue this[TKey key] { get; }
        bool ContainsKey(TKey key);
        Dictionary<TKey, TValue>.KeyCollection Keys { get; }
        Dictionary<TKey, TValue>.ValueCollection Values { get; }
    }
}
