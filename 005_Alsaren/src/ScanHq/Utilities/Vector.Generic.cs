/*
 * Presents a vector of concrete TClass elements as a read-only list and sequence of the TInterface
 * type they implement, built on the inherited Vector<TClass>. Reads go through the inherited
 * indexer and Count. Lookups cast the interface value back to TClass. Copies are built as this
 * same two-parameter type and filled through CopyFrom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.ScanHq.IopFramework;
using Alsaren.MathLib;

namespace Alsaren.ScanHq.Utilities
{
    [Obfuscation(Exclude = true)]
    public class Vector<TClass, TInterface> : Vector<TClass>,
        IEquatable<Vector<TClass, TInterface>>,
        IDeepCopy<Vector<TClass, TInterface>>,
        IReadableList<TInterface>,
        IEnumerable<TInterface>,
        IEnumerable,
        IDeepCopy<IReadableList<TInterface>>
            where TClass : TInterface
    {
        /// <summary>
        /// Throws ArgumentException on an empty vector, where the inherited FirstOrDefault and
        /// LastOrDefault return default(T) instead; Last behaves the same way.
        /// </summary>
        public TInterface First()
        {
            if (this.Count > 0)
            {
                return this.Items[0];
            }

            throw new ArgumentException("No items");
        }

        public TInterface Last()
        {
            if (this.Count > 0)
            {
                return this.Items[this.Count - 1];
            }

            throw new ArgumentException("No items");
        }

        int IReadableList<TInterface>.Count
        {
            get
            {
                return Count;
            }
        }

        TInterface IReadableList<TInterface>.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The item must be a TClass, or null when TClass is a reference type; any other TInterface
        /// implementation makes the cast throw InvalidCastException, and IndexOf has the same rule.
        /// </summary>
        bool IReadableList<TInterface>.Contains(TInterface item)
        {
            return Contains((TClass)(object)item);
        }

        int IReadableList<TInterface>.IndexOf(TInterface item)
        {
            return IndexOf((TClass)(object)item);
        }

        /// <summary>
        /// Copies the elements into a list first, so the enumeration reflects the contents at the
        /// time of the call and later changes to the vector do not affect it.
        /// </summary>
        IEnumerator<TInterface> IEnumerable<TInterface>.GetEnumerator()
        {
            var data = new List<TInterface>(Count);
            for (var i = 0; i < Count; ++i)
            {
                data.Add(this[i]);
            }
            return data.GetEnumerator();
        }

        bool IEquatable<Vector<TClass, TInterface>>.Equals(Vector<TClass, TInterface> other)
        {
            return Equals(other);
        }

        /// <summary>
        /// Constructs the two-parameter type directly, because the inherited DeepCopy creates its
        /// instance through CreateInstance, which this class does not override.
        /// </summary>
        Vector<TClass, TInterface> IDeepCopy<Vector<TClass, TInterface>>.DeepCopy()
        {
            var copy = new Vector<TClass, TInterface>();
            copy.CopyFrom(this);
            return copy;
        }

        IReadableList<TInterface> IDeepCopy<IReadableList<TInterface>>.DeepCopy()
        {
            var copy = new Vector<TClass, TInterface>();
            copy.CopyFrom(this);
            return copy;
        }
    }
}
