using System;
using System.Collections;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Collections
{
    /// <summary>
    /// Custom list.Add several Enumerator in addition to the original list
    /// </summary>
    public class VList<T> : List<T>, IReadableList<T>, IEnumerable<T>, IEnumerable
    {
        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region IReadableList<T> Members

        /// <summary>
        /// The explicit IReadableList members forward to the List&lt;T&gt; ones, so code holding
        /// only the interface gets read access.
        /// </summary>
        int IReadableList<T>.Count
        {
            get { return Count; }
        }

        T IReadableList<T>.this[int index]
        {
            get { return this[index]; }
        }

        bool IReadableList<T>.IsEmpty
        {
            get { return Count == 0; }
        }

        bool IReadableList<T>.Contains(T item)
        {
            return this.Contains(item);
        }

        int IReadableList<T>.IndexOf(T item)
        {
            return this.IndexOf(item);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion



        #region VVCS
        public VList()
        {
        }

        /// <summary>
        /// Inserting at index 0 of the empty list keeps the collection's order. A null collection
        /// makes InsertRange throw ArgumentNullException.
        /// </summary>
        public VList(IEnumerable<T> collection) : base()
        {
            this.InsertRange(0, collection);
        }
        #endregion
    }
}
