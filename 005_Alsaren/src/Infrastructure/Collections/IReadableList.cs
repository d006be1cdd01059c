using System.Collections.Generic;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// This interface is used instead of IList interface because of we have to offer correct query mothod to caller
    /// while hide unnecessary implement detail
    /// </summary>
    public interface IReadableList<T>: IEnumerable<T>
    {
        /// <summary>
        /// A query-only view: there is no add, remove or set.
        /// </summary>
        int Count { get; }
        T this[int index] { get; }
        bool IsEmpty { get; }
        bool Contains(T item);
        int IndexOf(T item);
    }
}
