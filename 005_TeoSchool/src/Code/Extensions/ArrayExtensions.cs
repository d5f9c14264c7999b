/*
 * Array helper extensions for joining, zeroing, searching, bounds-checked reading and index-based
 * writing.
 */
using System;
using System.Linq;

namespace TeoSchool.Code.Extensions
{
	public static class ArrayExtensions
	{
		public static string Join<T>(this T[] array, string separator)
		{
			return string.Join(separator, array);
		}

		/// <summary>
		/// Очищает массив
		/// </summary>
		public static void Clear<T>(this T[] array)
		{
			// A null array is ignored instead of throwing.
			if (array == null) return;
			Array.Clear(array, 0, array.Length);
		}

		/// <summary>
		/// Поиск в массиве элемента
		/// </summary>
		public static bool TryFindIndex<T>(this T[] array, T searchItem, out int index)
		{
			// IndexOf gives -1 when the item is absent, so the out index is -1 whenever false is
			// returned.
			index = Array.IndexOf(array, searchItem);
			return index >= 0;
		}

		public static T TryGetAt<T>(this T[] array, int index)
		{
			// A null array or an out-of-range index yields default(T); for example, index 3 on a
			// 3-element array returns default.
			if (array == null || index < 0 || index >= array.Length)
				return default;
			return array[index];
		}

		public static void SetAt<T>(this T[] array, int index, T value)
		{
			if (array == null)
				return;

			if (array.Length <= index)
				Array.Resize(ref array, index + 1);

			array[index] = value;
		}
	}
}
