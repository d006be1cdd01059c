/*
 * Declares two read-only map contracts. IReadOnlyMap accepts any value type. IReadableDictionary
 * requires class values that expose their own key through INamedObject. The last interface narrows
 * that key to string.
 */
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    public interface IReadOnlyMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        TValue this[TKey key] { get; }
        int Count { get; }
        bool ContainsKey(TKey key);
        bool TryGetValue(TKey key, out TValue item);
        /// <summary>
        /// First returns a KeyValuePair struct, which cannot be null, so an empty map needs an
        /// implementer-defined result.
        /// </summary>
        KeyValuePair<TKey, TValue> First();
    }

    public interface IReadableDictionary<TKey, TValue>: IEnumerable<KeyValuePair<TKey, TValue>> where TValue: class, INamedObject<TKey>
        {
        TValue this[TKey key] { get; }
        int Count { get; }
        bool ContainsKey(TKey key);
        bool TryGetValue(TKey key, out TValue item);
    }

    /// <summary>
    /// A readable dictionary keyed by string names.
    /// </summary>
    public interface IReadableDictionary<TValue> : IReadableDictionary<string, TValue> where TValue : class, INamedObject<string>
    {
    }
}
