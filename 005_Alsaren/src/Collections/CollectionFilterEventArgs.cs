namespace Alsaren.Collections
{
    using System;

    /// Event args provided by a CollectionView's Filter event.
    public class CollectionFilterEventArgs : EventArgs
    {
        private readonly object _item;

        /// The item that needs filtering.
        public object Item
        {
            get { return _item; }
        }

        /// Whether or not the item should be accepted or rejected.
        public bool Accepted { get; set; }

        /// Constructs a CollectionFilterEventArgs.
        public CollectionFilterEventArgs(object item)
        {
            _item = item;
            // Items start accepted, so a handler only has to set Accepted to false to reject one.
            Accepted = true;
        }
    }
}
