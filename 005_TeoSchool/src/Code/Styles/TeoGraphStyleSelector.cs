/*
 * Styles student rows while people are being picked for one week. In a congress week every row
 * gets the not-study style. Students already assigned that week get the error style and a tooltip
 * naming their part, and past collaborators or listed names get the green style. Setting CheckWeek
 * looks up the meeting and caches it in checkMeet, so it has to be set before any row is styled.
 * The three styles are read from application resources when the type initializes, so
 * Application.Current and those resources must exist by then.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Extensions;

namespace TeoSchool.Code.Styles
{
    public class TeoGraphStyleSelector : StyleSelector
    {
        private static readonly Style ErrorListViewRowStyle = (Style) Application.Current.FindResource("ErrorListViewRow");
        private static readonly Style GreenListViewRowStyle = (Style) Application.Current.FindResource("GreenListViewRow");
        private static readonly Style NotStudyListViewRowStyle = (Style) Application.Current.FindResource("NotStudyListViewRow");

        private MeetInfo checkMeet;
        private System.DateTime checkWeek;
        
        public List<string> CollaboratorStudentNames { get; set; }
        
        public Dictionary<Student, System.DateTime> CollaboratorStudents { get; set; }

        public System.DateTime CheckWeek
        {
            get => checkWeek;
            // This setter is the only place checkMeet is assigned, which keeps it matched to the
            // week.
            set { checkWeek = value; checkMeet = MainSettings.FindMeetByDate(value); }
        }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Student student = (Student) item;

            if (checkMeet.Congress)
            {
                return NotStudyListViewRowStyle;
            }

            if (checkMeet.HasStudentToday(student))
            {
                container.SetCurrentValue(FrameworkElement.ToolTipProperty, GetStudentLessonInfo(student));
                return ErrorListViewRowStyle;
            }

            // The match is by Student key, and the tooltip shows the last pairing date in long
            // date format ("D").
            if (CollaboratorStudents?.ContainsKey(student) ?? false)
            {
                if (container is ListViewItem viewItem)
                {
                    viewItem.ToolTip =
                        "Последний раз был напарником " + CollaboratorStudents[student].ToString("D");
                }

                return GreenListViewRowStyle;
            }

            if (CollaboratorStudentNames?.Contains(student.SmallName) == true)
            {
                return GreenListViewRowStyle;
            }

            return base.SelectStyle(item, container);
        }

        private string GetStudentLessonInfo(Student student)
        {
            // A student's position in an id array gives the part: an index in BrotherIds is cast
            // to StudentNumber, and an index in any room array is cast to LessonType, so index 2
            // in Room2StudentIds maps to LessonType value 2. When the student is in none of them,
            // the tooltip is empty.
            if (checkMeet.BrotherIds.TryFindIndex(student.Id, out int index))
            {
                return ((StudentNumber)index).GetBrotherLessonDisplayName();
            }
            if (checkMeet.Room1StudentIds.TryFindIndex(student.Id, out index))
            {
                return ((LessonType)index).GetDisplayName();
            }
            if (checkMeet.Room2StudentIds.TryFindIndex(student.Id, out index))
            {
                return ((LessonType)index).GetDisplayName();
            }
            if (checkMeet.Room3StudentIds.TryFindIndex(student.Id, out index))
            {
                return ((LessonType)index).GetDisplayName();
            }
            return "";
        }
    }
}
