/*
 * Previews the next regular meeting after a given week. Init steps forward from the following week
 * past skipped, congress and event weeks, listing them in lblRepeating. FillValues then writes the
 * heading, the material and the student for each lesson slot of one or two rooms, and
 * UpdateHeights sizes the room columns and lesson rows. All of them read the shared meetInfo
 * field, which Init reassigns while walking. UpdateHeights runs last, so its column widths replace
 * those FillValues set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls
{
    public partial class NextWeekInfoControl : UserControl
    {
        /// <summary>
        /// The meeting being shown; Init moves it week by week until it reaches a regular meeting.
        /// </summary>
        private MeetInfo meetInfo;

        /// <summary>
        /// Picks the meeting of the nearest Monday to today but never calls Init, so no values are
        /// filled in.
        /// </summary>
        public NextWeekInfoControl()
        {
            meetInfo = MainSettings.FindMeetByDate(DateUtils.FindNearestMonday(DateTime.Today));
            InitializeComponent();
        }
        public NextWeekInfoControl(MeetInfo currentMeet)
        {
            // Init runs before InitializeComponent here. This works because Init calls
            // InitializeComponent itself before touching any named element.
            Init(currentMeet);
            InitializeComponent();
        }

        public void Init(MeetInfo currentMeet)
        {
            // Starts seven days after the given meeting's WeekFrom, that is, the following week.
            this.meetInfo = MainSettings.FindMeetByDate(currentMeet.WeekFrom.AddDays(7));
            this.InitializeComponent();
            lblRepeating.Text = string.Empty;
            // The loop relies on NextMeet eventually reaching a week with none of the three flags.
            // Each passed week adds its label and date; the skip label wins over the event label,
            // and that over the congress label. A skip week on 10.03 followed by a regular week
            // gives the skip label plus "(10.03)", and lblNextNotSkipWeek shows the regular week's
            // full date. If the first week is already regular, lblNextNotSkipWeek is left as it
            // was.
            while (meetInfo.SkipWeek || meetInfo.Congress || meetInfo.EventSong)
            {
                if (!string.IsNullOrEmpty(lblRepeating.Text))
                {
                    lblRepeating.Text += ", ";
                }
                lblRepeating.Text += (meetInfo.SkipWeek ? "Повторение" : (meetInfo.EventSong ? "Вечеря" : "Конгресс")) + meetInfo.WeekFrom.ToString("(dd.MM)");
                this.meetInfo = this.meetInfo.NextMeet;
                lblNextNotSkipWeek.Text = $" ({this.meetInfo.WeekFrom.Date:dd.MM.yyyy})";
            }

            FillValues();
            UpdateHeights();
        }
        private void FillValues()
        {
            templateWeekFrom.Text = $"{meetInfo.WeekFrom.ToMeetDate().Date:dd.MM.yyyy} {MainSettings.Current.MainRoomClassName}";
            templateMaterial.Value = meetInfo.Material;

            if (!MainSettings.CurrentTemplate.HideWhatsKnown)
            {
                // Each header is the lesson number from that student's history for this week; a
                // missing student or history leaves the header null.
                tbWhatsNew1.Header = meetInfo.CurrentRoom.Student1?.GetLessonHistory(meetInfo.WeekFrom)?.LessonNumber.ToString();
                tbWhatsNew2.Header = meetInfo.CurrentRoom.Student2?.GetLessonHistory(meetInfo.WeekFrom)?.LessonNumber.ToString();
                tbWhatsNew3.Header = meetInfo.CurrentRoom.Student3?.GetLessonHistory(meetInfo.WeekFrom)?.LessonNumber.ToString();
            }
            else
            {
                tbWhatsNew1.Visibility = tbWhatsNew2.Visibility = tbWhatsNew3.Visibility = Visibility.Collapsed;
            }

            if (meetInfo.IsOurMinistry)
            {
                templateMeetStart.Visibility = Visibility.Collapsed;
            }

            // The third room shows only its own column; any other room fills rooms one and two and
            // zeroes room three.
            if (MainSettings.CurrentRoom != RoomNumber.ThirdRoom)
            {
                templateMeetStart.Value = meetInfo.BibleStudyTeller;
                FillValuesForAnyRoom();
            }
            else
            {
                FillValuesForThirdRoom();
            }
        }
        private void FillValuesForAnyRoom()
        {
            FillValuesForFirstRoom();
            FillValuesForSecondRoom();

            // Only room one's headers take the lesson type names, each followed by ": ".
            if (meetInfo.Lesson1Type.HasValue)
            {
                templateRoom1Student2.Header = meetInfo.Lesson1Type.Value.GetDisplayName() + ": ";
            }
            if (meetInfo.Lesson2Type.HasValue)
            {
                templateRoom1Student3.Header = meetInfo.Lesson2Type.Value.GetDisplayName() + ": ";
            }
            if (meetInfo.Lesson3Type.HasValue)
            {
                templateRoom1Student4.Header = meetInfo.Lesson3Type.Value.GetDisplayName() + ": ";
            }
            if (meetInfo.Lesson4Type.HasValue)
            {
                templateRoom1Student5.Header = meetInfo.Lesson4Type.Value.GetDisplayName() + ": ";
            }

            columnRoom3.Width = new System.Windows.GridLength(0);
        }

        private void UpdateHeights()
        {
            // With Auto the zero is ignored and the track sizes to its content; with Pixel it is
            // zero wide and hidden. So room two appears only when more than one room is allowed,
            // and room three only when more than two are. The first lesson row shows only when
            // that lesson is not a skill-evolve one.
            columnRoom2.Width = new System.Windows.GridLength(0, MainSettings.Current.MaxAllowedRooms > 1 ? System.Windows.GridUnitType.Auto : System.Windows.GridUnitType.Pixel);
            columnRoom3.Width = new System.Windows.GridLength(0, MainSettings.Current.MaxAllowedRooms > 2 ? System.Windows.GridUnitType.Auto : System.Windows.GridUnitType.Pixel);
            rowLesson1.Height = new System.Windows.GridLength(0, !meetInfo.IsFirstLessonSkillEvolve ? System.Windows.GridUnitType.Auto : System.Windows.GridUnitType.Pixel);
            rowLesson2.Height = new System.Windows.GridLength(0, meetInfo.HasLesson2 ? System.Windows.GridUnitType.Auto : System.Windows.GridUnitType.Pixel);
            rowLesson3.Height = new System.Windows.GridLength(0, meetInfo.HasLesson3 ? System.Windows.GridUnitType.Auto : System.Windows.GridUnitType.Pixel);
            rowLesson4.Height = new System.Windows.GridLength(0, meetInfo.HasLesson4 ? System.Windows.GridUnitType.Auto : System.Windows.GridUnitType.Pixel);
        }

        private void FillValuesForFirstRoom()
        {
            // Slot one is the first Bible reading and slots two to five the four skill parts, in
            // the same order for every room.
            templateRoom1Student1.Value = GetLessonStudent(LessonNumber.FirstBibleReading, RoomNumber.FirstRoom);
            templateRoom1Student2.Value = GetLessonStudent(LessonNumber.SkillsFirst, RoomNumber.FirstRoom);
            templateRoom1Student3.Value = GetLessonStudent(LessonNumber.SkillsSecond, RoomNumber.FirstRoom);
            templateRoom1Student4.Value = GetLessonStudent(LessonNumber.SkillsThird, RoomNumber.FirstRoom);
            templateRoom1Student5.Value = GetLessonStudent(LessonNumber.SkillsFourth, RoomNumber.FirstRoom);
        }
        private void FillValuesForSecondRoom()
        {
            templateRoom2Student1.Value = GetLessonStudent(LessonNumber.FirstBibleReading, RoomNumber.SecondRoom);
            templateRoom2Student2.Value = GetLessonStudent(LessonNumber.SkillsFirst, RoomNumber.SecondRoom);
            templateRoom2Student3.Value = GetLessonStudent(LessonNumber.SkillsSecond, RoomNumber.SecondRoom);
            templateRoom2Student4.Value = GetLessonStudent(LessonNumber.SkillsThird, RoomNumber.SecondRoom);
            templateRoom2Student5.Value = GetLessonStudent(LessonNumber.SkillsFourth, RoomNumber.SecondRoom);
        }

        /// <summary>
        /// A video lesson returns a fixed video marker whatever the room. Otherwise the student's
        /// full name is returned, and a missing student or the bracketed placeholder name gives an
        /// empty string, not the 50-space blank LessonInfoControl uses.
        /// </summary>
        private string GetLessonStudent(LessonNumber speech, RoomNumber room)
        {
            if (meetInfo.IsVideoLesson(speech))
            {
                return "(видео)";
            }

            var name = meetInfo.GetLessonInfo(speech, room)?.Student?.FullName ?? string.Empty;
            return !name.StartsWith("[не выбран") ? name : string.Empty;
        }
        private void FillValuesForThirdRoom()
        {
            // Only the third room's own column keeps its width; rooms one and two are shrunk to
            // zero.
            columnRoom1.Width = columnRoom2.Width = new System.Windows.GridLength(0);

            templateRoom3Student1.Value = GetLessonStudent(LessonNumber.FirstBibleReading, RoomNumber.ThirdRoom);
            templateRoom3Student2.Value = GetLessonStudent(LessonNumber.SkillsFirst, RoomNumber.ThirdRoom);
            templateRoom3Student3.Value = GetLessonStudent(LessonNumber.SkillsSecond, RoomNumber.ThirdRoom);
            templateRoom3Student4.Value = GetLessonStudent(LessonNumber.SkillsThird, RoomNumber.ThirdRoom);
            templateRoom3Student5.Value = GetLessonStudent(LessonNumber.SkillsFourth, RoomNumber.ThirdRoom);
        }
    }
}
