/*
 * Walks the WPF visual tree to find ancestors or descendants of a given type. The parent search
 * climbs one level at a time until a match or the root. The child searches go depth first in
 * child-index order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace vCloud.Windows.Helpers
{
    public static class UIHelper
    {
        /// <summary>
        /// Starts from the parent, so the child itself is never returned even if it is a T. Returns
        /// the nearest matching ancestor, or null once GetParent returns null at the top of the
        /// tree.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child)
    where T : DependencyObject
        {
            //get parent item
            var parentObject = VisualTreeHelper.GetParent(child);

            //we’ve reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we’re looking for
            var parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }
            else
            {
                //use recursion to proceed with next level
                return FindVisualParent<T>(parentObject);
            }
        }

        /// <summary>
        /// Returns the first match in depth-first preorder, so a match deep under child 0 wins over
        /// a direct match at child 1. The starting object is not tested, and null means nothing
        /// matched.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj)
            where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }


        /// <summary>
        /// Lazy depth-first enumeration. Children of a match are still searched, so nested matches
        /// are yielded too, each parent before its descendants. The tree is walked again on every
        /// enumeration.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null && child is T)
                {
                    yield return (T)child;
                }

                foreach (T childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }
    }
}
