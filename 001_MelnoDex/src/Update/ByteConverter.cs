/*
 * Formats a byte count as a short size string. It picks gigabytes, megabytes or kilobytes with up
 * to two decimals in the UI culture, or plain bytes; the two-argument overload can append a
 * per-second suffix.
 */
using System.Globalization;

namespace MelnoDex.Update
{
	public static class ByteConverter
	{
		public const double KilobyteSize = 1024;
		public const double MegabyteSize = 1024 * KilobyteSize;
		public const double GigabyteSize = 1024 * MegabyteSize;

		public const string ByteSuffix = " b";
		public const string KilobyteSuffix = " Kb";
		public const string MegabyteSuffix = " Mb";
		public const string GigabyteSuffix = " Gb";
		/// <summary>
		/// Суффикс для отображения числа в виде скорости (в секунду)
		/// </summary>
		public const string PerSecondSuffix = "/s";

		public static string ConvertToString(long bytes)
		{
			if (bytes < 0)
				return string.Empty;
			// The comparisons are strict, so exactly 1024 gives "1024 b" while 1536 gives "1.5 Kb"
			// in a dot-decimal culture. Negative counts give an empty string.
			if (bytes > GigabyteSize)
				return FormatNumber(bytes / GigabyteSize) + GigabyteSuffix;
			if (bytes > MegabyteSize)
				return FormatNumber(bytes / MegabyteSize) + MegabyteSuffix;
			if (bytes > KilobyteSize)
				return FormatNumber(bytes / KilobyteSize) + KilobyteSuffix;
			return bytes + ByteSuffix;
		}

		/// <summary>
		/// Преобразование числа к строке в виде размера файла
		/// </summary>
		/// <param name="bytes"></param>
		/// <param name="perSecond"></param>
		/// <returns></returns>
		public static string ConvertToString(long bytes, bool perSecond)
		{
			var stringRepresentaition = ConvertToString(bytes);
			if (!perSecond)
				return stringRepresentaition;
			return stringRepresentaition + PerSecondSuffix;
		}

		private static string FormatNumber(double number)
		{
			return number.ToString("0.##", CultureInfo.CurrentUICulture);
		}
	}
}
