/*
 * Lets a bulk update run silently: set SuppressCollectionChangedEvent, change the items, clear it,
 * then call Refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Alsaren.Infrastructure.DataTypes
{
    /// <summary>
    /// An ObservableCollection whose change events can be held back during a bulk update; Refresh
    /// then tells listeners to re-read the whole list.
    /// </summary>
    public class CustomObservableCollection<T> : ObservableCollection<T>
    {
        public CustomObservableCollection()
        {
        }

        public CustomObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// While this is true, items still change, but neither CollectionChanged nor
        /// PropertyChanged is raised.
        /// </summary>
        public bool SuppressCollectionChangedEvent { get; set; }

        /// <summary>
        /// Raises the same notices ObservableCollection raises for a change, with Reset so that
        /// listeners reload the whole list. If suppression is still on, it raises nothing.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!SuppressCollectionChangedEvent)
            {
                base.OnCollectionChanged(e);
            }
        }

        /// <summary>
        /// Property notices are held back too, so bindings to Count stay stale until Refresh.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!SuppressCollectionChangedEvent)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
