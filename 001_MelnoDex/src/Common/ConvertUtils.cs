using System.Globalization;

namespace MelnoDex.Common
{
	public static class ConvertUtils
	{
		/// <summary>
		/// Null when the text is not a whole number.
		/// </summary>
		public static int? ConvertToInt(this string value)
		{
			int result;
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (int?)null;
		}

		/// <summary>
		/// Null when the text is not a whole number.
		/// </summary>
		public static long? ConvertToLong(string value)
		{
			long result;
			return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : (long?)null;
		}
	}
}
