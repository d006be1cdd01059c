/*
 * Declares read access to a collection of named objects, where each item carries its own key
 * through INamedObject.Name. The string-keyed interface only fixes the key type and adds no
 * members.
 */
using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    // 带名称的集合接口
    public interface INamedList<TKey,TValue> :IEnumerable<TValue> where TValue :INamedObject<TKey>
    {
        TValue this[TKey key] { get; }
        int Count { get; }
        bool ContainsKey(TKey key);
        int IndexOfKey(TKey key);
        /// <summary>
        /// TryGetItem, both GetItem forms and the indexer all take a key; what each gives for a
        /// missing key is set by the implementer.
        /// </summary>
        TValue TryGetItem(TKey key);
        T GetItem<T>(TKey key) where T : TValue;
        TValue GetItem(TKey key);
    }

    /// <summary>
    /// A named list keyed by string names.
    /// </summary>
    public interface INamedList<TValue> : INamedList<string, TValue> where TValue : INamedObject<string>
    {
    }
}
