/*
 * Represents one lesson slot, identified by week, room and lesson number, and turns it into a WPF
 * button. The button shows the week, the assigned student, any partner and the subject. The slot
 * is looked up again in MainSettings each time a button is built, refreshed or clicked, so the
 * display follows current meet data. Clicking opens the lesson editor and rebuilds the content
 * when the dialog is confirmed, and equality and hashing both come down to the same three values.
 */
namespace TeoSchool.Code
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using TeoSchool.Code.Entity;
    using TeoSchool.Windows;
    using MelnoDex;
    using Application = System.Windows.Application;
    using TeoSchool.Windows.OurMinistry;

    [Serializable]
    public class PrintQuote : ICreateButtonFromObject
    {
        public RoomNumber RoomNumber { get; set; }

        public LessonNumber LessonNumber { get; set; }

        public DateTime WeekFrom { get; set; }

        public StudentLessonInfo ToLessonInfo()
        {
            return new StudentLessonInfo(MainSettings.FindMeetByDate(WeekFrom), this.LessonNumber, this.RoomNumber);
        }

        /// <summary>
        /// Equal only when week, room and lesson all match; null gives false.
        /// </summary>
        public bool IsSameLesson(StudentLessonInfo lessonInfo)
        {
            if (lessonInfo == null)
                return false;

            if (WeekFrom != lessonInfo.WeekFrom)
                return false;

            if (RoomNumber != lessonInfo.RoomNumber)
                return false;

            if (LessonNumber != lessonInfo.LessonNumber)
                return false;

            return true;
        }

        public bool IsSameLesson(PrintQuote lessonInfo)
        {
            if (lessonInfo == null)
                return false;

            if (WeekFrom != lessonInfo.WeekFrom)
                return false;

            if (RoomNumber != lessonInfo.RoomNumber)
                return false;

            if (LessonNumber != lessonInfo.LessonNumber)
                return false;

            return true;
        }

        /// <summary>
        /// Returns null when the week has no meet or the slot has no student, so callers must
        /// handle a missing button. Tag holds this quote so handlers can get it back from the
        /// button.
        /// </summary>
        public UIElement CreateButton()
        {
            var meetInfo = MainSettings.FindMeetByDate(WeekFrom);
            var student = meetInfo?.GetRoom(RoomNumber)?.GetStudent(LessonNumber);

            if (meetInfo == null || student == null)
                return null;

            var button = new Button()
            {
                Style = (Style)Application.Current.FindResource("PrintQuote"),
                Content = CreateButtonInnerPanel(meetInfo, student),
                Tag = this,
            };
            button.Click += Button_Click;

            return button;
        }

        /// <summary>
        /// Child order is fixed as week header, student name, optional partner, then subject;
        /// UpdateButton relies on the name being at index 1.
        /// </summary>
        private StackPanel CreateButtonInnerPanel(
            MeetInfo meetInfo,
            Student student)
        {
            var panel = new StackPanel
            {
                Orientation = Orientation.Vertical
            };

            panel.Children.Add(new TextBlock
            {
                Text = meetInfo.DisplayWeekFrom,
                Style = (Style)Application.Current.FindResource("PrintQuoteHeader"),
            });

            panel.Children.Add(new TextBlock
            {
                Text = student.FullName,
                Style = (Style)Application.Current.FindResource("PrintQuoteText"),
            });

            var partner = meetInfo
                .GetRoom(RoomNumber)
                .GetPartner(LessonNumber);

            if (partner != null)
            {
                panel.Children.Add(new TextBlock
                {
                    Text = partner.FullName
                });
            }

            // A first Bible reading shows the reading material. Other and Speak lessons show the
            // slot's own subject, falling back to the lesson type's display name and then to an
            // empty string. Any other type shows its display name, or an empty string.
            panel.Children.Add(new TextBlock
            {
                Text = LessonNumber == LessonNumber.FirstBibleReading
                    ? meetInfo.BibleReadMaterial
                    : (meetInfo.GetLessonType(LessonNumber) == LessonType.Other || meetInfo.GetLessonType(LessonNumber) == LessonType.Speak)
                        ? meetInfo.GetLessonInfo(LessonNumber, RoomNumber)?.CurrentSubject ?? meetInfo.GetLessonType(LessonNumber)?.GetDisplayName() ?? String.Empty
                        : meetInfo.GetLessonType(LessonNumber)?.GetDisplayName() ?? String.Empty,
                Style = (Style)Application.Current.FindResource("PrintQuoteHeader"),
            });



            return panel;
        }
        /// <summary>
        /// The meet is looked up before the dialog opens. On a true result the content is rebuilt,
        /// and a cancelled dialog leaves the button as it was.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var meetInfo = MainSettings.FindMeetByDate(WeekFrom);

            var editMinistryLessonWindow = new EditMinistryLessonWindow(
                meetInfo,
                this.RoomNumber,
                this.LessonNumber);

            if (editMinistryLessonWindow.ShowDialog() == true)
            {
                ((Button)sender).Content = CreateButtonInnerPanel(
                    MainSettings.FindMeetByDate(WeekFrom),
                    meetInfo.GetRoom(RoomNumber)?.GetStudent(LessonNumber));
            }
        }

        /// <summary>
        /// Replaces only the student name text, so the partner and subject lines keep their old
        /// values; the casts expect a button built by CreateButton.
        /// </summary>
        public void UpdateButton(
            UIElement button)
        {
            var meetInfo = MainSettings.FindMeetByDate(WeekFrom);
            var student = meetInfo?.GetRoom(RoomNumber)?.GetStudent(LessonNumber);
            
            if (meetInfo == null || student == null)
                return;

            ((TextBlock)(((StackPanel)((Button)button).Content).Children[1])).Text = student.FullName;
        }

        public static PrintQuote FromLessonInfo(StudentLessonInfo lessonInfo) => new PrintQuote()
        {
            RoomNumber = lessonInfo.RoomNumber,
            WeekFrom = lessonInfo.WeekFrom,
            LessonNumber = lessonInfo.LessonNumber
        };

        /// <summary>
        /// Key text in the form yyyyMMdd:Room-Lesson, with the enum names for room and lesson.
        /// </summary>
        public override string ToString()
        {
            return $"{this.WeekFrom:yyyyMMdd}:{this.RoomNumber}-{this.LessonNumber}";
        }

        /// <summary>
        /// Hashing the key text gives equal hashes to quotes that IsSameLesson treats as the same.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Also returns true for a StudentLessonInfo with the same week, room and lesson.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj == this)
                return true;

            if (obj is StudentLessonInfo lessonInfo)
                return IsSameLesson(lessonInfo);

            if (obj is PrintQuote printQuote)
                return IsSameLesson(printQuote);

            return false;
        }
    }
}
