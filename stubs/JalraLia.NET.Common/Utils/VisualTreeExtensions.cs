// Stand-in for the maker's shared library (JalraLia.NET.Common): walks of the WPF visual tree.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace JalraLia.NET.Common.Utils
{
    public static class VisualTreeExtensions
    {
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (T descendant in child.FindChildren<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
