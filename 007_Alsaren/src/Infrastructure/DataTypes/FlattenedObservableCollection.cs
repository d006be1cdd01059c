/*
 * Flattens an outer collection of T2 into one observable list of T. The selector maps each outer
 * item to an inner read-only collection of T1, and the generator turns each T1 into a T; results
 * equal to default(T) are skipped. Weak listeners on the outer collection and on every inner
 * collection mirror adds and removes at both levels into this list, and every list change runs on
 * ServiceManager.MainDispatcher. SetSource starts a sync and Disconnect stops it; the
 * _stopSynchronize flag is checked inside each loop so that a fill in progress can be abandoned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace Alsaren.Infrastructure.DataTypes
{
    public class FlattenedObservableCollection<T, T1, T2> : ObservableCollection<T> 
    {
        /// <summary>
        /// Descriptor for the CollectionChanged event, passed to every AddListener and
        /// RemoveListener call on both levels.
        /// </summary>
        private readonly EventDescriptor _collectionChangedEvent =
            TypeDescriptor.GetEvents(typeof (INotifyCollectionChanged))["CollectionChanged"];

        private readonly Dispatcher _dispatcher = ServiceManager.MainDispatcher;

        private readonly DelegatingWeakEventListener _eventListener;
        private readonly Func<T1, T> _generator;

        private readonly DelegatingWeakEventListener _innerCollectionListener;
        /// <summary>
        /// Inner collections currently listened to. The Reset case uses this list because a reset
        /// outer collection no longer exposes the items it had before.
        /// </summary>
        private readonly List<ReadOnlyObservableCollection<T1>> _innerCollections = new List<ReadOnlyObservableCollection<T1>>();
        /// <summary>
        /// Decides whether an inner T1 corresponds to an item of this list. It is needed for
        /// removal because the list holds generated values, not the inner elements themselves.
        /// </summary>
        private readonly Func<T1, T, bool> _removeComparer;
        private readonly Func<T2, ReadOnlyObservableCollection<T1>> _selector;
        private ICollection<T2> _sourceCollection;
        /// <summary>
        /// Set only by Disconnect and cleared only by SetSource; every sync loop checks it and
        /// returns early once it is set.
        /// </summary>
        private bool _stopSynchronize;
        private CancellationTokenSource _tokenSource;

        public FlattenedObservableCollection(Func<T2, ReadOnlyObservableCollection<T1>> innerCollectionSelector,
            Func<T1, T> generator, Func<T1, T, bool> removeComparer)
        {
            _selector = innerCollectionSelector;
            _generator = generator;
            _removeComparer = removeComparer;
            _eventListener = new DelegatingWeakEventListener(new EventHandler<NotifyCollectionChangedEventArgs>(OnCollectionChanged));
            _innerCollectionListener =                
                new DelegatingWeakEventListener(new EventHandler<NotifyCollectionChangedEventArgs>(OnInnerCollectionChanged));
        }

        /// <summary>
        /// Order matters: Disconnect runs while _sourceCollection still points at the old source,
        /// so the old listeners are removed. The list is then emptied before the new token, flag
        /// and source are stored. Passing a null collection leaves the list empty and subscribes to
        /// nothing.
        /// </summary>
        public void SetSource(ReadOnlyObservableCollection<T2> collection, CancellationTokenSource tokenSource = null)
        {
            Disconnect();
            ClearAllItems();

            _tokenSource = tokenSource;
            _stopSynchronize = false;
            _sourceCollection = collection;

            AddOutCollection(collection, true);
        }

        /// <summary>
        /// subscribeChange is true only when called from SetSource. On outer Add and Reset events
        /// the outer subscription already exists, so only the inner collections get new listeners.
        /// </summary>
        private void AddOutCollection(IEnumerable<T2> collection, bool subscribeChange)
        {
            if (collection != null)
            {
                if (subscribeChange)
                {
                    GenericWeakEventManager.AddListener(collection, _collectionChangedEvent, _eventListener);
                }

                foreach (ReadOnlyObservableCollection<T1> innerCollection in collection.Select(_selector))
                {
                    if (_stopSynchronize)
                    {
                        return;
                    }
                    GenericWeakEventManager.AddListener(innerCollection, _collectionChangedEvent, _innerCollectionListener);
                    _innerCollections.Add(innerCollection);
                    foreach (T1 t in innerCollection)
                    {
                        if (_stopSynchronize)
                        {
                            return;
                        }
                        AddItem(t);
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the caller's token source if one was given, raises the stop flag, and
        /// unsubscribes from the outer collection and from each inner collection the selector
        /// currently returns. The list items themselves are not cleared here.
        /// </summary>
        public void Disconnect()
        {
            if (_tokenSource != null)
            {
                _tokenSource.Cancel();
            }

            _stopSynchronize = true;
            if (_sourceCollection != null)
            {
                GenericWeakEventManager.RemoveListener(_sourceCollection, _collectionChangedEvent, _eventListener);
                foreach (ReadOnlyObservableCollection<T1> innerCollection in _sourceCollection.Select(_selector))
                {
                    GenericWeakEventManager.RemoveListener(innerCollection, _collectionChangedEvent,
                                                           _innerCollectionListener);
                }
            }
            _innerCollections.Clear();
            _sourceCollection = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_stopSynchronize)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddOutCollection(e.NewItems.Cast<T2>(), false);

                    break;
                // Removing an outer item unsubscribes its inner collection and then scans the
                // whole list from the end. Each item that _removeComparer matches against any
                // element of that inner collection is removed. Scanning backwards keeps the
                // indices of unvisited items valid after each RemoveAt.
                case NotifyCollectionChangedAction.Remove:
                    foreach (ReadOnlyObservableCollection<T1> innerCollection in e.OldItems.Cast<T2>().Select(_selector))
                    {
                        if (_stopSynchronize)
                        {
                            return;
                        }
                        GenericWeakEventManager.RemoveListener(innerCollection, _collectionChangedEvent,
                                                               _innerCollectionListener);
                        _innerCollections.Remove(innerCollection);
                        for (int i = Count - 1; i >= 0; i--)
                        {
                            if (_stopSynchronize)
                            {
                                return;
                            }
                            RemoveItem(innerCollection, i);
                        }
                    }

                    break;
                // Reset does not say what was removed. So all inner listeners are dropped via
                // _innerCollections, the list is cleared, and everything is rebuilt from the
                // sender, which is the outer collection itself.
                case NotifyCollectionChangedAction.Reset:
                    foreach (ReadOnlyObservableCollection<T1> innerCollection in _innerCollections)
                    {
                        GenericWeakEventManager.RemoveListener(innerCollection, _collectionChangedEvent,
                                                               _innerCollectionListener);
                    }
                    _innerCollections.Clear();
                    ClearAllItems();
                    AddOutCollection((IEnumerable<T2>) sender, false);

                    break;
                default:
                    throw new InvalidOperationException(string.Format("{0} operation is not support.", e.Action));
            }
        }

        /// <summary>
        /// Off the dispatcher thread, the generator call and Add run inside a synchronous
        /// Background-priority Invoke. A generated value equal to default(T), such as null for a
        /// reference type, is dropped.
        /// </summary>
        private void AddItem(T1 innerItem)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(DispatcherPriority.Background, new Action<T1>(item =>
                {
                    T obj = _generator.Invoke(innerItem);
                    if (!Equals(obj, default(T)))
                    {
                        Add(obj);
                    }
                }), innerItem);
                return;
            }

            T tmp = _generator.Invoke(innerItem);
            if (!Equals(tmp, default(T)))
            {
                Add(tmp);
            }
        }

        /// <summary>
        /// Removes the item at index only if some element of innerCollection matches it through
        /// _removeComparer. Callers pass indices from a descending loop, so one removal doesn't
        /// shift the indices still to be checked.
        /// </summary>
        private void RemoveItem(IEnumerable<T1> innerCollection, int index)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(DispatcherPriority.Background, new Action<Context>(context =>
                {
                    if (context.InnerCollection.Any(x => _removeComparer.Invoke(x, this[context.Index])))
                    {
                        RemoveAt(context.Index);
                    }
                }), new Context {Index = index, InnerCollection = innerCollection});
                return;
            }

            if (innerCollection.Any(x => _removeComparer.Invoke(x, this[index])))
            {
                RemoveAt(index);
            }
        }

        private void ClearAllItems()
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.Invoke(DispatcherPriority.Background, new Action(Clear));
                return;
            }

            Clear();
        }

        /// <summary>
        /// Inner Add appends generated items at the end, not at the inner index, so list order
        /// follows arrival order rather than position in the inner collection. Inner Remove tests
        /// every list item, from the last, against the removed elements.
        /// </summary>
        private void OnInnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_stopSynchronize)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (T1 newItem in e.NewItems)
                    {
                        if (_stopSynchronize)
                        {
                            return;
                        }
                        AddItem(newItem);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = Count - 1; i >= 0; i--)
                    {
                        if (_stopSynchronize)
                        {
                            return;
                        }
                        RemoveItem(e.OldItems.Cast<T1>(), i);
                    }
                    break;
                // Move, Replace and Reset on an inner collection throw InvalidOperationException.
                default:
                    throw new InvalidOperationException(string.Format("{0} operation on inner collection is not support."
                        , e.Action));
            }
        }

        #region Nested type: Context

        /// <summary>
        /// Bundles the index and inner collection into the single argument that RemoveItem passes
        /// through Dispatcher.Invoke.
        /// </summary>
        private class Context
        {
            public int Index { get; set; }

            public IEnumerable<T1> InnerCollection { get; set; }
        }

        #endregion
    }
}
