/*
 * Styles student rows against one meeting shared through the static CurrentMeetInfo. The chairman
 * is checked first, then students with a part that week, then the strike style for congress or
 * event-song weeks. When no CurrentMeetInfo is set, every check is skipped and the base result is
 * used.
 */
using System.Windows;
using System.Windows.Controls;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code.Styles
{
    public class StudentStyleSelector : StyleSelector
    {
        public static MeetInfo CurrentMeetInfo { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Student student = (Student) item;

            // The cast to object makes this a reference comparison, which bypasses any overloaded
            // == on Student.
            if ((object) CurrentMeetInfo?.ChairmanBrother == student)
            {
                return GetStyleResource("ChairmanViewRow");
            }

            if (CurrentMeetInfo?.HasStudentToday(student) ?? false)
            {
                return GetStyleResource("HasLessonViewRow");
            }

            if (CurrentMeetInfo?.Congress == true || CurrentMeetInfo?.EventSong == true)
            {
                return GetStyleResource("StrikeViewRow");
            }

            return base.SelectStyle(item, container);
        }

        private static Style GetStyleResource(string resourceName)
        {
            return (Style) Application.Current.FindResource(resourceName);
        }
    }
}
