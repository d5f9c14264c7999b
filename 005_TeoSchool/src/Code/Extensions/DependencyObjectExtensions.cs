/*
 * Walks up the WPF visual tree to find the nearest ancestor of a requested type.
 */
using System.Windows;
using System.Windows.Media;

namespace TeoSchool.Code.Extensions
{
	public static class DependencyObjectExtensions
	{
		public static T FindParent<T>(this DependencyObject parent) where T : DependencyObject
		{
			if (parent == null) return null;

			var parentDependencyObject = VisualTreeHelper.GetParent(parent);
			if (parentDependencyObject is T t)
				return t;

			// The starting object itself is never matched, and the recursion ends with null once
			// GetParent reaches the root.
			return FindParent<T>(parentDependencyObject);
		}
	}
}
