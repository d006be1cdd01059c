using System.Windows;
using System.Windows.Controls;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary>
    /// An item container that creates further TreeListViewItem containers for nested children and
    /// scrolls into view once it has loaded.
    /// </summary>
    public class TreeListViewItem : TreeViewItem
    {
        private TreeListView _listView;
        static TreeListViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (TreeListViewItem),
                new FrameworkPropertyMetadata(typeof (TreeListViewItem)));
        }

        public TreeListViewItem()
        {
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Event handler for Loaded event.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes the "Loaded" event.
            Loaded -= OnLoaded;

            // The owning list is looked up at load time. If none is found, later scroll requests
            // use the element's own BringIntoView.
            _listView = Utility.GetParentObject<TreeListView>(this);

            // If the Owner listView allows this item auto resize, requests to bring this item into view.
            bool allowAutoResisze = TreeListView.GetAllowAutoResize(this);
            if (allowAutoResisze)
            {
                RequestToBringIntoView();
            }
        }

        /// <summary>
        /// Override the GetContainerForItemOverride method.
        /// </summary>
        /// <returns>The new container object.</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        /// <summary>
        /// Overrides the IsItemItsOwnContainerOverride method.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>True if it is own container.</returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        #region internal methods

        internal void RequestToBringIntoView()
        {
            // Hidden items are not scrolled to, so collapsed subtrees do not move the viewport.
            if (IsVisible)
            {
                if (_listView != null)
                {
                    // The request goes through the list's timer, so a burst of newly loaded items
                    // produces only one scroll.
                    _listView.BringInToView(this);
                }
                else
                {
                    this.BringIntoView();
                }
            }
        }
        #endregion // internal methods
    }
}
