/*
 * Converts a bool to WPF Visibility, mapping false to Collapsed so the element takes no layout
 * space.
 */
using System.Windows;

namespace TeoSchool.Code.Extensions
{
	public static class BooleanExtensions
	{
		public static Visibility ToVisibility(this bool value) =>
			value ? Visibility.Visible : Visibility.Collapsed;
	}
}
