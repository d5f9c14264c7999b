/*
 * Edits one week's meeting record, which also serves as the window's DataContext. LoadMeetInfo
 * copies the record into the text boxes, checkboxes, calendar and lesson-type combos, and
 * ButtonOkClick copies the controls back, saves settings and closes the window. Picking another
 * date swaps in the record for that week and reloads every control from it. Each per-lesson button
 * (assign, print, clear) names its lesson by the number in its Tag and acts on the room chosen in
 * groupRoom. UpdateLabels then refreshes the four student boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelnoDex;
using MelnoDex.Common;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.Windows.OurMinistry
{
    public partial class EditOurMinistryWindow : UserPosWindow
    {
        private const int MaxSpeechNumber = 4;
        /// <summary>
        /// Room that MainSettings.CurrentRoom held when the window opened; ButtonOkClick writes it
        /// back after saving so the setting ends up as it began.
        /// </summary>
        private readonly RoomNumber lastRoomNumber;

        public MeetInfo MeetInfo
        {
            get => (MeetInfo) DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// Opens the record for the week that MeetInfo.FindNearestEmptyWeek returns.
        /// </summary>
        public EditOurMinistryWindow() : this(MainSettings.FindMeetByDate(MeetInfo.FindNearestEmptyWeek()))
        {
        }
        
        public EditOurMinistryWindow(MeetInfo meetInfo)
        {
            InitializeComponent();

            MeetInfo = meetInfo;
            // Default selection only; LoadMeetInfo replaces it with the record's own week when
            // WeekFrom is set.
            monthCalendar.SelectionStart = MeetInfo.FindNearestEmptyWeek();
            monthCalendar.SetCalendarDimensions(2, 2);
            groupRoom.ButtonCount = MainSettings.Current.MaxAllowedRooms;
            groupRoom.SelectedButtonNumber = MainSettings.Current.SelectedRoom;
  
            LoadMeetInfo();
            lastRoomNumber = MainSettings.CurrentRoom;
            // Applies the enabled, visible and row-height state that matches the checkbox values
            // LoadMeetInfo just loaded.
            CbFirstWeekClick(null, null);

            btnLesson1Print.Click += ButtonLessonPrint_OnClick;
            btnLesson2Print.Click += ButtonLessonPrint_OnClick;
            btnLesson3Print.Click += ButtonLessonPrint_OnClick;
            btnLesson4Print.Click += ButtonLessonPrint_OnClick;
        }

        private void LoadMeetInfo()
        {
            tbComments.Text = MeetInfo.Comments;
            cbFirstWeek.IsChecked = MeetInfo.IsFirstWeek;
            cbCongress.IsChecked = MeetInfo.Congress;
            
            // DateTime.MinValue marks a record with no week yet, so the calendar keeps its current
            // selection.
            if (MeetInfo.WeekFrom != DateTime.MinValue)
            {
                monthCalendar.SelectionStart = MeetInfo.WeekFrom.FindNearestMonday();
            }
            
            lblSelectedDate.Text = monthCalendar.SelectionStart.ToString("dd MMMM yyyy г.", CultureInfo.CurrentUICulture);

            tbChairman.Text = MeetInfo.Chairman;
            tbPerls.Text = MeetInfo.PearlsTeller;
            tbVideos.Text = MeetInfo.VideosTeller;
            tbMainSpeech.Text = MeetInfo.MainSpeechTeller;
            tbSpeech1.Text = MeetInfo.Speech1;
            tbSpeech2.Text = MeetInfo.Speech2;
            tbStudyBible.Text = MeetInfo.BibleStudyTeller;

            tbChairman.InitSource(MainSettings.Current.AllChairmans);
            tbPerls.InitSource(MainSettings.Current.MeetBrosers);
            tbVideos.InitSource(MainSettings.Current.MeetBrosers);
            tbMainSpeech.InitSource(MainSettings.Current.MeetBrosers);
            tbSpeech1.InitSource(MainSettings.Current.MeetBrosers);
            tbSpeech2.InitSource(MainSettings.Current.MeetBrosers);
            tbStudyBible.InitSource(MainSettings.Current.AllChairmans);

            // In the 2018 format each of the first three lessons has a type chosen in a combo, and
            // the first-week checkbox is hidden.
            if (MeetInfo.IsOurMinistry2018)
            {
                cmbLesson1.ItemsSource = cmbLesson2.ItemsSource = cmbLesson3.ItemsSource = CreateComboDataSource();
                // A combo's index is the LessonType value, so the list from CreateComboDataSource
                // must follow the enum's order. A missing type falls back to the defaults shown
                // here.
                cmbLesson1.SelectedIndex = (int) (MeetInfo.Lesson1Type ?? LessonType.FirstSpeak);
                cmbLesson2.SelectedIndex = (int) (MeetInfo.Lesson2Type ?? LessonType.SecondSpeak);
                cmbLesson3.SelectedIndex = (int) (MeetInfo.Lesson3Type ?? LessonType.BibleStudy);
                // Writes the defaults back at once, so the record's lesson types are no longer
                // null even if the user cancels.
                SaveLessonType();
                
                cmbLesson1.Visibility = cmbLesson2.Visibility = cmbLesson3.Visibility = Visibility.Visible;
                cbFirstWeek.Visibility = Visibility.Collapsed;
            }

            UpdateLabels();
        }

        /// <summary>
        /// Converts each combo index back to a LessonType; an index below zero (no selection)
        /// becomes null.
        /// </summary>
        private void SaveLessonType()
        {
            MeetInfo.Lesson1Type = cmbLesson1.SelectedIndex >= 0 
                ? (LessonType?) cmbLesson1.SelectedIndex : null;
            MeetInfo.Lesson2Type = cmbLesson1.SelectedIndex >= 0 
                ? (LessonType?) cmbLesson2.SelectedIndex : null;
            MeetInfo.Lesson3Type = cmbLesson1.SelectedIndex >= 0 
                ? (LessonType?) cmbLesson3.SelectedIndex : null;
        }

        /// <summary>
        /// The position of each entry is its LessonType value (entry 0 is cast to value 0, and so
        /// on), so entries must not be reordered apart from the enum.
        /// </summary>
        private IEnumerable CreateComboDataSource()
        {
            return new List<string>
            {
                "первый разговор",
                "второй разговор",
                "третий разговор",
                "четвертый разговор",
                "изучение Библии",
                "речь",
                "другое",
                "первый разговор (видео)",
                "второй разговор (видео)",
                "третий разговор (видео)",
                "четвертый разговор (видео)",
                "изучение Библии (видео)"
            };
        }

        private void ButtonOkClick(object sender, RoutedEventArgs e)
        {
            MeetInfo.Comments = tbComments.Text;
            // The first-week flag only applies outside the 2018 format and is forced to false
            // there.
            MeetInfo.IsFirstWeek = !MeetInfo.IsOurMinistry2018 && cbFirstWeek.IsChecked.GetValueOrDefault();
            MeetInfo.Congress = cbCongress.IsChecked.GetValueOrDefault();
            MeetInfo.District = cbDistrict.IsChecked.GetValueOrDefault();
            // Always stored as the Monday of the chosen week, with the time cut off.
            MeetInfo.WeekFrom = monthCalendar.SelectionStart.FindNearestMonday().Date;

            MeetInfo.Chairman = tbChairman.Text;
            MeetInfo.PearlsTeller = tbPerls.Text;
            MeetInfo.VideosTeller = tbVideos.Text;
            MeetInfo.MainSpeechTeller = tbMainSpeech.Text;
            MeetInfo.Speech1 = tbSpeech1.Text;
            MeetInfo.Speech2 = tbSpeech2.Text;
            MeetInfo.BibleStudyTeller = tbStudyBible.Text;

            SaveLessonType();
            
            // WPF throws InvalidOperationException when DialogResult is set on a window not opened
            // by ShowDialog. Catching it lets the same handler close a window that was shown
            // modelessly.
            try
            {
                DialogResult = true;
            }
            catch (InvalidOperationException)
            {
            }
            Close();

            MainSettings.SaveSettings(true);
            MainSettings.CurrentRoom = lastRoomNumber;
        }

        private void MonthCalendarDateSelected(object sender, System.Windows.Forms.DateRangeEventArgs e)
        {
            // Snaps any clicked day to its week's Monday, because records are keyed by the week's
            // start.
            monthCalendar.SelectionStart = monthCalendar.SelectionStart.FindNearestMonday().Date;
            lblSelectedDate.Text = monthCalendar.SelectionStart.ToString("dd MMMM yyyy г.", CultureInfo.CurrentUICulture);
            popupCalendar.IsOpen = false;

            // Replaces the whole record, which also resets the DataContext, with the one stored
            // for that Monday.
            MeetInfo = MainSettings.FindMeetByDate(monthCalendar.SelectionStart.Date);

            LoadMeetInfo();
        }

        private void ButtonWeekFromClick(object sender, RoutedEventArgs e)
        {
            popupCalendar.IsOpen = !popupCalendar.IsOpen;
        }

        private void ButtonLesson1Select_OnClick(object sender, RoutedEventArgs e)
        {
            // Stores the current combo choices first, so the lesson editor sees them.
            SaveLessonType();
            // The button's Tag holds the lesson number as text; a non-numeric Tag makes int.Parse
            // throw.
            int lessonNumber = int.Parse(((Button) sender).Tag.ToString());
            // A room of 0 is passed when no room button is selected.
            var win = new EditMinistryLessonWindow(MeetInfo, (RoomNumber) (groupRoom.SelectedButtonNumber ?? 0), (LessonNumber) lessonNumber);
            if (win.ShowDialog() == true)
            {
                // After a confirmed assignment, the lesson is queued for printing right away.
                ButtonLessonPrint_OnClick(sender, e);
                UpdateLabels();
            }
        }

        /// <summary>
        /// Builds the rule flags for a speech slot plus the current room. For example, speechNumber
        /// 2 with CurrentRoom SecondRoom gives IsSecondSpeakInMeet | SecondRoom. Any number other
        /// than 1 or 2 counts as Bible study, and a room of 0 adds NoRoom.
        /// </summary>
        public static StudyRules GetCurrentMeetRules(int speechNumber)
        {
            StudyRules rules;
            switch (speechNumber)
            {
                case 1:
                    rules = StudyRules.IsFirstSpeakInMeet;
                    break;
                case 2:
                    rules = StudyRules.IsSecondSpeakInMeet;
                    break;
                default:
                    rules = StudyRules.IsBibleStudyInMeet;
                    break;
            }

            return rules | (MainSettings.CurrentRoom == 0 ? StudyRules.NoRoom
                : MainSettings.CurrentRoom == RoomNumber.SecondRoom ? StudyRules.SecondRoom : StudyRules.FirstRoom);
        }

        private void UpdateLabels()
        {
            // Covers all four lesson slots, each backed by a TextBox named tbStudent1 to
            // tbStudent4.
            for (var i = 1; i <= 4; i++)
            {
                var lessonInfo = MeetInfo.GetLessonInfo((LessonNumber)i, (RoomNumber) (groupRoom.SelectedButtonNumber ?? 0));
                var studentTextbox = (TextBox)FindName("tbStudent" + i);
                // A missing box means the XAML names are out of step with this loop, so the method
                // stops with an exception.
                if (studentTextbox == null)
                {
                    throw new InvalidOperationException("Cannot find specified student");
                }

                // Shows the student's short name followed by the lesson number, or the skill
                // number in the 2019 format. The box is left empty when there is no student or the
                // name is blank.
                studentTextbox.Text = lessonInfo.Student != null && !string.IsNullOrEmpty(lessonInfo.Student.SmallName) 
                    ? lessonInfo.Student.SmallName + (!lessonInfo.CurrentMeetInfo.IsOurMinistry2019 
                        ? $"(Урок №{lessonInfo.LessonHistory.Lesson?.Number})" 
                        : $"(Навык {lessonInfo.LessonHistory.Skill?.Number})")
                    : string.Empty;
                // Keeps the Student object on the box so that other handlers can reach it.
                studentTextbox.Tag = lessonInfo.Student;
            }
        }

        private void TextBlockMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cbFirstWeek.IsChecked = !cbFirstWeek.IsChecked;
        }

        private void TextBlockCongressMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cbCongress.IsChecked = !cbCongress.IsChecked;
        }

        private void TextBlockDistrictMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cbDistrict.IsChecked = !cbDistrict.IsChecked;
        }

        private void ButtonLessonPrint_OnClick(object sender, RoutedEventArgs e)
        {
            int lessonNumber = int.Parse(((Button) sender).Tag.ToString());
            var lessonInfo = MeetInfo.GetLessonInfo((LessonNumber) lessonNumber, 
                (RoomNumber) (groupRoom.SelectedButtonNumber ?? 0));
            ((MainWindow)Application.Current.MainWindow)?.AddPrintQuote(lessonInfo);
            
            UpdateLabels();
        }

        private void CbFirstWeekClick(object sender, RoutedEventArgs e)
        {
            // The 2018 layout uses the combos instead, so these toggles do not change it.
            if (MeetInfo.IsOurMinistry2018)
            {
                return;
            }
            
            // Lessons 2–4 are usable only in a normal week, meaning neither first week nor
            // congress. With first week checked and congress unchecked, lessons 2–4 are disabled
            // while lesson 1 stays enabled.
            btnLesson2Select.IsEnabled = 
            tbStudent2.IsEnabled = 
            btnLesson3Select.IsEnabled = 
            tbStudent3.IsEnabled =
            btnLesson4Select.IsEnabled = 
            tbStudent4.IsEnabled = !cbFirstWeek.IsChecked.GetValueOrDefault() && !cbCongress.IsChecked.GetValueOrDefault();

            btnLesson1Select.IsEnabled = 
            btnLesson1Print.IsEnabled = 
            tbStudent1.IsEnabled = !cbCongress.IsChecked.GetValueOrDefault();
                
            // The video row appears only in a first week. The three lesson rows are 23 px high in
            // a normal week and collapsed to 0 otherwise.
            rowVideo.Height = new GridLength(cbFirstWeek.IsChecked.GetValueOrDefault() ? 23 : 0);
            rowLesson1.Height = rowLesson2.Height = rowLesson3.Height = 
                new GridLength(!cbFirstWeek.IsChecked.GetValueOrDefault() && !cbCongress.IsChecked.GetValueOrDefault() ? 
                    23 : 0);
        }

        private void ButtonPrintClick(object sender, RoutedEventArgs e)
        {
            var win = new PrintPreviewWindow(MeetInfo);
            win.ShowDialog();
        }

        private void LblLesson2MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing unless the clicked element's Tag holds a Student.
            if (!(((TextBlock)sender).Tag is Student student))
            {
                return;
            }
            
            var win = new EditStudentWindow(student);
            if (win.ShowDialog() == true)
            {
                UpdateLabels();
            }
        }

        private void ToggleButtonGroup_OnButtonPressed(object sender, RoutedEventArgs e)
        {
            // Remembers the chosen room in the settings so the window opens on it next time, then
            // shows that room's students.
            MainSettings.Current.SelectedRoom = groupRoom.SelectedButtonNumber ?? 0;
            UpdateLabels();
        }

        private void BtnLesson1Clear_OnClick(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation first, because removing a student cannot be undone from here.
            if (MessageBox.Show("Точно убрать учащегося?", "Удаление задания", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            
            // Parses the lesson number with the invariant culture, so the result does not depend
            // on the user's locale.
            int lessonNumber = int.Parse(((Button) sender).Tag.ToString(), CultureInfo.InvariantCulture);
            
            MeetInfo.RemoveSpeech((LessonNumber) lessonNumber, (RoomNumber) (groupRoom.SelectedButtonNumber ?? 0));
            UpdateLabels();
        }
    }
}
