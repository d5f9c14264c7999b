/*
 * Lays out one week's meeting for the current room on a single printable page. The constructor
 * fills the header fields and brother names, then builds the lesson panel from the week's lessons.
 * Each render resizes the lesson comment areas so the page height approaches a fixed A4 value.
 * Printing saves a picture into the Print folder and, unless only an image is requested, sends the
 * control to the printer without changing orientation.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.OurMinistry
{
    /// <summary>
    /// Interaction logic for OurMinistryMeetPrintControl.xaml
    /// </summary>
    public partial class OurMinistryMeetPrintControl: IPrintableControl
    {
        /// <summary>
        /// Target page height, in device-independent units, used by UpdateLessonHeights.
        /// </summary>
        private const double PageA4Height = 1090;

        public OurMinistryMeetPrintControl()
        {
            // Takes the meet of the Monday nearest today.
            Meet = MainSettings.FindMeetByDate(DateUtils.FindNearestMonday(DateTime.Today));
            InitializeComponent();
            FillMeetValues();
        }

        public OurMinistryMeetPrintControl(MeetInfo meetInfo)
        {
            Meet = meetInfo ?? throw new ArgumentNullException(nameof(meetInfo));
            InitializeComponent();
            FillMeetValues();
        }

        public MeetInfo Meet { get; }
        public void PrepareForPrint()
        {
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
            var weekFromText = Meet.WeekFrom.ToString("dd.MM.yyyy");
            var currDir = AppDomain.CurrentDomain.BaseDirectory;
            var printDir = Path.Combine(currDir, "Print");
            Directory.CreateDirectory(printDir);
            // The label joins the chairman's full name (empty when there is none), the week date,
            // and the RoomNumber value one after the current room.
            var printControlLabel = string.Format(CultureInfo.CurrentUICulture, "{2}. ШТС от {0}, Класс № {1}", weekFromText, (RoomNumber)((int)MainSettings.CurrentRoom + 1), this.Meet.GetBrother(StudentNumber.Chairman)?.FullName);
            var fileName = Path.Combine(printDir, printControlLabel + ".jpg");
            PrinterSettings.Instance.PrintAsPicture(this, fileName, printToImage);
            if (!printToImage)
            {
                PrinterSettings.Instance.PrintControl(this, printControlLabel);
            }

            return true;
        }

        private void FillMeetValues()
        {
            // The XAML header text serves as a format template whose {0} receives the room name;
            // after one pass the placeholder is gone.
            tbHeader.Text = string.Format(tbHeader.Text, MainSettings.CurrentRoom.ToDisplayName());
            tbWeekFrom.Text = Meet.WeekFrom.Date.ToString("dd.MM.yyyy");
            // The ?. operator leaves a field null when the meet has no brother for that part.
            ChairmanName.Value = Meet.GetBrother(StudentNumber.Chairman)?.SmallName;
            MainSpeech.Value = Meet.GetBrother(StudentNumber.MainSpeechTeller)?.SmallName;
            PearlsTeller.Value = Meet.GetBrother(StudentNumber.PearlsTeller)?.SmallName;
            Speech1Teller.Value = Meet.GetBrother(StudentNumber.Speech1)?.SmallName;
            Speech2Teller.Value = Meet.GetBrother(StudentNumber.Speech2)?.SmallName;
            BibleStudyTeller.Value = Meet.GetBrother(StudentNumber.BibleStudyTeller)?.SmallName;
            AddLessonsToPanel();
            // HideNextWeek collapses the notes row to zero height.
            if (MainSettings.CurrentTemplate.HideNextWeek)
            {
                rowNoteThoughts.Height=new GridLength(0);
            }
        }

        private void AddLessonsToPanel()
        {
            panelLessons.Children.Clear();
            // Bible reading always appears in the main room, and in other rooms only when
            // ShowReadBibleAtOtherClasses is true.
            if (MainSettings.CurrentRoom == RoomNumber.MainRoom || MainSettings.Current.ShowReadBibleAtOtherClasses == true)
            {
                panelLessons.Children.Add(new LessonInfoControl(Meet.GetLessonInfo(LessonNumber.FirstBibleReading, MainSettings.CurrentRoom)));
            }
            if (!Meet.IsFirstWeek)
            {
                // Covers skill lessons from SkillsFirst up to the lesson whose value is 5; missing
                // lessons are skipped, and video lessons show just their title.
                for (var lessonNumber = LessonNumber.SkillsFirst; (int)lessonNumber <= 5; lessonNumber = lessonNumber + 1)
                {
                    var lessonType = Meet.GetLessonType(lessonNumber);
                    if (lessonType == null)
                    {
                        continue;
                    }
                    if (!Meet.IsVideoLesson(lessonNumber))
                    {
                        panelLessons.Children.Add(new LessonInfoControl(Meet.GetLessonInfo(lessonNumber, MainSettings.CurrentRoom)));
                    }
                    else
                    {
                        panelLessons.Children.Add(GetVideoControl(lessonType.Value));
                    }

                    
                }
            }
            else
            {
                // In a first week, a single entry with VideosTeller replaces the skill lessons.
                panelLessons.Children.Add(new ValueTemplateControl
                    {Header = "Готовим преподнесения на этот месяц", Value = Meet.VideosTeller});
            }

            if (MainSettings.CurrentRoom == RoomNumber.MainRoom)
            {
                NextWeekInfo.Init(Meet);
            }
            else
            {
                ChristiansLife.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds a framed bold title sized to NextWeekInfo's width so it lines up with the other
        /// blocks.
        /// </summary>
        private Border GetVideoControl(LessonType lessonType)
        {
            return new Border
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(6),
                Width = NextWeekInfo.Width,
                Child = new TextBlock
                {
                    Text = lessonType.GetDisplayName(), FontWeight = FontWeights.Bold
                }
            };
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            UpdateLessonHeights();
        }

        /// <summary>
        /// Child 0 is fixed at 100, and children 1 to 3 share the gap between PageA4Height and the
        /// current height. For example, ActualHeight 1000 gives each 30 more and 1150 gives each 20
        /// less, so one pass targets a total of 1090. Children that are not lessons, such as video
        /// frames, become null through the as casts and are skipped.
        /// </summary>
        private void UpdateLessonHeights()
        {
            var firstLesson = panelLessons.Children.Count > 0 ? panelLessons.Children[0] as LessonInfoControl : null;
            if (firstLesson != null)
            {
                firstLesson.Height = 100;
            }
            var commentAppend = (PageA4Height - ActualHeight) / 3;
            if (panelLessons.Children.Count > 1)
            {
                AppendLessonCommentHeight(panelLessons.Children[1] as LessonInfoControl, commentAppend);
            }
            if (panelLessons.Children.Count > 2)
            {
                AppendLessonCommentHeight(panelLessons.Children[2] as LessonInfoControl, commentAppend);
            }
            if (panelLessons.Children.Count > 3)
            {
                AppendLessonCommentHeight(panelLessons.Children[3] as LessonInfoControl, commentAppend);
            }
        }

        private static void AppendLessonCommentHeight(LessonInfoControl lessonControl, double commentAppend)
        {
            // A change is applied only if the result stays above 30, so comments never shrink to
            // 30 or less; an auto height (NaN) makes the test false and is left alone.
            if (lessonControl != null && lessonControl.panelComments.Height + commentAppend > 30)
            {
                lessonControl.panelComments.Height += commentAppend;
            }
        }
    }
}
