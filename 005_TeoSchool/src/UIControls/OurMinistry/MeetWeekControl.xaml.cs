/*
 * A WPF control that shows one week's meeting schedule for a MeetInfo, fills in each part's start
 * time, and optionally adds chairman notes under the student lessons. It can also switch into edit
 * mode, where clicks on named text blocks open dialogs to pick brothers or edit lessons, and it
 * can print or save the page as an image. The constructor stores the MeetInfo as the DataContext
 * and then calls Init, which sets row visibility and times. InitEdit later attaches the click
 * handlers to text blocks found in the logical tree. After each edit, UpdateEditStyles recolours
 * duplicate assignments and asks the parent schedule to refresh its counts.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Extensions;
using TeoSchool.Properties;
using TeoSchool.Windows;
using TeoSchool.Windows.OurMinistry;

namespace TeoSchool.UIControls.OurMinistry
{
    /// <summary>
    /// Interaction logic for MeetWeekControl.xaml
    /// </summary>
    public partial class MeetWeekControl : UserControl, IPrintableControl, IMeetWeekControl
    {
        private bool showChairmanInfo;
        /// <summary>
        /// Set to true once the eight AddChairmanInfo calls have run and never cleared here, so the
        /// note blocks are added at most once per control instance.
        /// </summary>
        private bool chairmanInfoAdded;

        /// <summary>
        /// Setting this also sets ShowNotifications to the same value, and it shows or hides the
        /// note rows at once rather than waiting for the next Init.
        /// </summary>
        public bool ShowChairmanInfo
        {
            get => showChairmanInfo;
            set
            {
                showChairmanInfo = value;
                ShowNotifications = value;
                ShowHideChairmanInfo(showChairmanInfo);
            }
        }

        public MeetInfo CurrentMeetInfo
        {
            // If DataContext is null, the getter stores MeetInfo.CurrentMeet in it and returns
            // that. A DataContext holding any other type makes the cast throw. The private setter
            // passes the value to congregationNotifications first and then to DataContext.
            get => (MeetInfo) DataContext ?? (MeetInfo) (DataContext = MeetInfo.CurrentMeet);
            private set => DataContext = congregationNotifications.CurrentMeetInfo = value;
        }

        public bool ShowHeader
        {
            // Reads the laid-out height, so it reports false before the first layout pass even
            // when the rows are set to Auto.
            get => rowHeader1.ActualHeight > 0;
            // With Auto the 0 is ignored and the row sizes to its content; with Pixel the row is 0
            // px tall and so hidden. Both header rows change together.
            set => rowHeader1.Height = rowHeader2.Height = new GridLength(0, value ? GridUnitType.Auto : GridUnitType.Pixel);
        }

        public bool ShowFooter
        {
            get => rowFooter1.ActualHeight > 0;
            // Same as ShowHeader, for the two footer rows.
            set => rowFooter1.Height = rowFooter2.Height = new GridLength(0, value ? GridUnitType.Auto : GridUnitType.Pixel);
        }

        /// <summary>
        /// Set by ShowChairmanInfo and InitEdit; Init makes this control the DataContext of
        /// borderNotifications.
        /// </summary>
        public bool ShowNotifications { get; set; }

        public TextWrapping LessonWrapping { get; set; } = TextWrapping.NoWrap;


        public MeetWeekControl(MeetInfo currentMeet)
        {
            // InitializeComponent must run first, because the CurrentMeetInfo setter writes to
            // congregationNotifications, a XAML element, and Init reads many named elements.
            InitializeComponent();

            CurrentMeetInfo = currentMeet;

            Init();
        }

        public void PrepareForPrint()
        {
            PrinterSettings.Instance.PreparePrint(this);
        }

        public bool PrintMultiplePages()
        {
            return PrintMultiplePages(false);
        }

        public bool PrintToImageFile()
        {
            return PrintMultiplePages(true);
        }

        /// <summary>
        /// Both public print methods end here and return true unless a call throws. The file name
        /// is "&lt;chairman SmallName&gt;. yyyy-MM-dd" for the week start; with no chairman it
        /// begins with ". ". The Print folder under the application directory is created if missing
        /// but is used only for the image path.
        /// </summary>
        private bool PrintMultiplePages(bool printToImage)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Print");
            Directory.CreateDirectory(dir);

            string fileName = $"{CurrentMeetInfo.GetBrother(StudentNumber.Chairman)?.SmallName}. {CurrentMeetInfo.WeekFrom:yyyy-MM-dd}";
            if (!printToImage)
            {
                PrinterSettings.Instance.PrintControl(this, fileName);
            }
            else
            {
                PrinterSettings.Instance.PrintAsPicture(this, Path.Combine(dir, fileName + ".jpg"), true);
            }
            return true;
        }


        /// <summary>
        /// Edit mode. A field named "tb&lt;X&gt;" gets the brother picker only when MeetInfo has a
        /// property "&lt;X&gt;Brother"; for example, tbChairman is checked against ChairmanBrother.
        /// Other named blocks containing "Student" get the lesson editor. Handlers are attached
        /// with +=, so each call adds one more subscription per field.
        /// </summary>
        public void InitEdit()
        {
            ShowNotifications = true;

            foreach (FrameworkElement element in FindAllEditFields(this))
            {
                if (element.Name != null && element.Name.StartsWith("tb"))
                {
                    string propertyName = element.Name.Substring(2);
                    if (Utils.IsPropertyExists(typeof(MeetInfo), $"{propertyName}Brother"))
                    {
                        element.MouseLeftButtonUp += tbChairman_MouseLeftButtonUp;
                    }
                }
                else if (element.Name?.Contains("Student") == true)
                {
                    element.MouseLeftButtonUp += StudentTextBlock_MouseLeftButtonUp;
                    // Student fields are tagged "Student" only when the first lesson is not a
                    // skill-evolve lesson.
                    if (!CurrentMeetInfo.IsFirstLessonSkillEvolve)
                    {
                        element.Tag = "Student";
                    }
                }
            }
            UpdateEditStyles();

            panelCheckboxes.Visibility = Visibility.Visible;
        }

        internal void Init()
        {
            // Init is also called after reset and paste, so every step here must be safe to
            // repeat.
            this.ResetDataContext();
            borderNotifications.DataContext = this;

            // The second subject row shows only when Speech2Subject is not the " - " placeholder
            // and speech 1 is not 15 minutes long.
            rowSubject2.Height = new GridLength(0,
                CurrentMeetInfo.Speech2Subject != " - " && CurrentMeetInfo.Speech1Minutes != 15 ? GridUnitType.Auto : GridUnitType.Pixel);

            // The setting is a nullable bool and "!= false" treats null as shown here.
            // AddChairmanInfo uses "!= true", where null hides the room 2 Bible reading note.
            Student1Room2.Visibility = 
              SecondClassReadingTitle.Visibility = MainSettings.Current.ShowReadBibleAtOtherClasses != false ? 
                    Visibility.Visible : 
                    Visibility.Collapsed;

            SecondClassTitle.Visibility = MainSettings.Current.MaxAllowedRooms > 1 && !CurrentMeetInfo.District ? Visibility.Visible : Visibility.Collapsed;

            UpdateTimes();

            ShowHideChairmanInfo(ShowChairmanInfo);
            // Called directly with null arguments so the rows that depend on the checkboxes are
            // applied once without a click.
            CongressClick(null, null);
        }

        private void UpdateTimes()
        {
            // The calculator is called in meeting order, and each argument is the length in
            // minutes of the part just before. Reordering or removing a call shifts every later
            // start time.
            var calc = new MeetTimeCalculator(MainSettings.Current.MeetStartTime);

            timeStartSong1.Text = calc.Next(0);
            timeStartFirstWords.Text = calc.Next(5);
            timeStartThreasures.Text = calc.Next(CurrentMeetInfo.StartWordsTime);
            timeStartPearls.Text = calc.Next(10);
            timeStartBibleReading.Text = calc.Next(CurrentMeetInfo.PearlsTime);
            timeStartLesson1.Text = calc.Next(4, 1);

            // Lessons 1 and 2 fall back to 3 minutes when not set above zero. Lessons 3 and 4 are
            // used as stored, so an unset value shows as 0 minutes and adds no time.
            int timeLesson1Minutes = CurrentMeetInfo.Lesson1Minutes > 0 ? CurrentMeetInfo.Lesson1Minutes : 3;
            int timeLesson2Minutes = CurrentMeetInfo.Lesson2Minutes > 0 ? CurrentMeetInfo.Lesson2Minutes : 3;
            int timeLesson3Minutes = CurrentMeetInfo.Lesson3Minutes;
            int timeLesson4Minutes = CurrentMeetInfo.Lesson4Minutes;

            timeLesson1.Text = string.Format("({0} {1})", timeLesson1Minutes, MeetResources.Minutes);
            timeLesson2.Text = string.Format("({0} {1})", timeLesson2Minutes, MeetResources.Minutes);
            timeLesson3.Text = string.Format("({0} {1})", timeLesson3Minutes, MeetResources.Minutes);
            timeLesson4.Text = string.Format("({0} {1})", timeLesson4Minutes, MeetResources.Minutes);

            timeStartLesson2.Text = calc.Next(timeLesson1Minutes, 1);
            timeStartLesson3.Text = calc.Next(timeLesson2Minutes, 1);
            timeStartLesson4.Text = calc.Next(timeLesson3Minutes, 1);
            timeStartSong2.Text = calc.Next(timeLesson4Minutes, 1);
            timeStartSpeech1.Text = calc.Next(5);

            // Speech 1 defaults to 7 minutes and speech 2 fills the rest of 15. For example,
            // speech 1 at 10 gives speech 2 at 5, and an unset speech 1 gives 7 and 8.
            int timeSpeech1Minutes = CurrentMeetInfo.Speech1Minutes > 0 ? CurrentMeetInfo.Speech1Minutes : 7;
            int timeSpeech2Minutes = CurrentMeetInfo.Speech2Minutes > 0 ? CurrentMeetInfo.Speech2Minutes : 15 - timeSpeech1Minutes;

            timeSpeech1.Text = string.Format("({0} {1})", timeSpeech1Minutes, MeetResources.Minutes);
            timeSpeech2.Text = string.Format("({0} {1})", timeSpeech2Minutes, MeetResources.Minutes);

            timeStartSpeech2.Text = calc.Next(timeSpeech1Minutes);
            // In a normal week the 30-minute Bible study follows speech 2. In a district week the
            // end words follow speech 2 instead, the district part starts 3 minutes later, and
            // song 3 follows its 30 minutes.
            if (!CurrentMeetInfo.District)
            {
                timeStartBibleStudy.Text = calc.Next(timeSpeech2Minutes);
                timeStartEndWords.Text = calc.Next(30);
                timeStartSong3.Text = calc.Next(CurrentMeetInfo.EndWordsTime);
            }
            else
            {
                timeStartEndWords.Text = calc.Next(timeSpeech2Minutes);
                timeStartDistrict.Text = calc.Next(3);
                timeStartSong3.Text = calc.Next(30);
            }

            // Lesson rows 2 to 4 collapse to 0 px when the meeting has no such lesson.
            rowLesson2.Height = new GridLength(0, CurrentMeetInfo.HasLesson2 ? GridUnitType.Auto : GridUnitType.Pixel);
            rowLesson3.Height = new GridLength(0, CurrentMeetInfo.HasLesson3 ? GridUnitType.Auto : GridUnitType.Pixel);
            rowLesson4.Height = new GridLength(0, CurrentMeetInfo.HasLesson4 ? GridUnitType.Auto : GridUnitType.Pixel);

            ButtonReloadMeet.Visibility = Visibility.Visible;
        }

        private void ShowHideChairmanInfo(bool show)
        {
            // Hiding collapses the after-lesson rows that hold the info; showing again keeps them, so
            // a second Init does not hide the blocks added before.
            if (!show)
            {
                // All four note rows are set to 0 px together; the note elements stay in the grid.
                rowAfterLesson4.Height = rowAfterLesson3.Height = rowAfterLesson2.Height = rowAfterLesson1.Height = new GridLength(0, GridUnitType.Pixel);
                return;
            }

            if (chairmanInfoAdded)
            {
                return;
            }

            // i from 0 to 7 covers lessons 1 to 4 in room 0 and then room 1. For example, i = 5
            // gives lesson 1 + 5 % 4 = 2 and room 5 / 4 = 1.
            for (int i = 0; i < 8; i++)
            {
                AddChairmanInfo(1 + i % 4, i / 4);
            }

            chairmanInfoAdded = true;
        }

        private void CongressClick(object sender, RoutedEventArgs e)
        {
            // A checked district box swaps the Bible study row for the district row. An unchecked
            // or null box shows the Bible study row.
            rowBibleStudy.Height = cbDistrict.IsChecked == true ? GridLengthExtensions.Empty() : GridLengthExtensions.Auto();
            rowDistrict.Height = cbDistrict.IsChecked == true ? GridLengthExtensions.Auto() : GridLengthExtensions.Empty();

            // Visibility of the second room depends on MeetInfo.District and the room count
            // setting, not on the checkbox state itself. The column width and row height follow
            // the title, so all three appear or hide together.
            SecondClassTitle.Visibility = MainSettings.Current.MaxAllowedRooms > 1 && !CurrentMeetInfo.District ? Visibility.Visible : Visibility.Collapsed;
            ColumnSecondClass.Width = SecondClassTitle.Visibility == Visibility.Visible ? new GridLength(20, GridUnitType.Star) : new GridLength(0);
            rowSecondRoom.Height =  SecondClassTitle.Visibility == Visibility.Visible ? new GridLength(0, GridUnitType.Auto) : new GridLength(0);
        }

        private void AddChairmanInfo(int lessonNumber, int roomNumber)
        {
            var lesson = CurrentMeetInfo.GetLessonInfo((LessonNumber)lessonNumber, (RoomNumber)roomNumber);
            // No note is added when the lesson is missing or lesson n is a video lesson, so the
            // row for that lesson keeps its height from XAML.
            if (lesson == null || CurrentMeetInfo.IsVideoLesson((LessonNumber)lessonNumber))
            {
                return;
            }

            if (lessonNumber == 1 && roomNumber != 0)
            {
                //Урок из Библии показываем только в первом классе, если это включено в настройках
                if (MainSettings.Current.ShowReadBibleAtOtherClasses != true)
                {
                    return;
                }
            }

            // The first block, in bold, holds the current material of the lesson history; it is
            // empty when there is no history.
            var tblLesson = new TextBlock
            {
                FontWeight = FontWeights.Bold,
                Text = lesson.LessonHistory?.CurrentMaterial
            };

            var tbRules = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 15, 0, 0),
                FontStyle = FontStyles.Italic
            };
            tbRules.Inlines.Add(new Run(lesson.LessonHistory?.DisplayName));

            // Comments from the student's previous lesson before this week are added to the rules
            // text in the Comments style.
            string prevLessonComments = lesson.Student?.GetPrevLessonComments(CurrentMeetInfo.WeekFrom);
            if (!string.IsNullOrWhiteSpace(prevLessonComments))
            {
                tbRules.Inlines.Add(new Run($" ({prevLessonComments})") { Style = (Style)FindResource("Comments") });
            }

            var tbStudentName = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Style = (Style)FindResource("Annotation"),
                Text = $"{lesson.Student?.FullName}{(!string.IsNullOrWhiteSpace(lesson.Student?.Comments) ? $" ({lesson.Student.Comments})" : string.Empty)}"
            };

            Grid.SetColumn(tblLesson, 1);
            // Room 0 places the rules and name in column 3, and room 1 places them in column 3 - 2
            // = 1, so both rooms share one row side by side.
            Grid.SetColumn(tbRules, 3 - roomNumber * 2);
            Grid.SetColumn(tbStudentName, 3 - roomNumber * 2);

            Grid.SetColumnSpan(tblLesson, 2);
            Grid.SetColumnSpan(tbStudentName, 2);
            Grid.SetColumnSpan(tbRules, 2);

            // Lesson n goes in the XAML row rowAfterLesson{n}. The row is fixed at 80 px so the
            // three added blocks have room under the lesson.
            int rowIndex = MainGrid.RowDefinitions.IndexOf(new[] { rowAfterLesson1, rowAfterLesson2, rowAfterLesson3, rowAfterLesson4 }[lessonNumber - 1]);
            MainGrid.RowDefinitions[rowIndex].Height = new GridLength(80, GridUnitType.Pixel);
            MainGrid.Children.Add(tblLesson);
            MainGrid.Children.Add(tbRules);
            MainGrid.Children.Add(tbStudentName);

            Grid.SetRow(tblLesson, rowIndex);
            Grid.SetRow(tbRules, rowIndex);
            Grid.SetRow(tbStudentName, rowIndex);
        }


        private void UpdateEditStyles()
        {
            var normalStyle = (Style)FindResource("EditField");
            var duplStyle = (Style)FindResource("BrotherDuplicate");
            var duplIds = CurrentMeetInfo.GetDuplicateBrotherIds();

            foreach (FrameworkElement element in FindAllEditFields(this))
            {
                if (element.Name != null && element.Name.StartsWith("tb"))
                {
                    string propertyName = element.Name.Substring(2);
                    if (Utils.IsPropertyExists(typeof(MeetInfo), $"{propertyName}Brother"))
                    {
                        // The property value is read by reflection and must be a Student or null.
                        // Fields whose brother ID appears in GetDuplicateBrotherIds get the
                        // BrotherDuplicate style.
                        var student = (Student)Utils.GetPropertyValue(CurrentMeetInfo, $"{propertyName}Brother");
                        element.Style = student != null && duplIds.Contains(student.Id) ? duplStyle : normalStyle;
                    }
                }
                else if (element.Name?.Contains("Student") == true)
                {
                    // Student fields are reset to EditField here. The click handler sets its
                    // done/not-done style after calling this method, so that style is kept.
                    element.Style = normalStyle;
                }
            }

            // The enclosing MainSchedule, if one is found, recounts its assignments after any
            // change of brothers.
            this.Parent.FindParent<MainSchedule>()?.UpdateCounts();

            congregationNotifications.AllowEdit = true;
        }

        /// <summary>
        /// Returns true, so no warning is shown, for future weeks, a null block, the video
        /// placeholder text, video lesson types and empty student slots. Otherwise it returns true
        /// only when this week's history is marked done or has comments; when there is no history
        /// it returns false.
        /// </summary>
        private bool IsStudentDoneSpecified(TextBlock tb)
        {
            if (CurrentMeetInfo.WeekFrom > DateTime.Now)
            {
                return true;
            }

            if (tb == null)
            {
                return true;
            }

            if (tb.Text == "(просмотр видео)")
            {
                return true;
            }

            // Names must follow StudentNRoomM with single digits. For example, Student2Room1 gives
            // lesson 2 and room index 0. A name that does not match leaves the groups empty, and
            // the conversion throws a FormatException.
            var match = Regex.Match(tb.Name, "Student(\\d)Room(\\d)");
            int lessonNumber = Convert.ToInt32(match.Groups[1].Value);
            int roomNumber = Convert.ToInt32(match.Groups[2].Value) - 1;

            var lessonType = CurrentMeetInfo.GetLessonType((LessonNumber)lessonNumber);
            if (lessonType?.IsVideo() == true)
            {
                return true;
            }
            var student = CurrentMeetInfo.GetRoom((RoomNumber)roomNumber)?.GetStudent((LessonNumber)lessonNumber);

            if (student == null)
            {
                return true;
            }

            var lessonHistory = student.GetLessonHistory(CurrentMeetInfo.WeekFrom);
            if (lessonHistory != null)
            {
                return lessonHistory.Done == true || !string.IsNullOrWhiteSpace(lessonHistory.Comments);
            }

            return false;
        }

        private void StudentTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var tb = (TextBlock)sender;
            if (tb.Text == "(просмотр видео)")
            {
                return;
            }

            var match = Regex.Match(tb.Name, "Student(\\d)Room(\\d)");
            var lessonNumber = (LessonNumber) Convert.ToInt32(match.Groups[1].Value);
            var roomNumber = (RoomNumber)(Convert.ToInt32(match.Groups[2].Value) - 1);
            var roomInfo = CurrentMeetInfo.GetRoom(roomNumber);
            // The display text is saved before the dialog so that only a real change is pushed
            // back.
            var oldInfo = roomInfo.GetStudentDisplayInfo(lessonNumber);

            var window = new EditMinistryLessonWindow(CurrentMeetInfo, roomNumber, lessonNumber) { Owner = Application.Current.MainWindow };
            if (window.ShowDialog() == true)
            {
                string newInfo = roomInfo.GetStudentDisplayInfo(lessonNumber);
                // An accepted dialog with new, non-null text queues the lesson for printing in the
                // main window, raises the property update, refreshes the text and restyles. This
                // happens only while the meeting is not over.
                if (newInfo != null && oldInfo != newInfo && !CurrentMeetInfo.IsOver)
                {
                    ((MainWindow)Application.Current.MainWindow)?.AddPrintQuote(CurrentMeetInfo.GetLessonInfo(lessonNumber, roomNumber));
                    CurrentMeetInfo.RaiseUpdatePropertyEvent(tb.Name);
                    tb.Text = newInfo;
                    UpdateEditStyles();
                }

                // Runs after any accepted dialog, even when nothing changed, so the not-done
                // marking stays current.
                var styleName = IsStudentDoneSpecified(tb) ? "EditField" : "StudentNotDone";
                tb.Style = (Style)FindResource(styleName);
            }
        }

        private void tbChairman_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var tb = (TextBlock) sender;

            string propertyName = tb.Name.Substring(2);
            // The name without "tb" must also be a StudentNumber member; InitEdit checked only the
            // "<X>Brother" property, and Enum.Parse throws an ArgumentException for any other
            // name.
            var sNumber = (StudentNumber) Enum.Parse(typeof(StudentNumber), propertyName);

            var window = new SelectBrotherWindow((GetRulesForBrother(tb)), CurrentMeetInfo)
            {
                HighligtedStudent = CurrentMeetInfo.GetBrother(sNumber),
                Owner = Application.Current.MainWindow
            };
            // The choice takes effect through the event while the modal dialog is open, and each
            // choice restyles the fields at once.
            window.OnBrotherSelected += (s, args) =>
            {
                CurrentMeetInfo.SetBrother(sNumber, args.SelectedStudent);
                UpdateEditStyles();
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Matches by reference to the XAML fields. The paired chairman, prayer and speech fields
        /// share rules, and any other field gets StudyRules.None.
        /// </summary>
        private StudyRules GetRulesForBrother(TextBlock textBlock)
        {
            if (ReferenceEquals(textBlock, tbChairman) || ReferenceEquals(textBlock, tbChairman2))
            {
                return StudyRules.Chairman;
            }

            if (ReferenceEquals(textBlock, tbBibleStudyTeller))
            {
                return StudyRules.BibleStudyLead;
            }

            if (ReferenceEquals(textBlock, tbMainSpeechTeller))
            {
                return StudyRules.MainSpeechTeller;
            }

            if (ReferenceEquals(textBlock, tbPearlsTeller))
            {
                return StudyRules.PearlsTeller;
            }

            if (ReferenceEquals(textBlock, tbPrayer) || ReferenceEquals(textBlock, tbPrayer2))
            {
                return StudyRules.Prayer;
            }

            if (ReferenceEquals(textBlock, tbBibleReader))
            {
                return StudyRules.Reader;
            }

            if (ReferenceEquals(textBlock, tbSpeech1) || ReferenceEquals(textBlock, tbSpeech2)) 
            { 
                return StudyRules.Speech;
            }

            return StudyRules.None;
        }

        /// <summary>
        /// Depth-first walk of the logical tree that also descends into the yielded blocks. In WPF,
        /// Name defaults to an empty string, so unnamed blocks, such as the added note blocks, pass
        /// the null check. Callers then filter them out by their name checks.
        /// </summary>
        private IEnumerable<FrameworkElement> FindAllEditFields(DependencyObject parent)
        {
            foreach (var element in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (element is TextBlock tb && tb.Name != null)
                {
                    yield return tb;
                }

                foreach (var child in FindAllEditFields(element)) //еще какие-то остались
                {
                    yield return child;
                }


            }
        }
        
        private void OpenSettings(object sender, MouseButtonEventArgs e)
        {
            (new SettingsWindow() { SelectedTab = 2, Owner = Application.Current.MainWindow }).ShowDialog();
            // After the modal settings window closes on tab index 2, the enclosing schedule
            // rebuilds its meetings so that changed settings apply.
            this.Parent.FindParent<MainSchedule>()?.InitMeetings();
        }

        private void TextBlockCongressMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IsChecked is a nullable bool, so a null state stays null under negation.
            cbCongress.IsChecked = !cbCongress.IsChecked;
        }
        private void TextBlockDistrictMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cbDistrict.IsChecked = !cbDistrict.IsChecked;
        }

        private void ReloadMeetClick(object sender, RoutedEventArgs e)
        {
            CurrentMeetInfo.Loaded = false;
            // The button stays disabled until the reload task ends.
            ButtonReloadMeet.IsEnabled = false;
            ((MainWindow)Application.Current.MainWindow)?.Reload(CurrentMeetInfo).ContinueWith(t =>
                        this.Dispatcher.Invoke(() => ButtonReloadMeet.IsEnabled = true));
        }

        /// <summary>
        /// Shows the meeting's history in a modal window.
        /// </summary>
        private void ButtonShowHistory_OnClick(object sender, RoutedEventArgs e)
        {
            var window = new MeetHistoryWindow() { MeetInfo = CurrentMeetInfo };
            window.ShowDialog();
        }

        private void CopyMeetItem_Click(object sender, RoutedEventArgs e)
        {
            var transformer = new MeetInfoStringTransformer(CurrentMeetInfo);
            // Puts the whole meeting on the clipboard as text, in the form that
            // PasteMeetItem_Click reads back.
            Clipboard.SetText(transformer.Serialize());
        }

        private void ResetMeetItem_Click(object sender, RoutedEventArgs e)
        {
            // Resets only after the user confirms, then runs Init to rebuild rows and times from
            // the cleared data.
            if (Utils.AskQuestion(Properties.Resources.MessageBox_Question, Properties.Resources.MessageBox_ClearMeetConfirmation))
            {
                var transformer = new MeetInfoStringTransformer(CurrentMeetInfo);
                transformer.Reset();
                Init();
            }
        }

        private void PasteMeetItem_Click(object sender, RoutedEventArgs e)
        {
            var transformer = new MeetInfoStringTransformer(CurrentMeetInfo);
            // The clipboard text is loaded into the current meeting, and Init then redraws the
            // control from it.
            transformer.Deserialize(Clipboard.GetText());
            Init();
        }
    }
}
