/*
 * Attaches drag-and-drop reordering to a `ListBox` whose visual tree contains a
 * `CustomerLayoutPanel`. On Loaded it hooks preview mouse down, move and up; on Unloaded it
 * unhooks them. Mouse down finds the item container under the pointer and calls `BeginDrag`, move
 * calls `DragMove`, and up calls `EndDrag` and clears the item. Every handler does nothing while
 * `EnableDrag` is false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using Alsaren.Presentation.Controls.Commons;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Config
{
    public class ListBoxDragBehavior : Behavior<ListBox>
    {
        public static readonly DependencyProperty EnableDragProperty =
            DependencyProperty.Register("EnableDrag", typeof(bool), typeof(ListBoxDragBehavior), new PropertyMetadata(default(bool)));

        /// <summary>
        /// Holds the item container picked on mouse down; it is shared by the move and up handlers
        /// until the drop clears it.
        /// </summary>
        private FrameworkElement _dragItem;
        private readonly ScrollViewerScrollableBreaker _scrollViewerScrollableBreaker = new ScrollViewerScrollableBreaker();

        public bool EnableDrag
        {
            get { return (bool)GetValue(EnableDragProperty); }
            set { SetValue(EnableDragProperty, value); }
        }

        /// <summary>
        /// The mouse handlers are tied to Loaded and Unloaded, so they are added on each load and
        /// removed on each unload instead of being stacked.
        /// </summary>
        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded += OnAssociatedObjectLoaded;
                AssociatedObject.Unloaded += OnAssociatedObjectUnLoaded;
            }
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            Register();
        }

        private void Register()
        {
            if (AssociatedObject != null && AssociatedObject.Items != null)
            {
                AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
                AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
                AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;
            }
        }

        private void UnRegister()
        {
            if (AssociatedObject != null && AssociatedObject.Items != null)
            {
                AssociatedObject.PreviewMouseDown -= AssociatedObjectOnPreviewMouseDown;
                AssociatedObject.PreviewMouseMove -= AssociatedObjectOnPreviewMouseMove;
                AssociatedObject.PreviewMouseUp -= AssociatedObjectOnPreviewMouseUp;
            }
        }

        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!EnableDrag)
            {
                return;
            }

            var items = (ItemsControl)sender;
            if (_dragItem != null && items != null)
            {
                // The panel is looked up again on every event by searching the list box's visual
                // tree, so handlers wait until the template has produced it.
                var panel = FindChild<CustomerLayoutPanel>(items);
                if (panel != null)
                {
                    var point = e.GetPosition(_dragItem);
                    var pointToDropTarget = e.GetPosition(panel);
                    // The drop receives the pointer both relative to the dragged item and relative
                    // to the panel. `_dragItem` is cleared only when a panel was found.
                    panel.EndDrag(_dragItem, point, pointToDropTarget);
                    _dragItem = null;
                }
            }
        }

        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!EnableDrag)
            {
                return;
            }

            var items = (ItemsControl)sender;
            if (_dragItem != null && items != null)
            {
                var panel = FindChild<CustomerLayoutPanel>(items);
                if (panel != null)
                {
                    var point = e.GetPosition(_dragItem);
                    var pointToDropTarget = e.GetPosition(panel);
                    panel.DragMove(_dragItem, point, pointToDropTarget);
                }
            }
        }

        private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!EnableDrag)
            {
                return;
            }

            var items = (ItemsControl)sender;
            if (items != null)
            {
                var panel = FindChild<CustomerLayoutPanel>(items);
                if (panel != null)
                {
                    // Maps the clicked element to its item container. A click outside any item
                    // gives null, which resets `_dragItem` and starts no drag.
                    _dragItem = items.ContainerFromElement(e.OriginalSource as DependencyObject) as FrameworkElement;
                    if (_dragItem != null)
                    {
                        var point = e.GetPosition(_dragItem);
                        var pointToDropTarget = e.GetPosition(panel);
                        panel.BeginDrag(_dragItem, point);
                    }
                }
            }
        }

        private void OnAssociatedObjectUnLoaded(object sender, RoutedEventArgs e)
        {
            UnRegister();
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
                AssociatedObject.Unloaded -= OnAssociatedObjectUnLoaded;
            }
        }

        /// <summary>
        /// Searches depth first in child order and returns the first descendant of type `T`. The
        /// parent itself is not tested; a null parent or no match gives null.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent)
            where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            T childFound = null;
            var nChildCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < nChildCount; i++)
            {
                var dependencyObject = VisualTreeHelper.GetChild(parent, i);
                if (!(dependencyObject is T))
                {
                    childFound = FindChild<T>(dependencyObject);
                    if (childFound != null)
                    {
                        break;
                    }
                }
                else
                {
                    childFound = (T)dependencyObject;
                    break;
                }
            }

            return childFound;
        }
    }
}
