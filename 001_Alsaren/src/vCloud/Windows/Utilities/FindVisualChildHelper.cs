/*
 * Depth-first search under obj for the first visual descendant of type T. Each child is tested
 * before its own children, and an earlier child's subtree before later siblings; returns null when
 * none matches.
 */
using System.Windows;
using System.Windows.Media;

namespace vCloud.Windows.Utilities
{
    public static class FindVisualChildHelper
    {
        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }
    }
}
