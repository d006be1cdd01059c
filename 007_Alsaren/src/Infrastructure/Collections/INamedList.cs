using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Interface for managing named items.
    /// </summary>
    public interface INamedList<TKey, TValue> : IEnumerable<TValue> where TValue : INamedObject<TKey>
    {
        #region Indexers
        /// <summary>
        /// Looks up the item whose Name equals the key.
        /// </summary>
        TValue this[TKey key] { get; }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the number of element contained in the collection.
        /// </summary>
        /// <value>The number of element contained in the collection</value>
        int Count { get; }
        #endregion
        #region Methods
        /// <summary>
        /// Checks the specified key is in collection.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>true if found, otherwise false</returns>
        bool ContainsKey(TKey key);

        /// <summary>
        /// Indexes the of key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>index of key, -1 for not found</returns>
        int IndexOfKey(TKey key);

        /// <summary>
        /// Tries the get item.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>value of key, if key not founded, null</returns>
        TValue TryGetItem(TKey key);

        /// <summary>
        /// Tries the get item typed and cast.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">The key.</param>
        /// <returns>item, throw exception if it is not null and type is not T</returns>
        T GetItem<T>(TKey key) where T : TValue;

        /// <summary>
        /// Gets the item typed and cast, thow exception if not found.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>item</returns>
        /// <exception cref="NamedObjectNotExistException">if key not found</exception>
        TValue GetItem(TKey key);

        #endregion
    }
}
