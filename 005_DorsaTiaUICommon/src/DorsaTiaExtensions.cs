/*
 * Adds three small extension helpers for WPF code: capitalizing the first character of a string,
 * walking up the visual tree to the nearest ancestor of a given type, and writing an exception to
 * the debug output under a category name.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace DorsaTia.UI.Common
{
    public static class DorsaTiaExtensions
    {
        public static string UppercaseFirst(this string text)
        {
            // Null and empty strings come back unchanged; otherwise only the first character
            // changes, so "clip" gives "Clip".
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// The nearest visual parent of type T, or null.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            // The walk starts at the parent, so the element itself is never returned, even when it
            // is a T.
            do
            {
                element = VisualTreeHelper.GetParent(element);
            }
            while (element != null && !(element is T));
            return (T)element;
        }

        public static void DebugEx(this Exception exception, string source)
        {
            Debug.WriteLine(exception, source);
        }
    }
}
