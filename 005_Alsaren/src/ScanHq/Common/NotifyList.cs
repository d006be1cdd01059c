/*
 * Array-backed IList<T> whose slots subclasses read through Items: the first Count slots hold the
 * elements and the rest stay at default(T). Add, AddRange and Insert are virtual, and all growth
 * goes through EnsureCapacity and the Capacity setter, which swap in a new array. Removals shift
 * the tail down and clear the freed slots, and lookups, copying and enumeration read only the
 * first Count slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Alsaren.ScanHq.Common
{
    /// <summary>
    /// A list kept in an array that subclasses read directly (Items, of Capacity slots of which
    /// the first Count are in use). It grows by doubling.
    /// </summary>
    public class NotifyList<T> : IList<T>
    {
        private const int DefaultCapacity = 4;
        private int _count;

        public NotifyList() : this(DefaultCapacity)
        {
        }

        public NotifyList(int capacity)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity");
            }
            Items = new T[capacity];
        }

        protected T[] Items { get; private set; }

        public int Count => _count;

        public bool IsReadOnly => false;

        public int Capacity
        {
            get { return Items.Length; }
            set
            {
                // Going below Count would drop elements, so it throws; setting the current length
                // changes nothing and keeps the same array.
                if (value < _count)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                if (value != Items.Length)
                {
                    var items = new T[value];
                    Array.Copy(Items, items, _count);
                    Items = items;
                }
            }
        }

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return Items[index];
            }
            set
            {
                CheckIndex(index);
                Items[index] = value;
            }
        }

        public virtual void Add(T item)
        {
            EnsureCapacity(_count + 1);
            Items[_count++] = item;
        }

        /// <summary>
        /// Goes through the virtual Add one item at a time, so a subclass override of Add sees
        /// every element.
        /// </summary>
        public virtual void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        public virtual void Insert(int index, T item)
        {
            if (index < 0 || index > _count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            EnsureCapacity(_count + 1);
            // EnsureCapacity ran first, so the last element has a slot to move into; slots index
            // to Count-1 shift up by one to open the gap.
            Array.Copy(Items, index, Items, index + 1, _count - index);
            Items[index] = item;
            _count++;
        }

        public void RemoveAt(int index)
        {
            RemoveRange(index, 1);
        }

        public void RemoveRange(int index, int count)
        {
            if (index < 0 || count < 0 || index + count > _count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            Array.Copy(Items, index + count, Items, index, _count - index - count);
            // Clears the tail slots left holding duplicates so the array stops referencing them;
            // with Count 5, RemoveRange(1, 2) moves slots 3 and 4 to 1 and 2, clears 3 and 4, and
            // leaves Count 3.
            Array.Clear(Items, _count - count, count);
            _count -= count;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, _count);
            _count = 0;
        }

        public int IndexOf(T item)
        {
            // Bounded to Count so the default values in spare slots never match.
            return Array.IndexOf(Items, item, 0, _count);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Array.Copy(Items, 0, array, arrayIndex, _count);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < _count; i++)
            {
                yield return Items[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void EnsureCapacity(int min)
        {
            if (Items.Length < min)
            {
                // Doubles, but never below 4 or below the size needed: 4 full slots grow to 8, and
                // an empty array grows to 4.
                Capacity = Math.Max(min, Math.Max(DefaultCapacity, Items.Length * 2));
            }
        }

        private void CheckIndex(int index)
        {
            // The unsigned cast turns a negative index into a huge value, so one comparison
            // rejects both an index below 0 and one at or past Count.
            if ((uint)index >= (uint)_count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
