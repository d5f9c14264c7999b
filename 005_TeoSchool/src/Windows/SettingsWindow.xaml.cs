/*
 * A settings dialog that copies values from MainSettings.Current into its controls, writes them
 * back on save, edits meeting templates and handles sync login, logout and user accounts for
 * administrators. The constructor fills the template, time and language combos before binding
 * DataContext and setting up the sync panels. Saving persists the settings and templates; if a
 * password was typed, it logs in first, and a successful login calls save again to close the
 * window. UpdateSyncSettings redraws the sync panels after every login, logout or user change.
 */
using MelnoDex;
using MelnoDex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Parser;
using TeoSchool.Code.Sync;
using TeoSchool.Code.Templates;
using TeoSchool.Properties;

namespace TeoSchool.Windows
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : UserPosWindow
    {
        /// <summary>
        /// Set by tbPassword_PasswordChanged and cleared after a successful login, so BtnSaveClick
        /// knows whether to log in before closing.
        /// </summary>
        private bool passwordEntered;

        /// <summary>
        /// Lets the caller choose which tab is open, by index into tabControl.
        /// </summary>
        public int SelectedTab { get => tabControl.SelectedIndex; set => tabControl.SelectedIndex = value; }

        public SettingsWindow()
        {
            InitializeComponent();

            // Template lists and the control values tied to them are loaded before the other
            // combos, and DataContext is bound after both.
            ResetTemplateSource();
            InitCombos();
            DataContext = MainSettings.Current;
            UpdateSyncSettings();
        }

        /// <summary>
        /// Chooses between the login and logged-in panels by whether a sync token exists. Admins
        /// also get the user list. If loading users returns null, the token and SyncInfo are
        /// cleared and the method calls itself once more; with SyncInfo now null, that second call
        /// takes the collapse branch and stops.
        /// </summary>
        private void UpdateSyncSettings()
        {
            if (string.IsNullOrWhiteSpace(MainSettings.Current.SyncToken))
            {
                // The user list is shown here, but the role check below collapses it again for
                // anyone without the Admin role.
                panelLoginOrRegister.Visibility = swUsers.Visibility = Visibility.Visible;
                panelLogged.Visibility = Visibility.Hidden;
            }
            else
            {
                panelLogged.Visibility = Visibility.Visible;
                panelLoginOrRegister.Visibility = Visibility.Hidden;
                swUsers.Visibility = Visibility.Hidden;
            }

            tbUserName.Text = MainSettings.Current.SyncUser;
            tbEmail.Text = MainSettings.Current.SyncEmail;

            if (MainSettings.Current.SyncInfo?.Roles.HasRole(AccessRoles.Admin) == true)
            {
                swUsers.Visibility = Visibility.Visible;
                // The list is disabled while users load and enabled again on both the success and
                // failure paths.
                swUsers.IsEnabled = false;

                var users = SyncList.LoadUsers();

                if (users == null)
                {
                    MainSettings.Current.SyncToken = null;
                    MainSettings.Current.SyncInfo = null;
                    swUsers.IsEnabled = true;
                    UpdateSyncSettings();
                    return;
                }

                // Gathers the student ids already linked to a user, leaving out null and zero ids.
                var usrStudentIds = users.Where(usr => (usr.StudentId ?? 0) > 0).Select(usr => usr.StudentId ?? 0)
                    .Distinct();

                // Offers only students who are not deleted, still studying, male and not yet
                // linked to a user.
                cmbStudents.ItemsSource =
                    MainSettings.Current.Students.Where(s => !s.Value.Deleted && !s.Value.NotStudying && s.Value.IsMale &&
                    !usrStudentIds.Contains(s.Key)).Select(s => s.Value).ToList();

                lwUsers.ItemsSource = users;
                swUsers.IsEnabled = true;
            }
            else
            {
                swUsers.Visibility = Visibility.Collapsed;
            }
        }

        private void InitCombos()
        {
            // Items are 0..23 and 0..59, so each SelectedIndex equals its value. For 19:30 the
            // indexes are 19 and 30, and BtnSaveClick reads them back the same way.
            cmbHours.ItemsSource = GetIntItems(24);
            cmbMinutes.ItemsSource = GetIntItems(60);

            cmbHours.SelectedIndex = MainSettings.Current.MeetStartTime.Hours;
            cmbMinutes.SelectedIndex = MainSettings.Current.MeetStartTime.Minutes;

            // Combo items are JwLanguage objects, matched to the saved language through its Code.
            JwLanguage.AllLanguages.ForEach(lang => cmbLanguage.Items.Add(lang));
            cmbLanguage.SelectedValue = MainSettings.Current.Lang.Code;
        }

        /// <summary>
        /// Builds 0..maxNumber-1, adding each value in the loop's increment step. For 3 it returns
        /// [0, 1, 2]; for 0 it returns an empty list.
        /// </summary>
        private static List<int> GetIntItems(int maxNumber)
        {
            var result = new List<int>(maxNumber);

            for (var i = 0; i < maxNumber; result.Add(i++))
            {
            }

            return result;
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSaveClick(object sender, RoutedEventArgs e)
        {
            // Room templates are stored as indexes into AllMeetTemplates, so -1 is saved when
            // nothing is selected.
            MainSettings.Current.Room1TemplateId = cmbTemplates1.SelectedIndex;
            MainSettings.Current.Room2TemplateId = cmbTemplates2.SelectedIndex;
            MainSettings.Current.Room3TemplateId = cmbTemplates3.SelectedIndex;
            MainSettings.Current.PrintAtA4 = cbPrintAtA4.IsChecked == true;
            MainSettings.Current.ShowSecondSundayMeet = cbShowSecondSundayMeet.IsChecked == true;
            MainSettings.Current.ShowReadBibleAtOtherClasses = cbShowReadBibleAtOtherClasses.IsChecked == true;
            MainSettings.Current.DisablePrintLessonGrid = cbDisableLessonPrint.IsChecked == true;
            MainSettings.Current.AutoFontStretch = cbUseAutoFontStretch.IsChecked == true;
            MainSettings.Current.UseRealDateVsWeekFrom = cbUseRealDateVsWeekFrom.IsChecked == true;
            MainSettings.Current.CongregationName = tbCongregationName.Text;
            MainSettings.Current.MeetStartTime = new TimeSpan(
                    cmbHours.SelectedIndex, cmbMinutes.SelectedIndex, 0);
            MainSettings.Current.SyncUser = tbUserName.Text;
            MainSettings.Current.SyncEmail = tbEmail.Text;
            MainSettings.Current.LastUpdate = DateTime.UtcNow;
            MainSettings.Current.MainRoomClassName = tbMainRoomClassName.Text;
            MainSettings.Current.SecondRoomClassName = tbSecondRoomClassName.Text;
            MainSettings.Current.ThirdRoomClassName = tbThirdRoomClassName.Text;
            MainSettings.Current.DisablePrintLessonNumber = cbDisableLessonNumberPrint.IsChecked;

            // SelectionBoxItem is the item shown in the closed combo and is cast directly to
            // JwLanguage.
            UpdateLanguage((JwLanguage)cmbLanguage.SelectionBoxItem);

            if (cmbMeetDay.SelectedIndex != -1)
            {
                // The index becomes a DayOfWeek, so the combo items must follow that enum's order,
                // starting with Sunday at 0.
                MainSettings.Current.MeetDay = (DayOfWeek)cmbMeetDay.SelectedIndex;
            }

            if (cmbMaxRooms.SelectedIndex >= 0)
            {
                // Index 0 means one room. ResetTemplateSource does the reverse by subtracting 1.
                MainSettings.Current.MaxAllowedRooms = cmbMaxRooms.SelectedIndex + 1;
            }

            // Templates are saved through their own settings object, separately from MainSettings.
            MeetTemplateSettings.SaveSettings();

            // If a password was typed, the window stays open and login runs. A successful login
            // clears passwordEntered and calls this method again, which then closes with
            // DialogResult true.
            if (passwordEntered && !string.IsNullOrWhiteSpace(tbPassword.Password.Trim()))
            {
                ButtonLogin_Click(ButtonLogin, e);
                return;
            }

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Does nothing if the language is unchanged. Otherwise it stores the new language and, if
        /// the user agrees, reloads meetings on a background task.
        /// </summary>
        private void UpdateLanguage(JwLanguage newLanguage)
        {
            if (newLanguage.Equals(MainSettings.Current.Lang))
            {
                return;
            }

            MainSettings.Current.Lang = newLanguage;

            if (Utils.AskQuestion(Properties.Resources.MessageBox_QuestionReloadMeets, Properties.Resources.MessageBox_QuestionReloadMeets_Body))
                System.Threading.Tasks.Task.Factory.StartNew(ReloadMeets, CancellationToken.None);
        }

        private void ReloadMeets()
        {
            // The task runs off the UI thread, so the reload is sent back through the Dispatcher.
            // Nothing happens if the main window is not a MainWindow.
            Dispatcher.Invoke(() => (System.Windows.Application.Current.MainWindow as MainWindow)?.Reload
                (MeetInfo.CurrentMeet));
        }

        private void cmbTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The template editor is enabled only while a template is selected, and it binds to
            // that template.
            gridTemplate.IsEnabled = cmbTemplates.SelectedIndex >= 0;
            gridTemplate.DataContext = cmbTemplates.SelectedItem;

            var template = (MeetTemplate)cmbTemplates.SelectedItem;

            // The radio button at position N in lessonRules stands for TemplateRules value N, so
            // the child order must match the enum.
            if (template == null)
            {
                return;
            }

            ((RadioButton)lessonRules.Children[(int)template.LessonRules]).IsChecked = true;
        }

        private void AddNewTemplateClick(object sender, RoutedEventArgs e)
        {
            var newTemplate = MeetTemplate.CreateDefaultTemplate(1);
            // The name number is the list count plus one, so with 3 templates the new one is
            // numbered 4.
            newTemplate.Name = @"Шаблон #" + (MeetTemplateSettings.Current.AllMeetTemplates.Count + 1);

            MeetTemplateSettings.Current.AllMeetTemplates.Add(newTemplate);

            // This rebinds all four template combos so the new item appears, and also reloads the
            // room selections and other controls from MainSettings.Current.
            ResetTemplateSource();

            cmbTemplates.SelectedItem = gridTemplate.DataContext = newTemplate;
        }

        private void tbPanel1Width_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key that Utils.IsNumberPressed does not accept is marked handled, so it never
            // reaches the text box.
            if (!Utils.IsNumberPressed(e.Key))
            {
                e.Handled = true;
            }
        }

        private void ResetTemplateSource()
        {
            // The ItemsSource is set to null first, so assigning the same list instance again
            // makes the combos rebuild their items.
            cmbTemplates.ItemsSource = cmbTemplates1.ItemsSource = cmbTemplates2.ItemsSource =
                cmbTemplates3.ItemsSource = null;
            cmbTemplates.ItemsSource = cmbTemplates1.ItemsSource = cmbTemplates2.ItemsSource =
                cmbTemplates3.ItemsSource = MeetTemplateSettings.Current.AllMeetTemplates;

            // A saved id is used only if it is set and below the template count. Otherwise the
            // defaults are 0, 1 and -1 (no selection) for rooms 1 to 3. For example,
            // Room2TemplateId 5 with 3 templates gives index 1.
            cmbTemplates1.SelectedIndex = MainSettings.Current.Room1TemplateId is { } id &&
                id < MeetTemplateSettings.Current.AllMeetTemplates.Count
                ? MainSettings.Current.Room1TemplateId.Value
                : 0;
            cmbTemplates2.SelectedIndex = MainSettings.Current.Room2TemplateId is { } id1 &&
                id1 < MeetTemplateSettings.Current.AllMeetTemplates.Count
                ? MainSettings.Current.Room2TemplateId.Value
                : 1;
            cmbTemplates3.SelectedIndex = MainSettings.Current.Room3TemplateId is { } id2 &&
                id2 < MeetTemplateSettings.Current.AllMeetTemplates.Count
                ? MainSettings.Current.Room3TemplateId.Value
                : -1;
            cmbMaxRooms.SelectedIndex = MainSettings.Current.MaxAllowedRooms - 1;

            cbPrintAtA4.IsChecked = MainSettings.Current.PrintAtA4;
            cbShowSecondSundayMeet.IsChecked = MainSettings.Current.ShowSecondSundayMeet;
            cbDisableLessonPrint.IsChecked = MainSettings.Current.DisablePrintLessonGrid;
            cbDisableLessonNumberPrint.IsChecked = MainSettings.Current.DisablePrintLessonNumber;
            cbShowReadBibleAtOtherClasses.IsChecked = MainSettings.Current.ShowReadBibleAtOtherClasses;
            cbUseAutoFontStretch.IsChecked = MainSettings.Current.AutoFontStretch;
            cbUseRealDateVsWeekFrom.IsChecked = MainSettings.Current.UseRealDateVsWeekFrom;

            cmbMeetDay.SelectedIndex = (int)MainSettings.Current.MeetDay;

            tbCongregationName.Text = MainSettings.Current.CongregationName;
            tbMainRoomClassName.Text = MainSettings.Current.MainRoomClassName;
            tbSecondRoomClassName.Text = MainSettings.Current.SecondRoomClassName;
            tbThirdRoomClassName.Text = MainSettings.Current.ThirdRoomClassName;
        }

        private void LessonRule_OnClick(object sender, RoutedEventArgs e)
        {
            var currentTemplate = (MeetTemplate)cmbTemplates.SelectedItem;

            if (currentTemplate == null)
            {
                return;
            }

            // Stores the rule as the clicked radio button's position in lessonRules, the reverse
            // of the mapping in cmbTemplates_SelectionChanged.
            currentTemplate.LessonRules = (TemplateRules)lessonRules.Children.IndexOf((UIElement)sender);
        }

        /// <summary>
        /// Trims the inputs and checks that the email is valid and the password has at least 6
        /// characters before calling SyncList.Login. Failed checks show a message and leave the
        /// settings unchanged.
        /// </summary>
        private void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            tbUserName.Text = tbUserName.Text.Trim();
            tbPassword.Password = tbPassword.Password.Trim();

            if (string.IsNullOrWhiteSpace(tbEmail.Text) || !StringUtils.IsEmail(tbEmail.Text))
            {
                Utils.ShowMessage("Email", Properties.Resources.MessageBox_EmailInvalid);
                return;
            }

            if (tbPassword.Password.Length < 6)
            {
                Utils.ShowMessage(Properties.Resources.MessageBox_Alert, Properties.Resources.MessageBox_PasswordIsEmptyOrLess6);
                return;
            }

            if (SyncList.Login(tbEmail.Text, tbPassword.Password, false))
            {
                MainSettings.Current.SyncEmail = tbEmail.Text;

                UpdateSyncSettings();

                // Saving happens only once a token is present. passwordEntered is cleared first so
                // BtnSaveClick does not call login again.
                if (!string.IsNullOrWhiteSpace(MainSettings.Current.SyncToken))
                {
                    passwordEntered = false;
                    BtnSaveClick(null, null);
                }
            }
        }

        private void ButtonLogout_Click(object sender, RoutedEventArgs e)
        {
            MainSettings.Current.SyncToken = null;
            // Logout clears the token and sets LastSync to SqlDateTime's minimum value, then
            // redraws the panels.
            MainSettings.Current.LastSync = System.Data.SqlTypes.SqlDateTime.MinValue.Value;

            UpdateSyncSettings();
        }

        /// <summary>
        /// Registers a user for the selected student. The name prompt starts with the student's
        /// email, and the name must be an email address. The password prompt repeats until it gets
        /// at least 6 characters, and an empty answer cancels.
        /// </summary>
        private void AddUserClick(object sender, RoutedEventArgs e)
        {
            if (cmbStudents.SelectedValue == null)
            {
                return;
            }

            var student = (Student)cmbStudents.SelectedValue;

            var userName = Utils.ShowPromptDialog(Properties.Resources.MessageBox_Registration, Properties.Resources.Prompt_EnterUserName, student.Email);

            if (!ValidateUserName(userName))
            {
                return;
            }

            string password;

            while (true)
            {
                password = Utils.ShowPromptDialog(Properties.Resources.MessageBox_Registration, Properties.Resources.Promp_EnterPassword);

                if (string.IsNullOrWhiteSpace(password))
                {
                    return;
                }

                if (password.Length >= 6)
                {
                    break;
                }

                Utils.ShowMessage(Properties.Resources.MessageBox_Alert, Properties.Resources.MessageBox_PasswordIsEmptyOrLess6);
            }

            // The user list stays disabled until the background AddUser call finishes and
            // UpdateSyncSettings rebuilds it on the UI thread.
            swUsers.IsEnabled = false;

            ThreadPool.QueueUserWorkItem(a =>
            {
                var userInfo = SyncList.AddUser(student, userName, password);

                if (!string.IsNullOrWhiteSpace(userInfo?.Error))
                {
                    Utils.ShowErrorMessage(Properties.Resources.MessageBox_Error, userInfo.Error);
                }

                Dispatcher.Invoke(UpdateSyncSettings);
            });
        }

        /// <summary>
        /// A name is accepted only when it is not blank and is an email address.
        /// </summary>
        private bool ValidateUserName(string userName)
        {
            if (string.IsNullOrWhiteSpace(userName))
            {
                return false;
            }

            return userName.IsEmail();
        }


        private void ButtonSetupAccess_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries its UserInfo as DataContext.
            var user = (UserInfo)((Button)sender).DataContext;
            // The mouse position is converted to screen coordinates so the roles editor opens at
            // the cursor.
            var mousePos = PointToScreen(Mouse.GetPosition(this));

            //Not changes admin rights
            if (user.Uid == MainSettings.Current.SyncInfo.UserId)
            {
                return;
            }

            var editWindow = new EditUserRolesWindow
            {
                SelectedRoles = user.Roles,
                Left = mousePos.X,
                Top = mousePos.Y
            };

            if (editWindow.ShowDialog() == true)
            {
                user.Roles = editWindow.SelectedRoles;

                // Roles are sent to the server only after the editor returns true. Any Error text
                // is shown, and the list is reloaded in every case.
                var changedUsr = SyncList.UpdateUser(user);

                if (changedUsr != null && !string.IsNullOrWhiteSpace(changedUsr.Error))
                {
                    Utils.ShowMessage(Properties.Resources.MessageBox_Alert, changedUsr.Error);
                }

                UpdateSyncSettings();
            }
        }

        private void tbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Any change, including clearing the box, marks a password as entered. BtnSaveClick
            // still checks that the trimmed text is not blank.
            passwordEntered = true;
        }

        private void ButtonRemoveUser_Click(object sender, RoutedEventArgs e)
        {
            var user = (UserInfo)((Button)sender).DataContext;

            if (!Utils.AskQuestion(Properties.Resources.MessageBox_Question, Properties.Resources.MessageBox_Remove + "\r\n(" + user.Name + ")"))
            {
                return;
            }

            // Removal sets IsDeleted and sends it through UpdateUser, then reloads the list. The
            // user is not removed from the list locally.
            user.IsDeleted = true;

            SyncList.UpdateUser(user);

            UpdateSyncSettings();
        }
    }
}
