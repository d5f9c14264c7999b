/*
 * Fills a printable ministry-lesson form from a StudentLessonInfo: student, partner, week,
 * subject, material, skill text and room buttons. The parameterized constructor chains to the
 * parameterless one, which builds the XAML and optionally applies the Russian-specific labels.
 * Only then are the named elements filled. For meets flagged IsOurMinistry2019, the skill text
 * comes from the meet, and lessons after SpeechFrom20xxMinistry may also get a grid of the week's
 * lesson names. Otherwise the text comes from the lesson history.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.OurMinistry
{
    /// <summary>
    /// Управляет печатной формой для занятия по служению из 2018 года
    /// </summary>
    public partial class LessonMinistryPrint2018Control : IPrintableControl
    {
        private readonly StudentLessonInfo studentLessonInfo;

        private MeetInfo CurrentMeet { get; }
        private LessonType? CurrentLessonType { get; }

        /// <summary>
        /// Создает экземпляр печатной формы занятия по служению из 2018 года
        /// </summary>
        public LessonMinistryPrint2018Control()
        {
            InitializeComponent();
            // A null setting counts as false, so the Russian layout is applied only when it is
            // explicitly enabled.
            if (MainSettings.Current.UseChangesForRussia ?? false)
                UpdateFieldsForRussia();
        }

        /// <inheritdoc />
        public void PrepareForPrint()
        {
            // Invalidating forces a fresh render, so the form is redrawn before it is printed.
            InvalidateVisual();
        }

        /// <inheritdoc />
        public bool PrintMultiplePages() => false;
        /// <inheritdoc />
        public bool PrintToImageFile() => false;

        /// <summary>
        /// Chaining to this() runs InitializeComponent first, so StudentName, LessonText and the
        /// other named elements exist before they are assigned.
        /// </summary>
        public LessonMinistryPrint2018Control(StudentLessonInfo studentLessonInfo)
            : this()
        {
            this.studentLessonInfo = studentLessonInfo;
            {
                CurrentMeet = this.studentLessonInfo.CurrentMeetInfo;
                // The result is nullable, because the meet may have no type for this lesson
                // number.
                CurrentLessonType = CurrentMeet.GetLessonType(studentLessonInfo.LessonNumber);

                StudentName.Value = this.studentLessonInfo.Student.FullName;
                // A student without a partner gets a dash line, so the field prints as a visible
                // blank.
                PartnerName.Value = (this.studentLessonInfo.Partner?.SmallName) ?? "––––––––––––––––––";
                WeekDate.Value = CurrentMeet.DisplayWeekFrom;
                txtLessonSubject.Text = this.studentLessonInfo.SpeechDisplayName;
                txtLessonMaterial.Text = this.studentLessonInfo.CurrentMaterial;

                if (CurrentMeet.IsOurMinistry2019)
                {
                    if (studentLessonInfo.LessonNumber > LessonNumber.SpeechFrom20xxMinistry)
                    {
                        WeekDate.Value = CurrentMeet.DisplayWeekFrom;
                        InitLessonGrid();
                    }

                    // A null DisablePrintLessonNumber shows the skill line; only an explicit true
                    // hides it.
                    LessonText.Visibility = MainSettings.Current.DisablePrintLessonNumber ?? false ? Visibility.Collapsed : Visibility.Visible;
                    LessonText.Value = CurrentMeet.GetLessonSkill(studentLessonInfo.LessonNumber)?.FullName;
                }
                else
                {
                    var lesson = studentLessonInfo.LessonHistory.Lesson;
                    // A missing lesson prints as an empty string rather than failing.
                    LessonText.Value = lesson == null ? string.Empty : $"{lesson}";
                }
                
                rbRoom1.IsChecked = studentLessonInfo.RoomNumber == RoomNumber.FirstRoom;
                rbRoom2.IsChecked = studentLessonInfo.RoomNumber == RoomNumber.SecondRoom;
                rbRoom3.IsChecked = studentLessonInfo.RoomNumber == RoomNumber.ThirdRoom;
                // The second room button is enabled only when MaxAllowedRooms is at least 2, and
                // the third only when it is at least 3.
                rbRoom2.IsEnabled = MainSettings.Current.MaxAllowedRooms > 1;
                rbRoom3.IsEnabled = MainSettings.Current.MaxAllowedRooms > 2;
            }
        }

        private void UpdateFieldsForRussia()
        {
            LessonText.Header = "Навык:";
            Description.Visibility = Visibility.Collapsed;
            DescriptionForRussia.Visibility = Visibility.Visible;
        }

        private void InitLessonGrid()
        {
            if (MainSettings.Current.DisablePrintLessonGrid)
                return;

            if (studentLessonInfo.LessonNumber > LessonNumber.SpeechFrom20xxMinistry)
                GridLessonInfo.Visibility = Visibility.Visible;
            // Only lesson numbers from SkillsFirst to SkillsFourth that have a type in the meet
            // get a cell.
            for (var i = LessonNumber.SkillsFirst; i <= LessonNumber.SkillsFourth; i++)
            {
                var lessonType = CurrentMeet.GetLessonType(i);
                if (lessonType != null)
                {
                    // When a type has no short name, the student's CurrentSubject is used instead;
                    // the text is cut to 14 characters to fit the column.
                    var txtCurrentLessonNumber = new TextBlock()
                    {
                        Text = (lessonType.Value.GetSmallDisplayName() ?? studentLessonInfo.CurrentSubject).TruncateText(14),
                        FontSize = 16,
                        Padding = new Thickness(2, 0, 2, 0),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    // The student's own lesson is bold and underlined, and the other lessons are
                    // gray.
                    if (i != studentLessonInfo.LessonNumber)
                    {
                        txtCurrentLessonNumber.Foreground = Brushes.Gray;
                    }
                    else
                    {
                        txtCurrentLessonNumber.FontWeight = FontWeights.Bold;
                        txtCurrentLessonNumber.TextDecorations = TextDecorations.Underline;
                    }

                    // The column is the enum value minus 2; for example, a lesson number with
                    // value 3 goes into column 1.
                    Grid.SetColumn(txtCurrentLessonNumber, (int)i - 2);
                    Grid.SetRow(txtCurrentLessonNumber, 0);
                    GridLessonInfo.Children.Add(txtCurrentLessonNumber);
                }
            }
        }
    }
}
