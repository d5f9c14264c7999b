/*
 * Turns the day and month text of a week title into a DateTime for a fixed year and culture. The
 * month text is normalized by DateUtils.GetValidMonthName, then parsed exactly as day, abbreviated
 * month and four-digit year.
 */
using System;
using System.Globalization;
using MelnoDex;
using TeoSchool.Annotations;

namespace TeoSchool.Code.Parser
{
	public class MeetWeekDateParser
	{
		public CultureInfo Culture { get;  }
		public int Year { get; }

		public MeetWeekDateParser([NotNull] CultureInfo culture, int year)
		{
			if (year <= 2000)
				throw new ArgumentOutOfRangeException(nameof(year));
			Culture = culture ?? throw new ArgumentNullException(nameof(culture));
			Year = year;
		}

		public DateTime GetDate(string day, string month)
		{
			return DateTime.ParseExact($"{day} {DateUtils.GetValidMonthName(month)} {Year}", "d MMM yyyy", Culture);
		}
	}
}
