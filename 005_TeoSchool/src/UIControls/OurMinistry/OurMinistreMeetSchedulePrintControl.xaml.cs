/*
 * Builds and prints a four-week meeting schedule. The constructor creates one column of named edit
 * controls per week in MainGrid, then fills columns 1 to 4 from a meet and the next three meets
 * reached through NextMeet. Each control is found later by its generated name and carries its meet
 * in Tag. The Tag lets text edits write the public talk fields back, and lets the autofill button
 * refill the visible weeks. The autofill button stores a rotating list of Bible readers in
 * MainSettings and assigns it to every meet from the shown week on. Printing saves a picture into
 * a Print folder and, unless only an image is wanted, also prints the control in landscape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MelnoDex;
using MelnoDex.UIControls;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.OurMinistry
{
    public partial class OurMinistreMeetSchedulePrintControl : IPrintableControl
    {
        /// <summary>
        /// Grid row indexes inside MainGrid; rows 1, 3, 7, 12 and 17 get no generated control.
        /// </summary>
        private const int WeekFromGridRowNumber = 0;
        private const int ChairmanGridRowNumber = 2;
        private const int MainSpeechTellerGridRowNumber = 4;
        private const int PearlsTellerRowNumber = 5;
        private const int Student1GridRowNumber = 6;
        private const int VideosTellerGridRowNumber = 8;
        private const int Student2GridRowNumber = 9;
        private const int Student3GridRowNumber = 10;
        private const int Student4GridRowNumber = 11;
        private const int Speech1GridRowNumber = 13;
        private const int Speech2GridRowNumber = 14;
        private const int BibleStudyTellerGridRowNumber = 15;
        private const int BibleStudyReaderGridRowNumber = 16;
        private const int PublicSpeekGridRowNumber = 18;
        private const int PublicSpeekerGridRowNumber = 19;
        /// <summary>
        /// Maps control index to grid row. InitTextBoxes creates its 15 controls, and FillValues
        /// lists its 15 property paths, in this same order, so entry i ties the i-th control and
        /// the i-th property to one row.
        /// </summary>
        private static readonly int[] FieldRowNumbers = new int[]
        {
            WeekFromGridRowNumber,
            ChairmanGridRowNumber,
            MainSpeechTellerGridRowNumber,
            PearlsTellerRowNumber,
            Student1GridRowNumber,
            VideosTellerGridRowNumber,
            Student2GridRowNumber,
            Student3GridRowNumber,
            Student4GridRowNumber,
            Speech1GridRowNumber,
            Speech2GridRowNumber,
            BibleStudyTellerGridRowNumber,
            BibleStudyReaderGridRowNumber,
            PublicSpeekGridRowNumber,
            PublicSpeekerGridRowNumber
        };

        /// <summary>
        /// Set on the first layout pass so the autofill hint is considered at most once per
        /// instance.
        /// </summary>
        private bool loaded;
        public MeetInfo MeetInfo { get; set; }

        /// <summary>
        /// Starts from the meet of the Monday nearest today; if FindMeetByDate returns null, the
        /// chained constructor throws ArgumentNullException.
        /// </summary>
        public OurMinistreMeetSchedulePrintControl() : this(MainSettings.FindMeetByDate(DateUtils.FindNearestMonday(DateTime.Today)))
        {
        }

        public OurMinistreMeetSchedulePrintControl(MeetInfo meetInfo)
        {
            MeetInfo = meetInfo ?? throw new ArgumentNullException(nameof(meetInfo));
            InitializeComponent();

            // Controls must exist in columns 1 to 4 before InitMeet runs, because filling looks
            // them up by name.
            for (var i = 1; i <= 4; ++i)
            {
                InitTextBoxes(i);
            }

            ApplyTemplate();

            InitMeet();

            // Only an explicit true replaces the Sunday title; false or null keeps the XAML text.
            if (MainSettings.Current.UseChangesForRussia == true)
            {
                SundayMeetTitle.Text = "Изучение статьи";
            }
        }

        private void InitMeet()
        {
            SundayMeet2.Visibility = MainSettings.Current.ShowSecondSundayMeet == true ? Visibility.Visible : Visibility.Collapsed;
            var meet = MeetInfo;
            // Requires NextMeet to be non-null on the first three meets, since each one is passed
            // on and read in FillMeetValues.
            for (var i = 1; i <= 4; ++i)
            {
                FillValues(meet, i);
                meet = meet.NextMeet;
            }
        }

        private void InitTextBoxes(int columnNumber)
        {
            var controls = new List<FrameworkElement>
            {
                new TextBlock {Style = (Style) Resources["WeekFromHeader"]},
                new TextBox {Style = (Style) Resources["HeaderChairmanTextBox"]}
            };
            // Adds ten plain boxes, control indexes 2 to 11, which FieldRowNumbers places on rows
            // 4, 5, 6, 8, 9, 10, 11, 13, 14 and 15; the count used is the value of
            // Student3GridRowNumber.
            for (var i = 0; i < Student3GridRowNumber; ++i)
            {
                controls.Add(new TextBox());
            }
            // Index 12, the Bible reading row 16, gets a box whose suggestions come from
            // StringUtils.GetFirstListNotEmpty over the saved reader list and MeetBrosers.
            var readerEditTextBoxWithValues = new TextBoxWithValues { Style = (Style)Resources["ReaderEditTextBoxWithValues"], TextBoxStyle = (Style)Resources["ReaderEditTextBox"] };
            readerEditTextBoxWithValues.InitAutoUpdateSource(StringUtils.GetFirstListNotEmpty(MainSettings.Current.AutoFillBibleReader, MainSettings.Current.MeetBrosers));
            controls.Add(readerEditTextBoxWithValues);
            // Indexes 13 and 14 are the public talk rows 18 and 19.
            controls.Add(new TextBox { Style = (Style)Resources["HeaderChairmanTextBox"] });
            controls.Add(new TextBox { Style = (Style)Resources["HeaderChairmanTextBox"] });
            for (var i = 0; i < controls.Count; ++i)
            {
                var control = controls[i];
                var rowNumber = FieldRowNumbers[i];
                // Only controls without a style get one here: rows 6 to 11 use the reader style,
                // every other row the default edit style.
                if (control.Style == null)
                {
                    control.Style = (Style) Resources[rowNumber >= Student1GridRowNumber && rowNumber <= Student4GridRowNumber
                        ? "ReaderEditTextBox"
                        : "DefaultEditTextBox"];
                }
                Grid.SetColumn(control, columnNumber);
                Grid.SetRow(control, rowNumber);
                // For example, column 3 and row 9 give AutoField3_9; FillMeetValues and
                // UpdateVisibleMeets find controls by exactly this pattern.
                control.Name = "AutoField" + columnNumber + "_" + rowNumber;
                var textBox = control as TextBox;
                if (textBox != null)
                {
                    // Only TextBox controls report edits back.
                    textBox.TextChanged += TextBox_TextChanged;
                }
                MainGrid.Children.Add(control);
            }
        }

        /// <summary>
        /// Writes edits back to the meet held in Tag, but only for the public talk title and
        /// speaker rows; other rows change only on screen. FillMeetValues assigns Tag before Text,
        /// so the change raised during filling already sees the meet.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox) sender;
            var columnNumber = Grid.GetColumn(textBox);
            var rowNumber = Grid.GetRow(textBox);
            var meet = (MeetInfo) textBox.Tag;
            switch (rowNumber)
            {
                case PublicSpeekGridRowNumber:
                    meet.PublicSpeek = textBox.Text;
                    break;
                case PublicSpeekerGridRowNumber:
                    meet.PublicSpeeker = textBox.Text;
                    break;
            }
        }

        private void FillValues(MeetInfo meet, int columnNumber)
        {
            SundayMeet1.FillValues(meet, columnNumber);
            SundayMeet2.FillValues(meet, columnNumber);
            // Paths follow FieldRowNumbers order. The leading empty entry pairs with row 0, whose
            // week date is written separately, and the dotted entries reach into MainRoom.
            FillMeetValues(meet, columnNumber, string.Empty, nameof(meet.ChairmanBrother), nameof(meet.MainSpeechTellerBrother), nameof(meet.PearlsTellerBrother), nameof(meet.MainRoom) + "." + nameof(meet.MainRoom.Student1DisplayName), nameof(meet.VideosTeller), nameof(meet.MainRoom) + "." + nameof(meet.MainRoom.Student2DisplayName), nameof(meet.MainRoom) + "." + nameof(meet.MainRoom.Student3DisplayName), nameof(meet.MainRoom) + "." + nameof(meet.MainRoom.Student4DisplayName), nameof(meet.Speech1Brother), nameof(meet.Speech2Brother), nameof(meet.BibleStudyTellerBrother), nameof(meet.BibleReaderBrother), nameof(meet.PublicSpeek), nameof(meet.PublicSpeeker));
        }

        private void FillMeetValues(MeetInfo meet, int columnNumber, params string[] properties)
        {
            ((TextBlock)LogicalTreeHelper.FindLogicalNode(MainGrid, "AutoField" + columnNumber + "_" + WeekFromGridRowNumber)).Text =
                meet.WeekFrom.ToString("dd.MM.yyyy");

            for (var i = 0; i < properties.Length; ++i)
            {
                var rowNumber = FieldRowNumbers[i];
                var element = ((FrameworkElement)LogicalTreeHelper.FindLogicalNode(MainGrid,
                    "AutoField" + columnNumber + "_" + rowNumber));
                // Rows with no control of that name in this column are skipped.
                if (element == null)
                {
                    continue;
                }
                var value = GetMeetValue(meet, properties[i]);
                var textBox = element as TextBox;
                var readerEditTextBoxWithValues = element as TextBoxWithValues;
                // Set before Text so TextBox_TextChanged can read the meet while the value is
                // being assigned.
                element.Tag = meet;
                if (textBox != null)
                {
                    textBox.Text = value;
                    if (rowNumber == PublicSpeekGridRowNumber)
                    {
                        textBox.TextAlignment = TextAlignment.Center;
                    }
                    textBox.TextWrapping = TextWrapping.Wrap;
                }
                else if (readerEditTextBoxWithValues != null)
                {
                    readerEditTextBoxWithValues.Text = value;
                }
                
                if (textBox != null && rowNumber >= VideosTellerGridRowNumber && rowNumber <= Student4GridRowNumber)
                {
                    // Rows 8 to 11: in a first week the video row stays clear and student rows 9
                    // to 11 turn light gray; in any other week it is the reverse.
                    textBox.Background =
                        (rowNumber == VideosTellerGridRowNumber && meet.IsFirstWeek ||
                        rowNumber != VideosTellerGridRowNumber && !meet.IsFirstWeek
                            ? (Brush) null
                            : Brushes.LightGray);
                }
            }
        }

        /// <summary>
        /// Converts a property value for display: null becomes an empty string, a Student becomes
        /// its SmallName, and anything else uses ToString.
        /// </summary>
        private string GetMeetValue(MeetInfo meet, string property)
        {
            var value = Utils.GetPropertyValue(meet, property);
            if (value == null)
            {
                return string.Empty;
            }
            if (value is Student student)
            {
                return student.SmallName;
            }
            return value.ToString();
        }

        /// <summary>
        /// Nothing to prepare here; the print path below does its own setup.
        /// </summary>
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

        /// <summary>
        /// Both public print entry points land here. The picture is always written to the Print
        /// folder under the application directory, and a paper print follows only when printToImage
        /// is false.
        /// </summary>
        private bool PrintMultiplePages(bool printToImage)
        {
            // The fill button is hidden before printing so it does not appear in the output.
            ButtonFillReader.Visibility = Visibility.Hidden;

            SundayMeet1.PreparePrint();
            SundayMeet2.PreparePrint();
            InvalidateVisual();

            var weekFromText = MeetInfo.WeekFrom.ToString("dd.MM.yyyy");
            var currDir = AppDomain.CurrentDomain.BaseDirectory;
            var printDir = Path.Combine(currDir, "Print");
            Directory.CreateDirectory(printDir);
            // weekFromText is already a string, so the dd.MM.yyyy specifier has no effect and the
            // text is inserted as it is.
            var printControlLabel = string.Format(CultureInfo.CurrentUICulture, "График встреч {0:dd.MM.yyyy}.", weekFromText);
            var fileName = Path.Combine(printDir, printControlLabel + ".jpg");
            PrinterSettings.Instance.PrintAsPicture(this, fileName, printToImage);
            if (printToImage)
            {
                return true;
            }
            
            // Landscape applies only to this print; finally restores the previous orientation even
            // if printing throws.
            var oldPageOrientation = PrinterSettings.Instance.Dialog.PrintTicket.PageOrientation;
            PrinterSettings.Instance.Dialog.PrintTicket.PageOrientation = new System.Printing.PageOrientation?(System.Printing.PageOrientation.Landscape).Value;
            try
            { 
                PrinterSettings.Instance.PrintControl(this, printControlLabel);
            }
            finally {
                PrinterSettings.Instance.Dialog.PrintTicket.PageOrientation = oldPageOrientation;
            }
            return true;
        }

        private void ButtonFillReaderClick(object sender, RoutedEventArgs e)
        {
            ButtonFillPropertyClick("Автозаполнение чтецов для изучения Библии в собрании.");
        }

        private void ButtonFillPropertyClick(string dialogCaption)
        {
            if (MeetInfo == null)
            {
                Utils.ShowErrorMessage("Не выбрана неделя (MeetInfo)", "Неделя не выбрана. Это ошибка. Такого быть не должно. Если случилось - пишите мне на author@mail.example");
                return;
            }

            // The prompt is prefilled with the same list the reader box offers, one name per line.
            var defaultValue = StringUtils.GetFirstListNotEmpty(MainSettings.Current.AutoFillBibleReader, MainSettings.Current.MeetBrosers);

            var result = Utils.ShowPromptDialog(dialogCaption,
                "Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.", string.Join("\n", defaultValue));
            UpdateAutofillMeetsProperty(result);
        }

        private void UpdateAutofillMeetsProperty(string result)
        {
            if (result == null)
            {
                return;
            }
            // Trim also removes carriage returns left by Windows line breaks, and blank lines are
            // dropped.
            var textList = result.Split('\n').Select(item => item.Trim()).Where(item => !string.IsNullOrEmpty(item)).ToList();
            // Saved before the empty check, so submitting nothing clears the stored list without
            // touching any meet.
            MainSettings.Current.AutoFillBibleReader = textList;
            if (textList.Count == 0)
            {
                return;
            }

            // Round robin over meets dated on or after the shown week, in the order Meets yields
            // them: with readers A, B, C and five such meets, they get A, B, C, A, B.
            var index = 0;
            var currentDate = MeetInfo.WeekFrom.Date;
            foreach (var elem in MainSettings.Current.Meets)
            {
                if (elem.Key < currentDate)
                {
                    continue;
                }
                elem.Value.BibleReader = textList[index];
                ++index;
                if (index >= textList.Count)
                {
                    index = 0;
                }
            }

            UpdateVisibleMeets();
        }

        /// <summary>
        /// Refreshes the four columns from the meets stored in the chairman boxes' Tag, so values
        /// changed in the meets show on screen; a column with no tag is left as is.
        /// </summary>
        private void UpdateVisibleMeets()
        {
            for (var i = 1; i <= 4; ++i)
            {
                var meet = (MeetInfo)((TextBox)LogicalTreeHelper.FindLogicalNode(MainGrid, "AutoField" + i + "_" + ChairmanGridRowNumber))
                    .Tag;
                if (meet != null)
                {
                    FillValues(meet, i);
                }
            }
        }

        /// <summary>
        /// Both settings are copied whichever box changed; the null checks cover the event firing
        /// while XAML loading still has named fields unassigned.
        /// </summary>
        private void MeetStartsSunday_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (MeetStartsSunday != null)
            {
                MainSettings.Current.DefaultParamMeetSundayStartsFrom = MeetStartsSunday.Text;
            }
            if (MeetStartsHeaderOurLife != null)
            {
                MainSettings.Current.DefaultParamMeetOurMinistryStartsFrom = MeetStartsHeaderOurLife.Text;
            }
        }

        /// <summary>
        /// Shows the autofill hint on the first layout pass only, and only while the ministry start
        /// setting has never been stored.
        /// </summary>
        private void OurMinistreMeetSchedulePrintControl_OnLayoutUpdated(object sender, EventArgs e)
        {
            if (!loaded)
            {
                loaded = true;
                if (MainSettings.Current.DefaultParamMeetOurMinistryStartsFrom == null)
                {
                    MessageBox.Show(
                        "Можно автоматически заполнить списки чтецов, ведущих сторожевую и председателей на встречах. Для этого нужно нажать кнопку Заполнить и ввести братьев, каждого на отдельной строчке. Они будут чередоваться по очереди.");
                }
            }
            
        }
    }
}
