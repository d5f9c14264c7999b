/*
 * Builds an assignment view for each loaded week from MeetInfo.CurrentMeet onward and fills every
 * empty lesson slot with a suggested student, and a partner for skill lessons. The suggestions are
 * made on clones of the weeks. Each slot's StudentLessonInfo is collected in studentLessonInfos,
 * and the user can change a pick by clicking its text, which opens EditMinistryLessonWindow. OK
 * copies each clone's room student ids back to the week returned by MainSettings.FindMeetByDate
 * and queues a print quote per slot. The other button instead runs LessonHelper.ClearNextLessons
 * on the current week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using TeoSchool.Annotations;
using MelnoDex.Common;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Extensions;
using TeoSchool.Code.Templates;
using TeoSchool.Windows.OurMinistry;
using Application = System.Windows.Application;

namespace TeoSchool.Windows
{
    /// <summary>
    /// Логика взаимодействия для AutoSchoolHelperWindow.xaml
    /// </summary>
    public partial class AutoSchoolHelperWindow
    {
        /// <summary>
        /// Taken from this window's resources and applied to the clickable student text of each
        /// slot.
        /// </summary>
        private readonly Style editFieldStyle;

        /// <summary>
        /// Looked up in application-level resources, unlike editFieldStyle, and used for both the
        /// week header and the room headers.
        /// </summary>
        private readonly Style weekFromHeaderStyle;
        /// <summary>
        /// Holds one entry per slot shown, including slots where no student could be chosen,
        /// because CreateLessonBlock adds the entry before trying to assign. BtnOk_Click writes
        /// back exactly these entries.
        /// </summary>
        private readonly List<StudentLessonInfo> studentLessonInfos = new List<StudentLessonInfo>();

        public AutoSchoolHelperWindow()
        {
            InitializeComponent();
            // Both styles must be read after InitializeComponent and before Init, because
            // AddMeetInfo uses them while building the panels.
            editFieldStyle = (Style)FindResource("EditField");
            weekFromHeaderStyle = (Style)Application.Current.FindResource("OurMinistryLessonSmallHeader");
            Init();
        }

        private void Init()
        {
            // The panel and the slot list are cleared together so that calling Init again cannot
            // leave stale slots for BtnOk_Click to write back.
            panelWeeks.Children.Clear();
            var meetInfo = MeetInfo.CurrentMeet;
            studentLessonInfos.Clear();
            // The walk stops at the first week that is not loaded. A loaded week with nothing left
            // to fill is still passed on and then skipped inside AddMeetInfo.
            while (meetInfo.Loaded)
            {
                // A clone is passed so the automatic picks change nothing in the stored week until
                // OK copies them back.
                AddMeetInfo(meetInfo.Clone());
                meetInfo = meetInfo.NextMeet;
            }
        }

        private void AddMeetInfo(MeetInfo meet)
        {
            if (!meet.Loaded)
                return;
            // Weeks whose lessons are all filled get no panel and add no slots.
            if (!meet.HasNotFilledLessons)
                return;
            var sp = new StackPanel { Background = Brushes.White, Margin = new Thickness(8) };
            sp.Children.Add(new TextBlock { Style = weekFromHeaderStyle, Text = meet.DisplayWeekFrom + " | " + meet.Material });
            // Rooms are counted upward from FirstRoom while their numeric value stays below
            // MaxAllowedRooms. For example, with a setting of 2, only rooms whose value is 0 or 1
            // are listed.
            for (var roomNumber = RoomNumber.FirstRoom; (int)roomNumber < MainSettings.Current.MaxAllowedRooms; roomNumber++)
            {
                var room = meet.GetRoom(roomNumber);
                sp.Children.Add(new TextBlock { Style = weekFromHeaderStyle, Text = roomNumber.ToDisplayName() ?? "" });
                // Student1 to Student5 map in order to the Bible reading and the first to fourth
                // skills lessons. A slot is offered only while its student is null.
                if (room.Student1 == null)
                    sp.Children.Add(CreateLessonBlock(meet, roomNumber, LessonNumber.FirstBibleReading));
                // When IsFirstLessonSkillEvolve is set, the first skills slot is never offered.
                if (!meet.IsFirstLessonSkillEvolve)
                    if (room.Student2 == null)
                        sp.Children.Add(CreateLessonBlock(meet, roomNumber, LessonNumber.SkillsFirst));
                if (meet.HasLesson2)
                    if (room.Student3 == null)
                        sp.Children.Add(CreateLessonBlock(meet, roomNumber, LessonNumber.SkillsSecond));
                if (meet.HasLesson3)
                    if (room.Student4 == null)
                        sp.Children.Add(CreateLessonBlock(meet, roomNumber, LessonNumber.SkillsThird));
                if (meet.HasLesson4)
                    if (room.Student5 == null)
                        sp.Children.Add(CreateLessonBlock(meet, roomNumber, LessonNumber.SkillsFourth));
            }
            panelWeeks.Children.Add(sp);
        }

        /// <summary>
        /// Returns false and changes nothing when the lesson has no skill, the skill has no Number,
        /// or GetNextStudent finds nobody. Otherwise it clears the lesson's speech in that room,
        /// stores the student, and for every lesson except the Bible reading also stores a partner,
        /// which may be null.
        /// </summary>
        private bool AutoSetLessonStudent(StudentLessonInfo lessonInfo)
        {
            var room = lessonInfo.Room;
            var lessonSkill = lessonInfo.CurrentMeetInfo.GetLessonSkill(lessonInfo.LessonNumber);
            if (lessonSkill?.Number == null)
                return false;
            var student = GetNextStudent(lessonInfo);
            if (student == null)
                return false;
            lessonInfo.CurrentMeetInfo.RemoveSpeech(lessonInfo.LessonNumber, lessonInfo.RoomNumber);
            // The student comes from MainSettings.AllCurrentStudents rather than from the clone,
            // so this timestamp is written on the shared object straight away.
            student.LastUpdate = DateTime.UtcNow;
            room.SetStudent(lessonInfo.LessonNumber, student);
            if (lessonInfo.LessonNumber != LessonNumber.FirstBibleReading)
            {
                var partner = GetNextPartner(student, lessonInfo);
                room.SetPartner(lessonInfo.LessonNumber, partner);
            }
            return true;
        }

        /// <summary>
        /// A male-only slot forces the OnlyBrothers rule; otherwise the template's rule for the
        /// lesson applies. A candidate must hold every bit of StudyRules: with A|B required, a
        /// student with only A fails, because A &amp; (A|B) is A. Brothers are excluded only by
        /// OnlySisters and sisters only by OnlyBrothers. A paused student is accepted once WeekFrom
        /// reaches PauseTill. Of the remaining students, the one with the smallest NoLessonDays
        /// wins, and ties keep list order.
        /// </summary>
        private Student GetNextStudent(StudentLessonInfo lessonInfo)
        {
            var displayRules = lessonInfo.IsOnlyForMale
                                   ? TemplateRules.OnlyBrothers
                                   : MainSettings.CurrentTemplate.GetLessonRules(lessonInfo.LessonNumber);
            var result = MainSettings.AllCurrentStudents
                                     .Where(s => !s.Deleted && !s.NotStudying && (s.Rules & lessonInfo.StudyRules) == lessonInfo.StudyRules &&
                                                 (s.IsMale && displayRules != TemplateRules.OnlySisters || !s.IsMale && displayRules != TemplateRules.OnlyBrothers) &&
                                                 (!s.PauseTill.HasValue || lessonInfo.WeekFrom >= s.PauseTill.GetValueOrDefault()))
                                     .OrderBy(s => s.NoLessonDays)
                                     .FirstOrDefault();
            return result;
        }

        /// <summary>
        /// The partner is the first match in list order, with no ranking. It must not be the
        /// student, must be the same sex, must be allowed in this room, and needs only one bit in
        /// common with the lesson's rules plus OnlyPartner, not all of them. The first room checks
        /// MainRoom through HasRule, while the second and third rooms test their flag bits
        /// directly. Returns null when nobody matches.
        /// </summary>
        private Student GetNextPartner(Student student, StudentLessonInfo lessonInfo)
        {
            var roomNumber = lessonInfo.RoomNumber;
            var ruleInfo = new RuleInfo(student.IsMale, lessonInfo.StudyRules | StudyRules.OnlyPartner);
            var result = MainSettings.AllCurrentStudents
                                     .FirstOrDefault(s => s != student &&
                                                          !s.Deleted && !s.NotStudying &&
                                                          (s.HasRule(StudyRules.MainRoom) && roomNumber == RoomNumber.FirstRoom ||
                                                           (s.Rules & StudyRules.SecondRoom) != 0 && roomNumber == RoomNumber.SecondRoom ||
                                                           (s.Rules & StudyRules.ThirdRoom) != 0 && roomNumber == RoomNumber.ThirdRoom) &&
                                                          (s.Rules & ruleInfo.Rules) != 0 && s.IsMale == ruleInfo.IsMale &&
                                                          (!s.PauseTill.HasValue || lessonInfo.WeekFrom >= s.PauseTill.GetValueOrDefault()));
            return result;
        }

        private UIElement CreateLessonBlock(MeetInfo meet, RoomNumber roomNumber, LessonNumber lessonNumber)
        {
            // The slot is registered before assignment, so failed slots are also written back and
            // quoted by BtnOk_Click.
            var lessonInfo = meet.GetLessonInfo(lessonNumber, roomNumber);
            studentLessonInfos.Add(lessonInfo);
            var success = AutoSetLessonStudent(lessonInfo);
            var sp = new StackPanel { Orientation = Orientation.Horizontal };
            sp.Children.Add(new TextBlock { Text = lessonInfo.CurrentSubject, Width = 200 });
            // The slot's StudentLessonInfo is kept in Tag for the click handler. The text stays
            // empty when no student was assigned.
            var tb = new TextBlock 
            { Style = editFieldStyle, Text = !success ? "" : lessonInfo.Room.GetStudentDisplayInfo(lessonInfo.LessonNumber), Width = 200, Tag = lessonInfo };
            tb.MouseLeftButtonUp += StudentTextBlock_MouseLeftButtonUp;
            sp.Children.Add(tb);
            sp.Children.Add(new Button { Content = "x", Width = 40 });
            return sp;
        }

        /// <summary>
        /// The display string is captured before the dialog so that a change can be detected
        /// afterwards. Only an accepted dialog that yields a new, non-null name for a week that is
        /// not over triggers the print quote, the property notification and the text update. The
        /// property name joins the lesson value with the room value plus one: lesson value 2 in
        /// room value 0 gives Student2Room1.
        /// </summary>
        private void StudentTextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var tb = (TextBlock)sender;
            var lessonInfo = tb.Tag as StudentLessonInfo;
            var lessonNumber = lessonInfo.LessonNumber;
            var roomInfo = lessonInfo.Room;
            var prevDisplayStudent = roomInfo.GetStudentDisplayInfo(lessonInfo.LessonNumber);
            var wnd = new EditMinistryLessonWindow(lessonInfo.CurrentMeetInfo, lessonInfo.RoomNumber, lessonInfo.LessonNumber);
            if (wnd.ShowDialog().GetValueOrDefault())
            {
                var displayStudent = roomInfo.GetStudentDisplayInfo(lessonNumber);
                if (displayStudent != null && prevDisplayStudent != displayStudent && !lessonInfo.CurrentMeetInfo.IsOver)
                {
                    ((MainWindow) Application.Current.MainWindow)?.AddPrintQuote(lessonInfo.CurrentMeetInfo.GetLessonInfo(lessonNumber, lessonInfo.RoomNumber));
                    lessonInfo.CurrentMeetInfo.RaiseUpdatePropertyEvent($"Student{(int)lessonInfo.LessonNumber}Room{(int)lessonInfo.RoomNumber + 1}");
                    tb.Text = displayStudent;
                    // If no MainSchedule is found above this window, the count refresh is skipped.
                    Parent.FindParent<UIControls.OurMinistry.MainSchedule>()?.UpdateCounts();
                }
            }
        }

        /// <summary>
        /// Without a main window the method returns before copying anything, and the window stays
        /// open. Each slot copies all three rooms' id lists, so several slots in one week repeat
        /// the same copy.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = (MainWindow)Application.Current.MainWindow;
            if (mainWindow == null) 
                return;
            foreach (var lessonInfo in studentLessonInfos)
            {
                // The students were assigned on clones, so their rooms are handed back to the
                // week that MainSettings holds.
                var meet = MainSettings.FindMeetByDate(lessonInfo.WeekFrom);
                var clone = lessonInfo.CurrentMeetInfo;
                meet.Room1StudentIds = clone.Room1StudentIds;
                meet.Room2StudentIds = clone.Room2StudentIds;
                meet.Room3StudentIds = clone.Room3StudentIds;
                meet.LastUpdateStudents = clone.LastUpdateStudents;
                // Uses the same property-name pattern as the click handler, for example
                // Student2Room1.
                meet.RaiseUpdatePropertyEvent($"Student{(int)lessonInfo.LessonNumber}Room{(int)lessonInfo.RoomNumber + 1}");
                mainWindow.AddPrintQuote(lessonInfo);
            }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Works on MeetInfo.CurrentMeet directly rather than on the clones, and closes without
        /// copying back any automatic picks.
        /// </summary>
        private void BtnClearNext_Click(object sender, RoutedEventArgs e)
        {
            new LessonHelper(MeetInfo.CurrentMeet).ClearNextLessons();
            DialogResult = true;
            Close();
        }
    }
}
