/*
 * Provides the base for named nodes of a results tree. ResultsNode carries a name and an IsWorking
 * flag with a change event, and ResultsNode<T> adds a keyed list of named children backed by
 * NamedList. Child list changes are reported in a fixed order: first to a subclass hook, then to
 * an optional callback given to the constructor, then to the public ChildNodesChanged event.
 * Adding and removing are internal, while lookups by index or key and enumeration are public.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Modules.MeasureModule.Results
{
    public abstract class ResultsNode : INamedObject<string>
    {
        private bool _isWorking = false;

        protected ResultsNode(string name)
        {
            Name = name;
        }

        public event EventHandler IsWorkingChanged;

        public string Name { get; private set; }

        public bool IsWorking
        {
            get { return this._isWorking; }
            set
            {
                // The event fires only on an actual change, so setting the same value twice raises
                // nothing.
                if (this._isWorking != value)
                {
                    this._isWorking = value;
                    this.OnIsWorkingChanged();
                }
            }
        }

        protected virtual void OnIsWorkingChanged()
        {
            if (this.IsWorkingChanged != null)
                this.IsWorkingChanged(this, EventArgs.Empty);
        }
    }

    public abstract class ResultsNode<T> : ResultsNode,IReadableList<T>, INamedList<T> where T:INamedObject<string>
    {
        private readonly NamedList<T> _childNodes;
        private readonly CollectionChangedEventHandler<T> _childNodesChangedCallback;

        protected ResultsNode(string name, CollectionChangedEventHandler<T> childNodesChangedCallback = null) : base(name)
        {
            _childNodesChangedCallback = childNodesChangedCallback;
            // The private OnChildNodesChanged is the list's change handler, so every change
            // reaches the hook, the callback and the event.
            _childNodes = new NamedList<T>(OnChildNodesChanged, 4);
        }

        private void OnChildNodesChanged(object sender, CollectionChangedArgs<T> e)
        {
            // The overridable hook runs first, so a subclass sees the change before outside
            // listeners do.
            OnChildNodesChanged(e);

            if (this._childNodesChangedCallback != null)
            {
                _childNodesChangedCallback(this, e);
            }

            if (this.ChildNodesChanged != null)
            {
                this.ChildNodesChanged(this, e);
            }
        }

        public event CollectionChangedEventHandler<T> ChildNodesChanged;

        protected NamedList<T> ChildNodes { get { return this._childNodes; } }
        protected IReadableList<T> ReadOnlyChildNodes { get { return this._childNodes; } }

        protected virtual void OnChildNodesChanged(CollectionChangedArgs<T> e)
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.ReadOnlyChildNodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        internal virtual bool Add(T item)
        {
            // Duplicates are found with Contains and reported as false; Insert and Remove pass
            // straight to the list without this check.
            if (!this.Contains(item))
            {
                this._childNodes.Add(item);
                return true;
            }
            return false;
        }

        internal void Insert(int index, T item)
        {
            this._childNodes.Insert(index, item);
        }

        internal bool Remove(T item)
        {
            return this._childNodes.Remove(item);
        }

        /// <summary>
        /// Contains and IndexOf test items, while ContainsKey, IndexOfKey and the string indexer
        /// look children up by name.
        /// </summary>
        public bool Contains(T item)
        {
            return this._childNodes.Contains(item);
        }

        public int IndexOf(T item)
        {
            return this._childNodes.IndexOf(item);
        }

        public bool ContainsKey(string key)
        {
            return this._childNodes.ContainsKey(key);
        }

        public int IndexOfKey(string key)
        {
            return this._childNodes.IndexOfKey(key);
        }

        /// <summary>
        /// TryGetItem and GetItem only delegate, so what a missing key gives is decided by
        /// NamedList.
        /// </summary>
        public T TryGetItem(string key)
        {
            return this._childNodes.TryGetItem(key);
        }

        public T1 GetItem<T1>(string key) where T1 : T
        {
            return this._childNodes.GetItem<T1>(key);
        }

        public T GetItem(string key)
        {
            return this._childNodes.GetItem(key);
        }

        public int Count
        {
            get { return this._childNodes.Count; }
        }

        public T this[int index]
        {
            get { return this._childNodes[index]; }
        }

        public bool IsEmpty { get { return this._childNodes.IsEmpty; } }

        public T this[string key]
        {
            get { return this._childNodes[key]; }
        }

        /// <summary>
        /// To lock the OnCollectionChanged callback, because values may change more than once and each change will trigger Updating method to compute things
        /// So we can lock it and manully unlock it, and the callback will only be executed once.
        /// </summary>
        /// <returns></returns>
        public IDisposable LockOnCollectionChanged()
        {
            // Disposing the returned object releases the lock.
            return this._childNodes.LockOnCollectionChanged();
        }
    }
}
