/*
 * Implements a growable list on top of NotifyList<T>, with Resize, Reserve, PushBack and PopBack
 * helpers, element-wise value equality, deep copy and arithmetic operators. Range appends accept
 * only value-type elements. Copies of reference-type elements therefore go one at a time through
 * CloneRange, which duplicates items that implement IDeepCopy<T>. Arithmetic looks up an IMath
 * implementation in a static map keyed by element type; an unregistered type is logged and gives
 * an empty or default-filled result. The file also holds the Vector helpers that convert list
 * element types and the String2 string wrapper.
 */
#define EXTENSION_SMALL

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
    public class Vector<T> : Alsaren.ScanHq.Common.NotifyList<T>, IRawData<T>, IReadableList<T>, IEquatable<Vector<T>>, IDeepCopy<Vector<T>>, IDeepCopy<IReadableList<T>>
    {
#region OPERATORS
        /// <summary>
        /// Goes through object.Equals, so two nulls are equal and one null is not; otherwise the
        /// virtual Equals(object) decides, and it requires both runtime types to match exactly.
        /// </summary>
        public static bool operator ==(Vector<T> left, Vector<T> right)
        {
            return Equals(left, right);
        }
        public static bool operator !=(Vector<T> left, Vector<T> right)
        {
            return !Equals(left, right);
        }
#endregion

        /// <summary>
        /// Hands out the inherited Items array; only its first Count entries are elements, which is
        /// why DebugItems copies just Count of them.
        /// </summary>
        T[] IRawData<T>.Items
        {
            get
            {
                return Items;
            }
        }

        /// <summary>
        /// Reports only the element count, not the elements.
        /// </summary>
        public override string ToString()
        {
            return string.Format("count {0}", Count);
        }

        public T[] DebugItems
        {
            get
            {
                var dst = new T[Count];
                System.Array.Copy(Items, dst, Count);
                return dst;
            }
        }

        /// <summary>
        /// Input that is already an ICollection&lt;T&gt; is appended directly; any other sequence
        /// is first turned into an array, so it is enumerated once. Both paths go through AddRange,
        /// which throws ArgumentException when T is a reference type.
        /// </summary>
        public Vector(IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            if (collection is ICollection<T>)
            {
                AddRange(collection);
            }
            else
            {
                var array = System.Linq.Enumerable.ToArray(collection);
                AddRange(array);
            }
        }

        public Vector() : base()
        {
        }

        /// <summary>
        /// Resize fills the vector with count default(T) entries, so indices 0 to count-1 can be
        /// assigned right away; Exp, Sqrt, Abs and Vector.Cast rely on this.
        /// </summary>
        public Vector(int count) : base(count)
        {
            Resize(count);
        }

        /// <summary>
        /// Each of the count elements comes from its own elementGenerator call, so count 3 with ()
        /// =&gt; new Foo() yields three distinct objects.
        /// </summary>
        public Vector(int count, Func<T> elementGenerator)
        {
            if (elementGenerator == null)
            {
                throw new ArgumentNullException("elementGenerator");
            }

            Resize(count, elementGenerator);
        }

        /// <summary>
        /// Returns the public DeepCopy, so the runtime type of the copy is whatever CreateInstance
        /// produces.
        /// </summary>
        IReadableList<T> IDeepCopy<IReadableList<T>>.DeepCopy()
        {
            return DeepCopy();;
        }

        /// <summary>
        /// Only an object of exactly the same runtime type can be equal, so a Vector&lt;T&gt; never
        /// equals a derived vector even when the elements match. Matching types are then compared
        /// element by element.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((Vector<T>)obj);
        }

        /// <summary>
        /// Every vector with the same element type gets the same hash, whatever its length or
        /// contents, so the hash stays the same as the list changes and equal vectors always hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return typeof(T).GetHashCode();
        }

        public bool Equals(Vector<T> other)
        {
            return SequenceEquals(this, other);
        }

        public bool Equals(Vector<T> other, IEqualityComparer<T> comparer)
        {
            return SequenceEquals(this, other, comparer);
        }

        /// <summary>
        /// Shrinking removes the tail in one RemoveRange call. Growing raises Capacity at most once
        /// and then appends default(T). With Count 3, Resize(5) appends two defaults and Resize(1)
        /// removes the two items starting at index 1.
        /// </summary>
        public void Resize(int newSize)
        {
            var oldSize = Count;
            if (newSize < oldSize)
            {
                RemoveRange(newSize, oldSize - newSize);
            }
            else if (newSize > oldSize)
            {
                if (newSize > Capacity)
                {
                    Capacity = newSize;
                }

                for (int i = oldSize; i < newSize; ++i)
                {
                    Add(default(T));
                }
            }
        }

        /// <summary>
        ///  Resize to a new size with specific default value for extended buffer
        /// </summary>
        public void Resize(int newSize, Func<T> elementGenerator)
        {
            // The generator is checked before anything changes, so a null argument leaves the
            // vector untouched even when the call would only shrink it.
            if (elementGenerator == null)
            {
                throw new ArgumentNullException("elementGenerator");
            }

            var oldSize = Count;
            if (newSize < oldSize)
            {
                RemoveRange(newSize, oldSize - newSize);
            }
            else if (newSize > oldSize)
            {
                if (newSize > Capacity)
                {
                    Capacity = newSize;
                }

                // Each new slot gets its own generated value rather than default(T), which lets a
                // reference-type vector grow without null entries.
                for (int i = oldSize; i < newSize; ++i)
                {
                    Add(elementGenerator());
                }
            }
        }

        /// <summary>
        /// Reserve the capacity for the vector, it must be greater than or equal to vector's Count
        /// otherwise, exception will be thrown.
        /// </summary>
        public void Reserve(int capacity)
        {
            if (Count > capacity)
            {
                throw new System.IndexOutOfRangeException();
            }
            Capacity = capacity;
        }

        /// <summary>
        /// Replaces the contents with the elements of source; a null source, or the vector itself
        /// as source, leaves it unchanged. Value types are appended as they are, and reference
        /// types go through CloneRange so elements that implement IDeepCopy&lt;T&gt; are
        /// duplicated. The method returns false in every case.
        /// </summary>
        public bool CopyFrom(Vector<T> source)
        {
            if (source != null && !ReferenceEquals(this, source))
            {
                Clear();
                Capacity = source.Count;
                if (typeof(T).IsValueType)
                {
                    AddRange(source);
                }
                else
                {
                    CloneRange(source);
                }
            }
            return false;
        }

        /// <summary>
        /// The source is read into an array before Clear, because a lazy query over this same
        /// vector would otherwise see it already emptied. Unlike the Vector overload, this one
        /// leaves Capacity to grow as items are added.
        /// </summary>
        public bool CopyFrom(IEnumerable<T> source)
        {
            if (source != null && !ReferenceEquals(this, source))
            {
                var rawData = System.Linq.Enumerable.ToArray(source);
                
                Clear();
                if (typeof(T).IsValueType)
                {
                    AddRange(rawData);
                }
                else
                {
                    CloneRange(rawData);
                }
            }
            return false;
        }

        public void PushBack(T newItem)
        {
            Add(newItem);
        }

        [Obsolete]
        private void PushBackCloneIf(T newItem)
        {
            var clonable = newItem as IDeepCopy<T>;
            if (clonable != null)
            {
                Add(clonable.DeepCopy());
            }
            else
            {
                Add(newItem);
            }
        }
        
        public override void Add(T item)
        {
            base.Add(item);
        }

        /// <summary>
        /// An empty vector yields default(T) instead of throwing; LastOrDefault follows the same
        /// rule.
        /// </summary>
        public T FirstOrDefault()
        {
            if (Count > 0)
            {
                return this[0];
            }
            return default(T);
        }

        public T LastOrDefault()
        {
            if (Count > 0)
            {
                return this[Count - 1];
            }
            return default(T);
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Removes the last element; on an empty vector it throws IndexOutOfRangeException rather
        /// than doing nothing.
        /// </summary>
        public void PopBack()
        {
            if (Count > 0)
            {
                RemoveAt(Count - 1);
            }
            else
            {
                throw new System.IndexOutOfRangeException();
            }
        }


        /// <summary>
        /// The same reference, including two nulls, is equal, and a single null is not. Different
        /// counts return false at once; otherwise elements are compared pairwise in order with the
        /// given comparer or EqualityComparer&lt;T&gt;.Default. For example, [1,2] against [1,3]
        /// fails at index 1.
        /// </summary>
        public static bool SequenceEquals(Vector<T> me, Vector<T> other, System.Collections.Generic.IEqualityComparer<T> comparer = null)
        {
            if (ReferenceEquals(me, other))
            {
                return true;
            }

            if (ReferenceEquals(me, null) || ReferenceEquals(other, null))
            {
                return false;
            }

            if (me.Count != other.Count)
            {
                return false;
            }

            if (comparer == null)
            {
                comparer = System.Collections.Generic.EqualityComparer<T>.Default;
            }

            for (var i = 0; i < me.Count; ++i)
            {
                if (!comparer.Equals(me[i], other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The copy is created through the virtual CreateInstance so a subclass controls its
        /// runtime type, and it takes this vector's Capacity, not just its Count. Value-type
        /// elements are appended in one range; reference elements go one by one through
        /// PushBackCloneIf.
        /// </summary>
        public Vector<T> DeepCopy()
        {
            var copy = (Vector<T>)CreateInstance();
            copy.Capacity = this.Capacity;
            if (typeof(T).IsValueType)
            {
                copy.AddRange(this);
            }
            else
            {
                foreach (var item in this)
                {
                    copy.PushBackCloneIf(item);
                }
            }

            return copy;
        }

        /// <summary>
        /// Overriding this makes DeepCopy return a subclass type; the result must be a
        /// Vector&lt;T&gt;, or the cast in DeepCopy throws InvalidCastException.
        /// </summary>
        protected virtual object CreateInstance()
        {
            return new Vector<T>();
        }

        public void Rotate(int first, int mid, int last)
        {
        }

        /// <summary>
        /// Appends item, then every element of items, then item2, in that order. Both checks run
        /// before anything is added, so a null items or a reference-type T leaves the vector
        /// unchanged.
        /// </summary>
        public void Add(T item, IEnumerable<T> items, T item2)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (!typeof(T).IsValueType)
            {
                throw new ArgumentException(string.Format("Vector.Add:Not supported for none value type. {0}", typeof(T).Name));
            }
            Add(item);
            AddRange(items);
            Add(item2);
        }

        public override void Insert(int index, T item)
        {
            base.Insert(index, item);
        }

        /// <summary>
        /// Appends count elements of items starting at index. The whole array is passed straight
        /// through; any other slice is first copied into a new array of count elements, so index 2
        /// and count 3 on a length-6 array appends items[2], items[3] and items[4].
        /// </summary>
        public void AddRange(T[] items, int index, int count)
        {

            if (items == null)
            {
                throw new ArgumentException();
            }
            if (!typeof(T).IsValueType)
            {
                throw new ArgumentException(string.Format("Vector.AddRange:Not supported for none value type. {0}", typeof(T).Name));
            }

            var len = items.Length;
            // index 4 with count 3 on a length-6 array is rejected here, because 4 + 3 > 6.
            if ((index < 0) || (index + count > len))
            {
                throw new ArgumentException(string.Format("index:{0}, count:{1}, exceeds:{2}", index, count, len));
            }
            if (index == 0 && count == len)
            {
                // Copy from the beginning to the end.
                base.AddRange(items);
            }
            else
            {
                var copy = new T[count];
                System.Array.Copy(items, index, copy, 0, count);
                base.AddRange(copy);
            }
        }

        /// <summary>
        /// Every range append funnels through here and refuses reference-type T, which is why the
        /// copy paths send reference types to CloneRange instead.
        /// </summary>
        public override void AddRange(System.Collections.Generic.IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (!typeof(T).IsValueType)
            {
                throw new System.ArgumentException(string.Format("Vector.AddRange: Not supported for none value type. {0}", typeof(T).Name));
            }
            base.AddRange(items);
        }

        /// <summary>
        /// Appends one item at a time through PushBackCloneIf, so it accepts any T; items that
        /// implement IDeepCopy&lt;T&gt; are stored as copies.
        /// </summary>
        public void CloneRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            foreach (var item in items)
            {
                PushBackCloneIf(item);
            }
        }
#region IMath\Type Mapping
        /// <summary>
        /// Registers one IMath instance per supported element type. Because it sits in a generic
        /// class, it runs once for each closed Vector&lt;T&gt;, and each has its own _maps; the
        /// field initializer of _maps runs before this body even though it is declared below.
        /// </summary>
        static Vector()
        {
            _maps[typeof(float)] = new SingleMath();
            _maps[typeof(double)] = new DoubleMath();
            _maps[typeof(Ipp32fc)] = new Ipp32fcMath();
        }

        private static System.Collections.Generic.Dictionary<System.Type, object> _maps = new System.Collections.Generic.Dictionary<System.Type, object>();

        /// <summary>
        /// Logs and returns null for any type without an entry, and callers treat null as a reason
        /// to skip the arithmetic rather than throw. The cast succeeds only when K matches the type
        /// the entry was registered under, which holds for the callers because they pass typeof(T)
        /// with K = T.
        /// </summary>
        private static IMath<K> GetMath<K>(System.Type t)
        {
            object m;
            if (_maps.TryGetValue(t, out m))
            {
                return (IMath<K>)m;
            }

            Logger.WriteLineError("Can not get math calculator for type {0}", t.Name);
            return null;
        }
#endregion

#region Unary operator with values
        /// <summary>
        /// Copies left, then adds value to each element, so [1,2] + 10 gives [11,12]. When T has no
        /// math entry the result is empty. The copy uses AddRange, which limits T to value types.
        /// </summary>
        public static Vector<T> operator +(Vector<T> left, T value)
        {
            var fm = GetMath<T>(typeof(T));
            var result = new Vector<T>();
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Add(result[i], value);
                }
            }
            return result;
        }

        /// <summary>
        /// The scalar form with operands swapped; each element is still the first argument of Add.
        /// </summary>
        public static Vector<T> operator +(T value, Vector<T> left)
        {
            var fm = GetMath<T>(typeof(T));
            var result = new Vector<T>();
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Add(result[i], value);
                }
            }
            return result;
        }

        /// <summary>
        /// right must have at least left.Count elements, otherwise IndexOutOfRangeException is
        /// thrown. The result has left.Count elements and any extra elements of right are ignored,
        /// so [1,2] + [10,20,30] gives [11,22].
        /// </summary>
        public static Vector<T> operator +(Vector<T> left, Vector<T> right)
        {
            if (right.Count < left.Count)
            {
                throw new System.IndexOutOfRangeException();
            }
            var fm = GetMath<T>(typeof(T));
            var result = new Vector<T>();
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Add(result[i], right[i]);
                }
            }
            return result;
        }

        public static Vector<T> operator -(Vector<T> left, T value)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Subtract(result[i], value);
                }
            }
            return result;
        }

        /// <summary>
        /// Subtracts each element from the scalar, not the reverse, so 10 - [1,4] gives [9,6].
        /// </summary>
        public static Vector<T> operator -(T value, Vector<T> left)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Subtract(value, result[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Follows the same length rule as vector addition: right may be longer than left but not
        /// shorter.
        /// </summary>
        public static Vector<T> operator -(Vector<T> left, Vector<T> right)
        {
            if (right.Count < left.Count)
            {
                throw new System.IndexOutOfRangeException();
            }

            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Subtract(result[i], right[i]);
                }
            }

            return result;
        }

        public static Vector<T> operator *(Vector<T> left, T value)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Multiply(result[i], value);
                }
            }
            return result;
        }

        public static Vector<T> operator *(T value, Vector<T> left)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Multiply(result[i],value);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the result with Reserve and Add instead of copying left and overwriting it;
        /// either way the result holds left.Count products, so [2,3] * [4,5,6] gives [8,15].
        /// </summary>
        public static Vector<T> operator *(Vector<T> left, Vector<T> right)
        {
            if (right.Count < left.Count)
            {
                throw new System.IndexOutOfRangeException();
            }

            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.Reserve(left.Count);
                for (int i = 0; i < left.Count; ++i)
                {
                    result.Add(fm.Multiply(left[i], right[i]));
                }
            }
            return result;
        }

        public static Vector<T> operator /(Vector<T> left, T value)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Divide(result[i], value);
                }
            }
            return result;
        }

        public static Vector<T> operator /(Vector<T> left, Vector<T> right)
        {
            if (right.Count < left.Count)
            {
                throw new System.IndexOutOfRangeException();
            }

            var result = new Vector<T>();

            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Divide(result[i], right[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Divides the scalar by each element, so 12 / [3,4] gives [4,3]. right is copied first
        /// only to give the result its size.
        /// </summary>
        public static Vector<T> operator /(T left, Vector<T> right)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(right);
                for (int i = 0; i < right.Count; ++i)
                {
                    result[i] = fm.Divide(left, right[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Squares each element, so [2,-3] gives [4,9].
        /// </summary>
        public static Vector<T> Sqr(Vector<T> left)
        {
            var result = new Vector<T>();

            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Sqr(left[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses LINQ's ordering over the elements rather than the IMath table; an empty vector
        /// returns default(T) instead of throwing, and Min follows the same rule.
        /// </summary>
        public T Max()
        {
            if (Count > 0)
            {
                return System.Linq.Enumerable.Max<T>(this);
            }
            return default(T);
        }

        public T Min()
        {
            if (Count > 0)
            {
                return System.Linq.Enumerable.Min<T>(this);
            }
            return default(T);
        }

        /// <summary>
        /// Takes the larger value of each pair over the first left.Count positions. Unlike the
        /// operators, a null or empty left, a null or shorter right, or a missing math entry
        /// quietly yields an empty vector instead of throwing.
        /// </summary>
        public static Vector<T> Max(Vector<T> left, Vector<T> right)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null && left != null && left.Count > 0 && right != null && right.Count >= left.Count)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Max(left[i], right[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Clamps each element from below at the scalar, so Max(0, [-1,2]) gives [0,2]; a null or
        /// empty right gives an empty vector.
        /// </summary>
        public static Vector<T> Max(T left, Vector<T> right)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null && right != null && right.Count > 0)
            {
                result.AddRange(right);
                for (int i = 0; i < right.Count; ++i)
                {
                    result[i] = fm.Max(left, right[i]);
                }
            }
            return result;
        }

        public static Vector<T> Min(Vector<T> left, Vector<T> right)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null && left != null && left.Count > 0 && right != null && right.Count >= left.Count)
            {
                result.AddRange(left);
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Min(left[i], right[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Clamps each element from above at the scalar, so Min(5, [3,7]) gives [3,5].
        /// </summary>
        public static Vector<T> Min(T left, Vector<T> right)
        {
            var result = new Vector<T>();
            var fm = GetMath<T>(typeof(T));
            if (fm != null && right != null && right.Count > 0)
            {
                result.AddRange(right);
                for (int i = 0; i < right.Count; ++i)
                {
                    result[i] = fm.Min(left, right[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts from a vector pre-sized with left.Count default values and overwrites each slot.
        /// If T has no math entry, the result keeps left.Count defaults rather than being empty as
        /// with the operators; Sqrt and Abs follow the same pattern.
        /// </summary>
        public static Vector<T> Exp(Vector<T> left)
        {
            var result = new Vector<T>(left.Count);

            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Exp(left[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// For float and double this goes through System.Math.Sqrt, so negative elements become
        /// NaN.
        /// </summary>
        public static Vector<T> Sqrt(Vector<T> left)
        {
            var result = new Vector<T>(left.Count);

            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Sqrt(left[i]);
                }
            }
            return result;
        }

        public static Vector<T> Abs(Vector<T> left)
        {
            var result = new Vector<T>(left.Count);

            var fm = GetMath<T>(typeof(T));
            if (fm != null)
            {
                for (int i = 0; i < left.Count; ++i)
                {
                    result[i] = fm.Abs(left[i]);
                }
            }
            return result;
        }
#endregion
    }

    /// <summary>
    /// Converts readable lists between element types by pre-sizing the target with defaults and
    /// casting element by element; the result's Count, equal to the source's, bounds each loop.
    /// </summary>
    public class Vector
    {
        /// <summary>
        /// Narrows each double to float; values beyond the range of float become infinity and the
        /// rest round to the nearest float.
        /// </summary>
        public static Vector<float> Cast(IReadableList<double> vector)
        {
            Vector<float> result = new Vector<float>(vector.Count);
            for (var i = 0; i < result.Count; ++i)
            {
                result[i] = (float)vector[i];
            }
            return result;
        }

        /// <summary>
        /// Narrows each int to ushort. In the default unchecked context, values outside 0 to 65535
        /// keep only their low 16 bits, so 70000 becomes 4464 and -1 becomes 65535.
        /// </summary>
        public static Vector<ushort> Cast(IReadableList<int> vector)
        {
            Vector<ushort> result = new Vector<ushort>(vector.Count);
            for (var i = 0; i < result.Count; ++i)
            {
                result[i] = (ushort)vector[i];
            }
            return result;
        }
    }

    /// <summary>
    /// A reference wrapper around a string, with value equality, deep copy, the string Split
    /// overloads and implicit conversions both ways.
    /// </summary>
    public class String2 : IEquatable<String2>, IDeepCopy<String2>
    {
        public int Length
        {
            get { return _val.Length; }
        }

        /// <summary>
        /// Public and writable, and it can be set to null through String2(null); Length and the
        /// Split methods need it to be non-null.
        /// </summary>
        public string _val;
        public String2(string s) { _val = s; }

        /// <summary>
        /// Starts with a non-null value so Length and Split can be called on a default instance.
        /// </summary>
        public String2() { _val = ""; }

        /// <summary>
        /// Routes through object.Equals, so null operands are settled before the virtual
        /// Equals(object) runs.
        /// </summary>
        public static bool operator !=(String2 left, String2 right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(String2 left, String2 right)
        {
            return Equals(left, right);
        }

        public String2 DeepCopy()
        {
            return new String2(_val);
        }

        public bool Equals(String2 other)
        {
            // This null test uses the == operator, which reaches object.Equals(other, null) and
            // returns false without calling back into this method. Two wrappers that both hold a
            // null value compare equal through string.Equals.
            if (other == null) return false;
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return string.Equals(_val, other._val);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((String2)obj);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals: wrappers with equal values hash alike, and a null value
            // hashes to 0.
            return _val == null ? 0 : _val.GetHashCode();
        }

        public string[] Split(params char[] separator)
        {
            return _val.Split(separator);
        }

        public string[] Split(char[] separator, Int32 count)
        {
            return _val.Split(separator, count);
        }

        public string[] Split(char[] separator, StringSplitOptions options)
        {
            return _val.Split(separator, options);
        }

        public string[] Split(string[] separator, StringSplitOptions options)
        {
            return _val.Split(separator, options);
        }

        public string[] Split(char[] separator, int count, StringSplitOptions options)
        {
            return _val.Split(separator, count, options);
        }

        public string[] Split(string[] separator, int count, StringSplitOptions options)
        {
            return _val.Split(separator, count, options);
        }

        public static implicit operator string(String2 s2)
        {
            // Unwraps with no null check, so converting a null String2 throws
            // NullReferenceException.
            return s2._val;
        }

        public static implicit operator String2(string s)
        {
            // Wraps any string, including null, in a new instance on every conversion.
            return new String2(s);
        }

        public override string ToString()
        {
            return _val;
        }
    }
}
