/*
 * Provides DateTime helpers for meeting dates, week numbers from the current culture's calendar
 * and an eight-digit date key.
 */
namespace TeoSchool.Code
{
    using System;
    using System.Globalization;
    using MelnoDex;

    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns weekFrom unchanged unless the settings ask for the real meeting day, which is
        /// then found from MeetDay.
        /// </summary>
        public static DateTime ToMeetDate(this DateTime weekFrom)
        {
            if (MainSettings.Current.UseRealDateVsWeekFrom == false)
                return weekFrom;

            return DateUtils.FindNearestDayOfWeek(weekFrom, MainSettings.Current.MeetDay);
        }

        public static int GetWeekOfYear(this DateTime date)
        {
            var currentCulture = DateTimeFormatInfo.CurrentInfo ?? CultureInfo.CurrentCulture.DateTimeFormat;
            return currentCulture.Calendar.GetWeekOfYear(date, currentCulture.CalendarWeekRule, currentCulture.FirstDayOfWeek);
        }

        public static int GetWeekOfMonth(this DateTime date)
        {
            // Example: a date in week 14, when the Monday found for the month's 1st falls in week
            // 13, gives 14 - 13 + 1 = 2.
            return date.GetWeekOfYear() - DateUtils.FindNearestMonday(new DateTime(date.Year, date.Month, 1)).GetWeekOfYear() + 1;
        }

        public static string ToYearMonthDayString(this DateTime date)
        {
            return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }
    }
}
