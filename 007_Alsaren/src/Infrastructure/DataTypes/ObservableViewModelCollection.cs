/*
 * Keeps a list of view models mirrored onto a read-only model collection. The constructor builds
 * one view model per model through the factory and then subscribes weakly to the source's
 * CollectionChanged. Each change event is marshalled to ServiceManager.MainDispatcher and replayed
 * by index, so positions stay aligned with the source. ResetSource switches to a new source,
 * rebuilding the items while SuppressCollectionChangedEvent is set and then calling Refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Infrastructure.DataTypes
{
    public class ObservableViewModelCollection<TViewModel, TModel> : CustomObservableCollection<TViewModel>
    {
        private readonly EventDescriptor _collectionChangedEvent =
            TypeDescriptor.GetEvents(typeof (INotifyCollectionChanged))["CollectionChanged"];

        private readonly DelegatingWeakEventListener _eventListener;

        private readonly Func<TModel, TViewModel> _viewModelFactory;

        private ReadOnlyObservableCollection<TModel> _source;

        /// <summary>
        /// Private, so outside code can only build an instance from a source and a factory.
        /// </summary>
        private ObservableViewModelCollection()
        {
        }

        public ObservableViewModelCollection(ReadOnlyObservableCollection<TModel> source,
            Func<TModel, TViewModel> viewModelFactory) :
                base(from model in source select viewModelFactory(model))
        {
            _source = source;
            _viewModelFactory = viewModelFactory;

            _eventListener = new DelegatingWeakEventListener(
                new EventHandler<NotifyCollectionChangedEventArgs>(OnSourceCollectionChanged));
            GenericWeakEventManager.AddListener(_source, _collectionChangedEvent, _eventListener);
        }

        /// <summary>
        /// A null source only unsubscribes from the current source; the existing items and _source
        /// are left as they were.
        /// </summary>
        public void ResetSource(ReadOnlyObservableCollection<TModel> source)
        {
            if(_source!=null)
            {
                GenericWeakEventManager.RemoveListener(_source, _collectionChangedEvent, _eventListener);
            }
            if (source != null)
            {
                Clear();
                SuppressCollectionChangedEvent = true;
                foreach (TModel model in source)
                {
                    Add(CreateViewModel(model));
                }
                SuppressCollectionChangedEvent = false;
                Refresh();
                _source = source;
                GenericWeakEventManager.AddListener(_source, _collectionChangedEvent, _eventListener);
            }
        }

        #region Protected Methods:

        /// <summary>
        /// Override to customise view model creation. Every path that adds items from models goes
        /// through this method, except the public constructor, which calls the factory directly.
        /// </summary>
        protected virtual TViewModel CreateViewModel(TModel model)
        {
            return _viewModelFactory.Invoke(model);
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher dispatcher = ServiceManager.MainDispatcher;
            // Events raised off the dispatcher thread are re-dispatched through the synchronous
            // Invoke, so the raising thread waits until the update on the main dispatcher
            // finishes.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action<NotifyCollectionChangedEventArgs>(OnSourceCollectionChanged), e);
            }
            else
            {
                OnSourceCollectionChanged(e);
            }
        }

        private void OnSourceCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        Insert(e.NewStartingIndex + i, CreateViewModel((TModel) e.NewItems[i]));
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    if (e.OldItems.Count == 1)
                    {
                        Move(e.OldStartingIndex, e.NewStartingIndex);
                    }
                    else
                    {
                        // A multi-item move copies the block out first, then removes it one slot
                        // at a time at OldStartingIndex as later items shift down, then reinserts
                        // it from NewStartingIndex. For example, moving 2 items from index 1 to 3
                        // removes index 1 twice and then inserts at 3 and 4.
                        var items = this.Skip(e.OldStartingIndex).Take(e.OldItems.Count).ToList();

                        for (int i = 0; i < e.OldItems.Count; i++) RemoveAt(e.OldStartingIndex);
                        for (int i = 0; i < items.Count; i++) Insert(e.NewStartingIndex + i, items[i]);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++) RemoveAt(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Replace drops the old items at their index, then falls into Add to insert
                    // the new ones at NewStartingIndex.
                    for (int i = 0; i < e.OldItems.Count; i++) RemoveAt(e.OldStartingIndex);
                    goto case NotifyCollectionChangedAction.Add;

                case NotifyCollectionChangedAction.Reset:
                    Clear();
                    // NewItems is read only when supplied; otherwise Reset leaves the collection
                    // empty.
                    if (e.NewItems != null)
                    {
                        for (int i = 0; i < e.NewItems.Count; i++) Add(CreateViewModel((TModel) e.NewItems[i]));
                    }
                    break;
            }
        }

        #endregion
    }
}
