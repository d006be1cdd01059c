/*
 * Provides an attached property that, when set true on a ListBox, scrolls it to the end whenever
 * its items change. The state lives in static fields, so only the ListBox whose property changed
 * most recently is tracked and scrolled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace vCloud.Windows.Utilities
{
    public static class ScrollToEndBehavior
    {
        public static readonly DependencyProperty IsScrollToEndAutoProperty =
            DependencyProperty.RegisterAttached("IsScrollToEndAuto", typeof(bool), typeof(ScrollToEndBehavior),
                new UIPropertyMetadata(false, OnIsScrollToEndAutoChanged));

        private static ListBox _listBox;

        private static ScrollViewer _scrollViewer;

        public static bool GetIsScrollToEndAuto(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsScrollToEndAutoProperty);
        }

        public static void SetIsScrollToEndAuto(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsScrollToEndAutoProperty, value);
        }

        private static void OnIsScrollToEndAutoChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            if (depObj is ListBox listBox)
            {
                if (!(e.NewValue is bool newValue)) return;
                _listBox = listBox;
                // Clearing the cached ScrollViewer makes the next item change search the visual
                // tree of this ListBox again.
                _scrollViewer = null;
                if (newValue)
                    listBox.ItemContainerGenerator.ItemsChanged += ItemContainerGenerator_ItemsChanged;
                else
                    listBox.ItemContainerGenerator.ItemsChanged -= ItemContainerGenerator_ItemsChanged;
            }
        }

        private static void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            if (_listBox is null) return;
            if (_scrollViewer is null)
            {
                // The ScrollViewer is looked up only when items change, because the template may
                // not be applied yet when the property is set. If none is found, the search
                // repeats on the next change.
                _scrollViewer = FindVisualChildHelper.FindVisualChild<ScrollViewer>(_listBox);
            }

            if (_scrollViewer is null) return;
            _scrollViewer.ScrollToEnd();
        }
    }
}
