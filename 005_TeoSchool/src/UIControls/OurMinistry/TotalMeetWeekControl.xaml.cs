/*
 * Shows a four-week grid of Sunday meeting roles (chairman, watchtower leader, reader) and writes
 * edits back to the meeting objects and to the shared MainSettings.Current. The constructor fills
 * the four columns by following NextMeet from the given meeting. Each column's TextBoxWithValues
 * boxes hold their meeting in Tag, and the text-changed handlers and the refresh after auto-fill
 * both depend on that. The auto-fill buttons save a rotation list in settings, apply it to every
 * stored meeting from the first visible week onward, and then redraw the columns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MelnoDex;
using MelnoDex.UIControls;
using TeoSchool.Code;
using TeoSchool.Code.Entity;

namespace TeoSchool.UIControls.OurMinistry
{
    /// <summary>
    /// Interaction logic for TotalMeetWeekControl.xaml
    /// </summary>
    public partial class TotalMeetWeekControl : IPrintableControl, IMeetWeekControl
    {
        #region CurrentInfo

        public MeetInfo CurrentMeetInfo
        {
            // If no DataContext is set yet, the global current meeting is assigned to it and
            // returned, so the getter can change state on first read.
            get => (MeetInfo) DataContext ?? (MeetInfo) (DataContext = MeetInfo.CurrentMeet);
            private set => DataContext = value;
        }

        #endregion
        #region Show
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowNotifications { get; set; }

        #endregion
        #region ctor

        public TotalMeetWeekControl(MeetInfo currentMeet)
        {
            InitializeComponent();
            CurrentMeetInfo = currentMeet;
            // Init needs the DataContext set just above, because it starts from CurrentMeetInfo.
            Init();
        }


        #endregion
        #region IPrintable
        public void PrepareForPrint()
        {
            // The fill buttons are hidden so they do not appear on the printed page.
            ButtonFillChairmen.Visibility = Visibility.Collapsed;
            ButtonFillWatchtower.Visibility = Visibility.Collapsed;
            ButtonFillReader.Visibility = Visibility.Collapsed;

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
           
            // The Print folder under the application directory is created on both paths, but only
            // the image path writes into it.
            string printFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Print");

            Directory.CreateDirectory(printFolder);

            // A missing chairman makes the null-conditional yield null, which concatenates as
            // empty, so the name then starts with ". " followed by the week start in yyyy-MM-dd
            // form.
            string fileName =
                CurrentMeetInfo.GetBrother(StudentNumber.Chairman)?.SmallName + ". " +
                CurrentMeetInfo.WeekFrom.ToString("yyyy-MM-dd");

            if (!printToImage)
            {
                PrinterSettings.Instance.PrintControl(this,fileName);
            }
            else
            {
                PrinterSettings.Instance.PrintAsPicture(this, Path.Combine(printFolder, fileName + ".jpg"), true);
            }

            // Returns true on both paths; the printer-settings call results are not checked.
            return true;
        }
        #endregion

        #region Button
        private void ButtonFillChairmen_Click(object sender, RoutedEventArgs e)
        {
            ButtonFillPropertyClick(
                "Chairman",
                "Автозаполнение председателей.", 
                "Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.");
        }

        private void ButtonFillWatchtower_Click(object sender, RoutedEventArgs e)
        {
            ButtonFillPropertyClick(
                "Watchtower",
                "Автозаполнение руководителя сторожевой." ,
                "Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.");
        }

        private void ButtonFillReader_Click(object sender, RoutedEventArgs e)
        {
            ButtonFillPropertyClick(
                "Reader",
                "Автозаполнение чтецов для сторожевой." ,
                "Укажите список братьев, которые будут чередоваться по очереди, начиная с первой видимой недели.");
        }

        private void ButtonFillPropertyClick(string propertyName, string dialogCaption, string dialogText)
        {
            if (CurrentMeetInfo == null)
            {
                Utils.ShowErrorMessage("Не выбрана неделя",
                    "Неделя не выбрана. Это ошибка. Такого быть не должно. Если случилось - пишите мне на support@mail.example");
                return;
            }

            // Reads the saved list from the setting named "AutoFill" plus the property name by
            // reflection, then applies GetFirstListNotEmpty with a role-specific fallback:
            // MeetBrosers for readers, AllChairmans otherwise. The result is offered one name per
            // line as the prompt's default text.
            List<string> examples = ((List<string>) Utils.GetPropertyValue(MainSettings.Current,
                "AutoFill" + propertyName)).GetFirstListNotEmpty(propertyName ==
                                                                                   "Reader"
                ? MainSettings.Current.MeetBrosers
                : MainSettings.Current.AllChairmans);

            string result = Utils.ShowPromptDialog(dialogCaption, dialogText, string.Join("\n", examples));

            UpdateAutofillMeetsProperty(propertyName, result);
        }

        private void UpdateAutofillMeetsProperty(string propertyName, string result)
        {
            // A null result from the prompt ends the method here, leaving the settings and
            // meetings untouched.
            if (result == null)
            {
                return;
            }

            // Lines are trimmed and blank ones dropped, so "A\n\n B \n" gives [A, B].
            List<string> chairmans = result
                .Split('\n').Select(item=>item.Trim())
                .Where(item => !string.IsNullOrEmpty(item)).ToList();
            
            // The cleaned list is saved before the empty check, so submitting an empty prompt
            // clears the stored rotation.
            Utils.UpdateProperty(MainSettings.Current,"AutoFill" + propertyName, chairmans);

            if (chairmans.Count == 0)
            {
                return;
            }

            int chairmanNumber = 0;
            DateTime fromDate = CurrentMeetInfo.WeekFrom.Date;

            // Names are handed out in rotation in the order Meets enumerates. For example, with
            // [A, B] and three weeks from the first visible one, the weeks get A, B, A; weeks
            // before the first visible one are skipped.
            foreach (var item in MainSettings.Current.Meets)
            {
                if (item.Key < fromDate)
                {
                    continue;
                }

                Utils.UpdateProperty(item.Value, "Sunday" + propertyName, chairmans[chairmanNumber]);

                chairmanNumber++;

                if (chairmanNumber >= chairmans.Count)
                {
                    chairmanNumber = 0;
                }
            }


            UpdateVisibleMeets();
        }

        private void UpdateVisibleMeets()
        {
            // Each column's chairman box Tag serves as that column's meeting; FillValues rereads
            // the values that auto-fill changed.
            for (int i = 1; i <= 4; i++)
            {
                TextBoxWithValues textBox = (TextBoxWithValues)FindName("Chairman"+i);
                MeetInfo meetInfo = (MeetInfo)textBox.Tag;

                if (meetInfo!=null)
                {
                    FillValues(meetInfo,i);  
                }
            }
        }

        #endregion
        #region events
        private void MeetPropertyOnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The handler is attached to the inner TextBox, whose Tag points to the owning
            // TextBoxWithValues; that control's Tag holds the meeting.
            TextBox textBox = (TextBox)sender;
            TextBoxWithValues parent = (TextBoxWithValues) textBox.Tag;
            MeetInfo meet = (MeetInfo)parent.Tag;

            // Tag is still null before FillValues has run for the column, so early text changes
            // are ignored.
            if (meet == null)
            {
                return;
            }

            // The owner's control name selects the target property, e.g. a box named Reader2
            // writes SundayReader2.
            Utils.UpdateProperty(meet, "Sunday" + parent.Name, textBox.Text);

        }

        private void SundayMeetStartTime_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            MainSettings.Current.DefaultParamMeetSunday1StartTime = SundayMeetStartTime.Text;
        }

        #endregion
        #region public methods
        public void InitEdit()
        {
            ShowNotifications = true;
        }
        #endregion
        #region privates
        private void Init()
        {
            MeetInfo meet = CurrentMeetInfo;

            for (int i = 1; i <= 4; i++)
            {
                FillValues(meet, i);

                // Each column uses the next week's meeting; FillValues throws if the chain ends
                // before the fourth column.
                meet = meet.NextMeet;
            }
        }
        public void FillValues(MeetInfo meet,int columnNumber)
        {
            if (meet == null)
            {
                throw new ArgumentNullException(nameof(meet));
            }

            if (columnNumber == 1)
            {
                // Column 1 sets the meeting as the DataContext, so the data context follows the
                // first visible week.
                CurrentMeetInfo = meet;
            }
             
            TextBoxWithValues chairman = (TextBoxWithValues)FindName("Chairman" + columnNumber);
            TextBoxWithValues watchtower = (TextBoxWithValues)FindName("Watchtower" + columnNumber);
            TextBoxWithValues reader = (TextBoxWithValues)FindName("Reader" + columnNumber);
            // The meeting goes into all three Tags, which the text-changed handler and
            // UpdateVisibleMeets read later.
            chairman.Tag = watchtower.Tag = reader.Tag = meet;

            chairman.Text = meet.SundayChairman1;
            watchtower.Text = meet.SundayWatchtower1;
            reader.Text = meet.SundayReader1;



            //auto update source

            chairman.InitAutoUpdateSource(
                MainSettings.Current.AutoFillChairman1
                    .GetFirstListNotEmpty(MainSettings.Current.AllChairmans));
            watchtower.InitAutoUpdateSource(
                MainSettings.Current.AutoFillWatchtower1
                    .GetFirstListNotEmpty(MainSettings.Current.AllChairmans));
            reader.InitAutoUpdateSource(
                MainSettings.Current.AutoFillReader1
                    .GetFirstListNotEmpty(MainSettings.Current.MeetBrosers));

            // Assigning this text raises SundayMeetStartTime_OnTextChanged, which writes the value
            // back into the same setting.
            SundayMeetStartTime.Text = MainSettings.Current.DefaultParamMeetSunday1StartTime;
        }
        #endregion
    }
}
