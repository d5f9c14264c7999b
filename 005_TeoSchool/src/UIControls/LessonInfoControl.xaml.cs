/*
 * Shows one student's meeting assignment as a card. SetupTemplate sizes and hides panels from the
 * current template settings. FillValues then writes the student, partner, skill or lesson and
 * optional previous comments from the held StudentLessonInfo. Because FillValues runs second, it
 * can override what SetupTemplate set, such as the lesson header and the time column width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls
{
    public partial class LessonInfoControl : UserControl
    {
        private readonly StudentLessonInfo studentLessonInfo;

        /// <summary>
        /// Builds a placeholder assignment for the current meeting, first skill part and first
        /// room, but runs neither SetupTemplate nor FillValues, so the card keeps only what the
        /// XAML declares.
        /// </summary>
        public LessonInfoControl()
        {
            studentLessonInfo = new StudentLessonInfo(MeetInfo.CurrentMeet, LessonNumber.SkillsFirst, RoomNumber.FirstRoom);
            InitializeComponent();
        }

        public LessonInfoControl(StudentLessonInfo studentLessonInfo)
        {
            this.studentLessonInfo = studentLessonInfo;
            // InitializeComponent must come first because both following calls write to elements
            // it creates.
            InitializeComponent();
            SetupTemplate();
            FillValues();
        }

        private void FillValues()
        {
            tbSpeechName.Text = studentLessonInfo.SpeechDisplayName;

            templateStudent.Value = GetStudentName(studentLessonInfo.Student?.FullName);
            templateSubject.Value = studentLessonInfo.CurrentSubject;
            // Visible only when the template keeps the summary and the assignment is not for male
            // students only.
            pnlWhatsNew.Visibility = MainSettings.CurrentTemplate.HideLessonSummary 
                ? Visibility.Collapsed 
                : studentLessonInfo.IsOnlyForMale 
                    ? Visibility.Collapsed 
                    : Visibility.Visible;

            templatePartner.Visibility = studentLessonInfo.LessonNumber == LessonNumber.FirstBibleReading ? Visibility.Collapsed : Visibility.Visible;
            // With replaceEmpty set, a missing partner yields 50 spaces, so the partner line keeps
            // a blank run instead of empty text.
            templatePartner.Value = GetStudentName(studentLessonInfo.Partner?.FullName, true);
            // For weeks after 2018 the skill is shown, and its header replaces any header
            // SetupTemplate set. If the history has no skill, number and name stay unset and
            // Lesson is not tried. For earlier weeks Lesson is used and SetupTemplate's header
            // stands.
            if (studentLessonInfo.WeekFrom.Year > 2018)
            {
                templateLesson.Header = "Навык:";
                if (studentLessonInfo.LessonHistory?.Skill != null)
                {
                    templateLesson.Value = studentLessonInfo.LessonHistory.Skill.Number.ToString();
                    templateLessonName.Value = studentLessonInfo.LessonHistory.Skill.Subject;
                }
            }
            else if (studentLessonInfo.LessonHistory?.Lesson != null)
            {
                templateLesson.Value = studentLessonInfo.LessonHistory.Lesson.Number.ToString();
                templateLessonName.Value = studentLessonInfo.LessonHistory.Lesson.Subject;
            }

            if (MainSettings.CurrentTemplate.ShowLastComments)
            {
                var comments = studentLessonInfo.Student?.GetPrevLessonComments(studentLessonInfo.WeekFrom);
                if (!String.IsNullOrEmpty(comments))
                {
                    // The comments are wrapped in parentheses, so "good" shows as "(good)". Null
                    // or empty comments, including a missing student, leave the extra text
                    // untouched.
                    templateLessonName.AdditionalInfo = $"({comments})";
                }
            }

            // A first Bible reading has no partner or time slot: the alternate next-lesson field
            // replaces the normal one, and the time column sized by SetupTemplate shrinks to zero.
            if (studentLessonInfo.LessonNumber == LessonNumber.FirstBibleReading)
            {
                templateSubject.Visibility = templateTime.Visibility = Visibility.Collapsed;
                templatePartner.Visibility = Visibility.Collapsed;
                templateNextLesson.Visibility = Visibility.Collapsed;
                templateNextLesson1.Visibility = Visibility.Visible;

                columnTime.Width = new System.Windows.GridLength(0);
            }
            templateSubject.Visibility = Visibility.Collapsed;  // Тема никогда не выводится
        }

        private void SetupTemplate()
        {
            columnTime.Width = new System.Windows.GridLength(MainSettings.CurrentTemplate.TimeWidth);
            SetupControlWidth(borderPanel1, MainSettings.CurrentTemplate.Panel1Width);
            SetupControlWidth(borderPanel2, MainSettings.CurrentTemplate.Panel2Width);
            SetupControlWidth(borderPanel3, MainSettings.CurrentTemplate.Panel3Width);
            SetupControlWidth(borderPanel4, MainSettings.CurrentTemplate.Panel4Width);

            borderAdditionalInfo.Visibility = MainSettings.CurrentTemplate.ShowAdditionalInfoLine ? Visibility.Visible : Visibility.Collapsed;
            borderAdditionalInfo.Margin = new System.Windows.Thickness(0, 0, MainSettings.CurrentTemplate.AdditionalInfoLineWidth, 0);

            if (MainSettings.Current.UseChangesForRussia == true)
            {
                templateLesson.Header = "Навык №";
            }
        }
        /// <summary>
        /// A positive width is applied and the element shown; zero or a negative width collapses it
        /// and leaves its old width.
        /// </summary>
        private static void SetupControlWidth(FrameworkElement control, float width)
        {
            if (width > 0)
            {
                control.Width = width;
                control.Visibility = Visibility.Visible;
            }
            else
            {
                control.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// A null or empty name gives 50 spaces when replaceEmpty is set and an empty string
        /// otherwise. A name starting with the bracketed placeholder prefix gives 50 spaces either
        /// way; any other name is returned unchanged.
        /// </summary>
        private static string GetStudentName(string name, bool replaceEmpty = false)
        {
            if (String.IsNullOrEmpty(name))
            {
                return replaceEmpty ? new String(' ', 50) : String.Empty;
            }
            else if (name.StartsWith("[не выбран"))
            {
                return new String(' ', 50);
            }
            return name;
        }
    }
}
