/*
 * Extension methods that list the ancestors of a chosen type, walking either the visual or the
 * logical tree. Both delegate to one lazy iterator and differ only in the parent lookup they pass
 * in. No walking happens until the result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace IOT.Common.WPFCore.Extensions
{
    public static class DependencyObjectExtensions
    {
        public static IEnumerable<T> FindVisualAncestors<T>(this DependencyObject element) where T : DependencyObject
        {
            return FindAncestors<T>(element, VisualTreeHelper.GetParent);
        }

        public static IEnumerable<T> FindLogicalAncestors<T>(this DependencyObject element) where T : DependencyObject
        {
            return FindAncestors<T>(element, LogicalTreeHelper.GetParent);
        }

        // Walks up one tree and yields the ancestors of type T, nearest first.
        private static IEnumerable<T> FindAncestors<T>(DependencyObject element, Func<DependencyObject, DependencyObject> getParent) where T : DependencyObject
        {
            // The walk starts at the parent, so the element itself is never returned, even when it
            // is a T. It ends when the parent lookup returns null.
            for (DependencyObject parent = getParent(element); parent != null; parent = getParent(parent))
            {
                // Ancestors of other types are skipped, but the walk continues past them.
                T ancestor = parent as T;
                if (ancestor != null)
                {
                    yield return ancestor;
                }
            }
        }
    }
}
