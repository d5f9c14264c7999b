/*
 * Date helpers that step forward to a given weekday, and that test whether a week is the one
 * around a date from a fixed list.
 */
using System;

namespace MelnoDex
{
    public static class DateUtils
    {
        public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime FindNearestMonday(this DateTime date)
        {
            return FindNearestDayOfWeek(date, DayOfWeek.Monday);
        }
        public static DateTime FindNearestDayOfWeek(DateTime date, DayOfWeek dayOfWeek)
        {
            // Moves forward only, and returns the date itself when it already matches, with the
            // time dropped. From a Wednesday, Monday is five days later.
            while (date.DayOfWeek != dayOfWeek)
            {
                date = date.AddDays(1);
            }

            return date.Date;
        }

        public static bool IsFirstWeekOfMonth(DateTime date, DayOfWeek dayOfWeek)
        {
            // True when the next matching weekday, counting the date itself, falls on day 1 to 7
            // of its month.
            return FindNearestDayOfWeek(date, dayOfWeek).Day <= 7;
        }

        public static string GetValidMonthName(string month)
        {
            if (string.IsNullOrWhiteSpace(month)) return month;
            // Needs at least three characters, otherwise Substring throws. "мая" becomes "май";
            // other names are cut to three letters.
            month = month.Substring(0, 3);
            if (month.Equals("мая", StringComparison.OrdinalIgnoreCase))
                return "май";
            return month;
        }

        public static bool IsMemorialWeek(DateTime weekFrom)
        {
            var memorialWeeks = new[] { new DateTime(2019, 04, 19), new DateTime(2020, 04, 07), new DateTime(2023, 04, 04) };
            return IsMemorialWeek(weekFrom, memorialWeeks);
        }

        public static bool IsMemorialWeekend(DateTime weekFrom)
        {
            var memorialWeekends = new[] { new DateTime(2024, 03, 24), new DateTime(2025, 04, 12) };
            return IsMemorialWeek(weekFrom, memorialWeekends);
        }

        private static bool IsMemorialWeek(DateTime weekFrom, DateTime[] memorialWeeks)
        {
            foreach (var memorialWeek in memorialWeeks)
            {
                // Going back seven days and then forward to Monday picks the week that holds the
                // day before the listed date. For a listed Sunday, the window runs from the Monday
                // six days earlier through that Sunday.
                var firstDayOfWeek = FindNearestMonday(memorialWeek.AddDays(-7));
                if (weekFrom >= firstDayOfWeek && weekFrom < firstDayOfWeek.AddDays(7))
                    return true;
            }

            return false;
        }
    }
}
