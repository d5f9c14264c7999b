using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TeoSchool.Code.Extensions
{
	public static class UIElementCollectionExtensions
	{
		/// <summary>
		/// Removes every child of type T that matches the predicate; children of other types stay.
		/// </summary>
		public static void Remove<T>(this UIElementCollection children, Func<T, bool> predicate)
		{
			foreach (var child in children.OfType<T>().Where(predicate).ToList())
				children.Remove((UIElement)(object)child);
		}
	}
}
