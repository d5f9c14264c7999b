/*
 * A WPF control that shows a picker of meeting weeks and, for the picked week, builds a strip of
 * up to six week controls from the shared MainSettings.Current data. Any change of picked week,
 * schedule type or assignments calls InitMeetings, which clears the strip, builds the weeks in
 * date order, trims those outside the shown span, sets headers and footers and recounts unfilled
 * assignments. Two toggle buttons choose between the Sunday and the workday control type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Extensions;
using TeoSchool.Windows;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.OurMinistry
{
    /// <summary>
    /// Interaction logic for MainSchedule.xaml
    /// </summary>
    public partial class MainSchedule : UserControl
    {
        /// <summary>
        /// Number of weeks built per view; the same span, counted from the picked week, sets the
        /// trim window in RemoveNotVisibleMeetsFromView.
        /// </summary>
        const int DisplayWeekCount = 6;

        public MainSchedule()
        {
            // Setting the selection in InitMonthCalendar can already run InitMeetings through
            // SelectionChanged. The second call only builds the same weeks again.
            InitializeComponent();
            InitMonthCalendar();
            InitMeetings();
        }

        public MeetInfo CurrentMeet
        {
            get
            {
                // Null when nothing is picked.
                return (MeetInfo)MonthSelector.SelectedItem;
            }
        }

        public bool IsSundaySchedule
        {
            // An indeterminate (null) toggle counts as the workday schedule.
            get { return btnWeekends.IsChecked.GetValueOrDefault(); }
        }

        /// <summary>
        /// The shown weeks are built anew on every call, so data downloaded, synced or assigned
        /// elsewhere since the last call is shown.
        /// </summary>
        public void InitMeetings()
        {
            Meetings.Children.Clear();
            CurrWeek.Content = MeetInfo.CurrentMeet.DisplayWeekFrom;
            // Shows the current week only when the picked week is another one.
            CurrWeek.Visibility = CurrentMeet == MeetInfo.CurrentMeet ? Visibility.Collapsed : Visibility.Visible;

            if (IsSundaySchedule)
            {
                AddWorkDayMeets<SundayMeetWeekControl>();
            }
            else
            {
                AddWorkDayMeets<MeetWeekControl>();
            }

            // Shows the week of the last loaded meet.
            runLoadedTill.Text = MainSettings.Current.FindLastLoadedMeet().DisplayWeekFrom;
            UpdateMeetingsForView();

            UpdateCounts();
        }

        private void UpdateMeetingsForView()
        {
            RemoveNotVisibleMeetsFromView();
            UpdateMeetHeaderFooter();
        }

        private void RemoveNotVisibleMeetsFromView()
        {
            MeetInfo fromMeet = (MeetInfo)MonthSelector.SelectedItem;
            // Kept children have WeekFrom between fromMeet and endMeet, both ends included.
            MeetInfo endMeet = fromMeet.GetNextWeek(DisplayWeekCount);

            Meetings.Children.Remove<IMeetWeekControl>(child =>
            {
                return (child.CurrentMeetInfo.WeekFrom < fromMeet.WeekFrom || child.CurrentMeetInfo.WeekFrom > endMeet.WeekFrom);
            });
        }

        private void UpdateMeetHeaderFooter()
        {
            for (int i = 0; i < Meetings.Children.Count; i++)
            {
                IMeetWeekControl ui = (IMeetWeekControl)Meetings.Children[i];
                // Only the first week gets a header; footers go on odd positions, so with six
                // weeks indices 1, 3 and 5 get one.
                ui.ShowHeader = i == 0;
                ui.ShowFooter = i % 2 == 1;
            }
        }

        /// <summary>
        /// Builds DisplayWeekCount weeks from the picked one by following NextMeet, keeping the
        /// children sorted by WeekFrom.
        /// </summary>
        private void AddWorkDayMeets<T>()
            where T: UIElement, IMeetWeekControl
        {
            MeetInfo meet = CurrentMeet;
            for (int weekIndex = 0; weekIndex < DisplayWeekCount; weekIndex++)
            {
                // Rebuilt every pass so the new week's position is found among the controls added
                // so far.
                List<DateTime> existingWeeks = Meetings.Children
                                                    .OfType<IMeetWeekControl>()
                                                    .Select(i => i.CurrentMeetInfo.WeekFrom)
                                                    .OrderBy(w => w)
                                                    .ToList();

                // A week that already has a control is skipped.
                if (existingWeeks.FindIndex(m => m == meet.WeekFrom) == -1)
                {
                    // T needs a public constructor taking one MeetInfo, or Activator throws at run
                    // time.
                    T newMeetWeek = (T)Activator.CreateInstance(typeof(T), meet);
                    // Insert before the first later week; -1 means none is later, so the control
                    // is appended.
                    int insertIndex = existingWeeks.FindIndex(w => w > meet.WeekFrom);
                    if (insertIndex == -1)
                    {
                        Meetings.Children.Add(newMeetWeek);
                    }
                    else
                    {
                        Meetings.Children.Insert(insertIndex, newMeetWeek);
                    }
                    newMeetWeek.InitEdit();
                }

                meet = meet.NextMeet;
            }
        }

        public void UpdateCounts()
        {
            // Only loaded weeks strictly after the current week are counted.
            List<KeyValuePair<DateTime, MeetInfo>> notFilledWeeks = MainSettings.Current.Meets
                                               .Where(meet => meet.Key > MeetInfo.CurrentMeet.WeekFrom && meet.Value.Loaded)
                                               .ToList();

            // A week counts as not filled only when both the chairman and the Bible study teller
            // are unset.
            weekNotFilledCount.Text = notFilledWeeks.Count(meet => meet.Value.ChairmanBrother == null && meet.Value.BibleStudyTellerBrother == null).ToString();


            // Unfilled students are summed per room, with the second and third rooms included only
            // when MaxAllowedRooms allows them: with a value of 2 the total is the main plus the
            // second room.
            int count = notFilledWeeks.Sum(meet => meet.Value.MainRoom.NotFilledStudents.Length);
            if (MainSettings.Current.MaxAllowedRooms > 1)
            {
                count += notFilledWeeks.Sum(meet => meet.Value.SecondRoom.NotFilledStudents.Length);
            }
            
            if (MainSettings.Current.MaxAllowedRooms > 2)
            {
                count += notFilledWeeks.Sum(meet => meet.Value.ThirdRoom.NotFilledStudents.Length);
            }

            lessonNotFilledCount.Text = count.ToString();
        }

        public void InitMonthCalendar()
        {
            // The window starts two months back, but never before the fixed floor below, and ends
            // six months after its start, end excluded.
            DateTime startDate = DateTime.Today.AddMonths(-2);
            if (startDate < new DateTime(2018, 1, 1))
            {
                startDate = new DateTime(2018, 1, 1);
            }

            DateTime endDate = startDate.AddMonths(6);

            List<MeetInfo> existingWeeks = MainSettings.Current.Meets.Where(m => m.Key >= startDate && m.Key < endDate)
                                                                     .OrderBy(m => m.Key)
                                                                     .Select(m => m.Value)
                                                                     .ToList();

            int selectedIndex = 0;
            // If no week matches this Monday, index 0 stays; if more than one matches, the last
            // match is picked.
            DateTime thisMonday = DateUtils.FindNearestMonday(DateTime.Today.AddDays(-6));
            for (int i = 0; i < existingWeeks.Count; i++)
            {
                if (existingWeeks[i].WeekFrom == thisMonday)
                {
                    selectedIndex = i;
                }
            }

            MonthSelector.ItemsSource = existingWeeks;
            MonthSelector.SelectedIndex = selectedIndex;
        }

        private void MonthSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InitMeetings();

            // Keeps the arrow buttons from moving past either end of the list.
            PrevMonth.IsEnabled = MonthSelector.SelectedIndex > 0;
            NextMonth.IsEnabled = MonthSelector.SelectedIndex < MonthSelector.Items.Count - 1;
        }

        private void PrevMonth_Click(object sender, RoutedEventArgs e)
        {
            MonthSelector.SelectedIndex -= 1;
        }

        private void NextMonth_Click(object sender, RoutedEventArgs e)
        {
            MonthSelector.SelectedIndex += 1;
        }

        private void CurrentMonth_Click(object sender, RoutedEventArgs e)
        {
            MonthSelector.SelectedItem = MeetInfo.CurrentMeet;
            // Called directly because SelectionChanged does not fire when the current week is
            // already picked; the handler reads neither argument, so nulls are fine.
            MonthSelector_SelectionChanged(null, null);
        }

        private void LessonsNotFilledOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AutoSchoolHelperWindow wnd = new AutoSchoolHelperWindow();
            // The strip is rebuilt only when the dialog returns true.
            bool haveChanges = wnd.ShowDialog().GetValueOrDefault();
            if (haveChanges)
            {
                InitMeetings();
            }
        }

        private void btnSwitchSchedule_Click(object sender, RoutedEventArgs e)
        {
            // Exactly one of the two toggles ends up checked: the one that was clicked.
            btnWorkdays.IsChecked = object.Equals(sender, btnWorkdays);
            btnWeekends.IsChecked = object.Equals(sender, btnWeekends);

            Meetings.Children.Clear();
            InitMeetings();
        }

        private void btnWeekends_Checked(object sender, RoutedEventArgs e)
        {
            Meetings.Children.Clear();
            InitMeetings();
        }
    }
}
