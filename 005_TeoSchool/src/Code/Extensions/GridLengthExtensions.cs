using System.Windows;

namespace TeoSchool.Code.Extensions
{
	public static class GridLengthExtensions
	{
		/// <summary>
		/// A zero pixel height hides a row or column.
		/// </summary>
		public static GridLength Empty() => new GridLength(0, GridUnitType.Pixel);

		/// <summary>
		/// Sizes a row or column to its content.
		/// </summary>
		public static GridLength Auto() => GridLength.Auto;
	}
}
