/*
 * Chooses the row style for a meeting week in a list, checking in this order: weeks not studied
 * (skipped, congress or event song), then unloaded weeks when any week is loaded, then valid
 * weeks, with the current week highlighted, and finally errors. The loaded flag and the current
 * week are computed once, when the type is first used, so later changes to settings or to the
 * clock do not reach them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelnoDex;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code.Styles
{
    public class MeetStyleSelector : StyleSelector
    {
        private static readonly bool HasLoadedWeek;
        private static readonly DateTime CurrentWeek;

        static MeetStyleSelector()
        {
            HasLoadedWeek = MainSettings.Current.Meets.Any(meet => meet.Value.Loaded);
            var date = DateTime.Today;
            // The current week is the Monday that DateUtils finds from six days before today;
            // later comparisons use only its date part.
            date = DateUtils.FindNearestMonday(date.AddDays(-6));

            CurrentWeek = date.Date;
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var meet = (MeetInfo) item;

            if (meet.SkipWeek || meet.Congress || meet.EventSong)
            {
                return GetStyleResource("NotStudyListViewRow", meet.IsFirstWeek);
            }
            if (HasLoadedWeek && !meet.Loaded)
            {
                return GetStyleResource("DefaultListViewItemRow", meet.IsFirstWeek);
            }
            if (meet.IsValidWeek)
            {
                return meet.WeekFrom.Date == CurrentWeek
                    ? GetStyleResource("GreenListViewRow", meet.IsFirstWeek)
                    : GetStyleResource("DefaultListViewItemRow", meet.IsFirstWeek);
            }
            return GetStyleResource("ErrorListViewRow", meet.IsFirstWeek);
        }

        private static Style GetStyleResource(string resourceName, bool isFirstWeek)
        {
            // Rows for a first week ask for the same resource name with a WithTopBorder suffix and
            // fall back to the plain name.
            return (Style) 
                   (Application.Current.FindResource(resourceName + (isFirstWeek ? "WithTopBorder" : string.Empty)) 
                    ?? Application.Current.FindResource(resourceName));
        }
    }
}
