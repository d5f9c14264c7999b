/*
 * Renders one week's Sunday meeting from a MeetInfo that serves both as the control's DataContext
 * and as the data of the congregationNotifications child. The constructor makes sure the meet has
 * a Sunday schedule, stores it and calls Init, which fills in the start times, adds chairman
 * lesson notes and shows either the Bible study row or the district row. InitEdit switches to edit
 * mode: a named TextBlock "tbX" becomes clickable when X is a SundaySchedule property, and the
 * click opens a brother picker whose choice is written back through the SundayTaskType named X.
 * Printing builds its file name from the chairman and the week, and the copy, paste and reset menu
 * items go through MeetInfoStringTransformer and then call Init again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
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
    /// Interaction logic for SundayMeetWeekControl.xaml
    /// </summary>
    public partial class SundayMeetWeekControl : UserControl, IPrintableControl, IMeetWeekControl
    {
        /// <summary>
        /// Setting this also sets ShowNotifications to the same value; turning it off later does
        /// not remove chairman rows that were already added.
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

        private bool showChairmanInfo;
        private bool chairmanInfoAdded;

        public MeetInfo CurrentMeetInfo
        {
            get
            {
                // With no DataContext yet, MeetInfo.CurrentMeet is used and stored as the
                // DataContext, so later reads return that same object.
                if (DataContext == null)
                {
                    var defaultContext = MeetInfo.CurrentMeet;
                    DataContext = defaultContext;
                    return defaultContext;
                }

                return (MeetInfo)DataContext;
            }
            private set
            {
                // The one instance is given to the notifications child and to the DataContext, so
                // both read and edit the same meet.
                DataContext = congregationNotifications.CurrentMeetInfo = value;
            }
        }

        public bool ShowHeader
        {
            get
            {
                // This is based on the rendered height, so before layout it returns false even
                // when the header is set to show.
                return rowHeader1.ActualHeight > 0;
            }
            set
            {
                // Auto lets the rows take their content's height; otherwise they are fixed at 0
                // pixels, which hides them.
                rowHeader1.Height = rowHeader2.Height = new GridLength(0, value ? GridUnitType.Auto : GridUnitType.Pixel);
            }
        }

        public bool ShowFooter
        {
            get
            {
                return rowFooter1.ActualHeight > 0;
            }
            set
            {
                rowFooter1.Height = rowFooter2.Height = new GridLength(0, value ? GridUnitType.Auto : GridUnitType.Pixel);
            }
        }

        public bool ShowNotifications { get; set; }
        public TextWrapping LessonWrapping { get; set; } = TextWrapping.NoWrap;

        public SundayMeetWeekControl(MeetInfo currentMeet)
        {
            InitializeComponent();

            // Sunday must not be null because the edit handlers read and write
            // CurrentMeetInfo.Sunday directly.
            if (currentMeet.Sunday == null)
            {
                currentMeet.Sunday = new SundaySchedule();
            }

            // The meet is stored before Init, since Init and everything it calls read
            // CurrentMeetInfo.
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

        private bool PrintMultiplePages(bool printToImage)
        {
            string printFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Print");
            Directory.CreateDirectory(printFolder);

            // The name is the chairman's SmallName, then ". ", then the week start as yyyy-MM-dd;
            // with no chairman the name part is empty and the file name begins with ". ".
            string filename = CurrentMeetInfo.GetBrother(StudentNumber.Chairman)?.SmallName
                + ". " + CurrentMeetInfo.WeekFrom.ToString("yyyy-MM-dd");

            if (!printToImage)
            {
                PrinterSettings.Instance.PrintControl(this, filename);
            }
            else
            {
                // Only the image path uses the Print folder under the application directory; this
                // method returns true in either case.
                PrinterSettings.Instance.PrintAsPicture(this, Path.Combine(printFolder, filename + ".jpg"), true);
            }

            return true;
        }

        public void InitEdit()
        {
            ShowNotifications = true;

            foreach (var field in FindAllEditFields(this))
            {
                // The text after the "tb" prefix must name a SundaySchedule property, e.g.
                // "tbChairman" gives "Chairman"; other TextBlocks do not get the click handler.
                if (field.Name.StartsWith("tb"))
                {
                    var propertyName = field.Name.Substring(2);

                    if (Utils.IsPropertyExists(typeof(SundaySchedule), propertyName))
                    {
                        field.MouseLeftButtonUp += tbChairman_MouseLeftButtonUp;
                    }
                }
            }

            // Styles are applied once on entering edit mode, and after each selection the click
            // handler applies them again.
            UpdateEditStyles();

            panelCheckboxes.Visibility = Visibility.Visible;
        }

        internal void Init()
        {
            // The notification border gets the control itself as its DataContext, so its bindings
            // read properties such as ShowNotifications.
            this.ResetDataContext();
            borderNotifications.DataContext = this;

            UpdateTimes();
            ShowHideChairmanInfo(ShowChairmanInfo);
            // The handler ignores its arguments, so calling it directly brings the row visibility
            // in line with the current checkbox state.
            CongressClick(null, null);
        }

        private void UpdateTimes()
        {
            // Each Next call gets a length in minutes, so the calls must run in the order of the
            // meeting parts.
            var calc = new MeetTimeCalculator(MainSettings.Current.MeetStartTime);

            timeStartSong1.Text = calc.Next(0);
            timeStartThreasures.Text = calc.Next(CurrentMeetInfo.StartWordsTime);
            // An unset speech counts as 7 minutes and the study gets the rest of 15, e.g. a 10
            // minute speech leaves 5; a set Speech2Minutes is used as it is.
            var speechMinutes = CurrentMeetInfo.Speech1Minutes > 0 ? CurrentMeetInfo.Speech1Minutes : 7;
            var timeStudyMinutes = CurrentMeetInfo.Speech2Minutes > 0 ? CurrentMeetInfo.Speech2Minutes : 15 - speechMinutes;

            if (!CurrentMeetInfo.District)
            {
                timeStartBibleStudy.Text = calc.Next(timeStudyMinutes);
                timeStartSong3.Text = calc.Next(CurrentMeetInfo.EndWordsTime);
            }
            else
            {
                // In a district week fixed 3 and 30 minute steps are used in place of the study
                // length and EndWordsTime.
                timeStartDistrict.Text = calc.Next(3);
                timeStartSong3.Text = calc.Next(30);
            }

            ButtonReloadMeet.Visibility = Visibility.Visible;
        }

        private void ShowHideChairmanInfo(bool show)
        {
            if (!show) return;

            // The notes go into the grid only once; later calls return early, so Init or a paste
            // does not add them twice.
            if (chairmanInfoAdded) return;

            for (int i = 0; i < 8; i++)
            {
                // i from 0 to 7 gives lessons 1 to 4 in room 0 and then in room 1, e.g. i = 5
                // gives lesson 2 in room 1.
                AddChairmanInfo(1 + i % 4, i / 4);
            }

            chairmanInfoAdded = true;
        }

        private void CongressClick(object sender, RoutedEventArgs e)
        {
            // When District is checked the Bible study row collapses and the district row shows;
            // an unset checkbox counts as unchecked.
            rowBibleStudy.Height = cbDistrict.IsChecked ?? false ? GridLengthExtensions.Empty() : GridLengthExtensions.Auto();
            rowDistrict.Height = cbDistrict.IsChecked ?? false ? GridLengthExtensions.Auto() : GridLengthExtensions.Empty();
        }

        private void AddChairmanInfo(int lessonNumber, int roomNumber)
        {
            var lesson = CurrentMeetInfo.GetLessonInfo((LessonNumber)lessonNumber, (RoomNumber)roomNumber);

            if (lesson == null || CurrentMeetInfo.IsVideoLesson((LessonNumber)lessonNumber)) return;
            // Lesson 1 in rooms other than the first is skipped unless ShowReadBibleAtOtherClasses
            // is set.
            if (lessonNumber == 1 && roomNumber != 0 && !MainSettings.Current.ShowReadBibleAtOtherClasses.GetValueOrDefault()) return;

            var lessonTypeTextBlock = new TextBlock
            {
                FontWeight = FontWeights.Bold,
                Text = lesson.LessonHistory?.CurrentMaterial
            };

            var lessonDescriptionTextBlock = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 15, 0, 0),
                FontStyle = FontStyles.Italic,
            };
            lessonDescriptionTextBlock.Inlines.Add(new Run(lesson.LessonHistory?.DisplayName));

            var comments = lesson.Student?.GetPrevLessonComments(CurrentMeetInfo.WeekFrom);
            if (!string.IsNullOrWhiteSpace(comments))
            {
                lessonDescriptionTextBlock.Inlines.Add(new Run(" (" + comments + ")") { Style = (Style)FindResource("Comments") });
            }


            var studentNameTextBlock = new TextBlock
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Center,
                Style = (Style)FindResource("Annotation"),
                Text = lesson.Student?.FullName + (!string.IsNullOrWhiteSpace(lesson.Student?.Comments) ? " (" + lesson.Student.Comments + ")" : string.Empty),
            };

            Grid.SetColumn(lessonTypeTextBlock, 1);
            // Room 0 goes to column 3 and room 1 to column 1; the lesson type always starts in
            // column 1 and spans two columns.
            Grid.SetColumn(lessonDescriptionTextBlock, 3 - roomNumber * 2);
            Grid.SetColumn(studentNameTextBlock, 3 - roomNumber * 2);
            Grid.SetColumnSpan(lessonTypeTextBlock, 2);
            Grid.SetColumnSpan(studentNameTextBlock, 2);
            Grid.SetColumnSpan(lessonDescriptionTextBlock, 2);

            // Lesson 1 uses row 13, and lesson n uses row 16 + 2(n - 1), e.g. lesson 2 uses row 18
            // and lesson 4 uses row 22; that row is then fixed at 80 pixels.
            var rowNumber = lessonNumber == 1 ? 13 : 16 + (lessonNumber - 1) * 2;
            MainGrid.RowDefinitions[rowNumber].Height = new GridLength(80d, GridUnitType.Pixel);
            Grid.SetRow(lessonTypeTextBlock, rowNumber);
            Grid.SetRow(lessonDescriptionTextBlock, rowNumber);
            Grid.SetRow(studentNameTextBlock, rowNumber);

            MainGrid.Children.Add(lessonTypeTextBlock);
            MainGrid.Children.Add(lessonDescriptionTextBlock);
            MainGrid.Children.Add(studentNameTextBlock);
        }

        private void UpdateEditStyles()
        {
            Style usualStyle = (Style)FindResource("EditField");
            Style highlightStyle = (Style)FindResource("BrotherDuplicate");
            var duplicateBrotherIds = CurrentMeetInfo.GetDuplicateBrotherIds();

            foreach (var field in FindAllEditFields(this))
            {
                if (field.Name.StartsWith("tb"))
                {
                    var propertyName = field.Name.Substring(2);

                    // Reflection maps "tbChairman" to MeetInfo.ChairmanBrother; a brother who is
                    // in the duplicate list gets the highlight style.
                    if (Utils.IsPropertyExists(typeof(MeetInfo), propertyName + "Brother"))
                    {
                        var brother = (Student)Utils.GetPropertyValue(CurrentMeetInfo, propertyName + "Brother");
                        field.Style = brother != null && duplicateBrotherIds.Contains(brother.Id) ? highlightStyle : usualStyle;
                    }
                }
                else if (field.Name.Contains("Student"))
                {
                    // Fields whose names contain "Student" but do not start with "tb" always get
                    // the normal style.
                    field.Style = usualStyle;
                }
            }

            this.Parent.FindParent<MainSchedule>()?.UpdateCounts();

            congregationNotifications.AllowEdit = true;
        }

        private void tbChairman_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var textBlock = (TextBlock)sender;
            var nameOfTask = textBlock.Name.Substring(2);
            // Enum.Parse throws if the suffix is not a SundayTaskType name, so the SundaySchedule
            // property names checked in InitEdit must also exist in that enum.
            var taskType = (SundayTaskType)Enum.Parse(typeof(SundayTaskType), nameOfTask);

            var brotherSelectWindow = new SelectBrotherWindow(GetRulesForBrother(textBlock), CurrentMeetInfo)
            {
                HighligtedStudent = CurrentMeetInfo.Sunday.GetBrother(taskType),
                Owner = Application.Current.MainWindow
            };

            // The selection is saved before UpdateEditStyles so that duplicate highlighting sees
            // the new brother; ShowDialog blocks until the picker closes.
            brotherSelectWindow.OnBrotherSelected += (s, args) =>
            {
                CurrentMeetInfo.Sunday.SetBrother(taskType, args.SelectedStudent);
                UpdateEditStyles();
            };

            brotherSelectWindow.ShowDialog();
        }

        private StudyRules GetRulesForBrother(TextBlock textBlock)
        {
            // Prayer and last prayer share the Prayer rules; any other field gets StudyRules.None.
            if (Equals(textBlock, tbChairman))
            {
                return StudyRules.Chairman;
            }
            if (Equals(textBlock, tbWatchtowerHost))
            {
                return StudyRules.WatchtowerHost;
            }
            if (Equals(textBlock, tbPublicSpeaker))
            {
                return StudyRules.PublicSpeech;
            }
            if (Equals(textBlock, tbPrayer) || Equals(textBlock, tbLastPray))
            {
                return StudyRules.Prayer;
            }
            if (Equals(textBlock, tbWatchtowerReader))
            {
                return StudyRules.Reader;
            }

            return StudyRules.None;
        }

        private IEnumerable<FrameworkElement> FindAllEditFields(DependencyObject parent)
        {
            // The logical tree is searched depth first, and each match's own children are searched
            // as well.
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                if (child is TextBlock textBlock && textBlock.Name != null)
                {
                    yield return textBlock;
                }

                foreach (FrameworkElement stackPanel in FindAllEditFields(child))
                {
                    yield return stackPanel;
                }
            }
        }

        private void OpenSettings(object sender, MouseButtonEventArgs e)
        {
            // The settings window opens on tab 2; once it closes, the parent schedule rebuilds all
            // meetings so the new settings take effect.
            new SettingsWindow { SelectedTab = 2, Owner = Application.Current.MainWindow }.ShowDialog();

            this.Parent.FindParent<MainSchedule>()?.InitMeetings();
        }

        private void TextBlockCongressMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cbCongress.IsChecked = !cbCongress.IsChecked;
        }

        private void TextBlockDistrictMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            cbDistrict.IsChecked = !cbDistrict.IsChecked;
        }

        private void ReloadMeetClick(object sender, RoutedEventArgs e)
        {
            // Loaded is cleared so the reload treats the meet as not loaded, and the button stays
            // disabled until the reload task finishes.
            CurrentMeetInfo.Loaded = false;

            ButtonReloadMeet.IsEnabled = false;
            ((MainWindow)Application.Current.MainWindow)?.Reload(CurrentMeetInfo).ContinueWith(_ =>
            {
                // The continuation may run off the UI thread, so the button is re-enabled through
                // the Dispatcher.
                Dispatcher.Invoke(() => ButtonReloadMeet.IsEnabled = true);
            });
        }

        private void ButtonShowHistory_OnClick(object sender, RoutedEventArgs e)
        {
            new MeetHistoryWindow { MeetInfo = CurrentMeetInfo }.ShowDialog();
        }

        private void CopyMeetItem_Click(object sender, RoutedEventArgs e)
        {
            var stringTransformer = new MeetInfoStringTransformer(CurrentMeetInfo);
            Clipboard.SetText(stringTransformer.Serialize());
        }

        private void ResetMeetItem_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is cleared unless the user confirms; after the reset, Init redraws the times
            // and rows from the emptied meet.
            if (!Utils.AskQuestion(Properties.Resources.MessageBox_Question, Properties.Resources.MessageBox_ClearMeetConfirmation)) return;

            var stringTransformer = new MeetInfoStringTransformer(CurrentMeetInfo);
            stringTransformer.Reset();
            Init();
        }

        private void PasteMeetItem_Click(object sender, RoutedEventArgs e)
        {
            var stringTransformer = new MeetInfoStringTransformer(CurrentMeetInfo);
            // The clipboard text is read into the current meet object, then Init refreshes the
            // times and rows from it.
            stringTransformer.Deserialize(Clipboard.GetText());
            Init();
        }
    }
}
