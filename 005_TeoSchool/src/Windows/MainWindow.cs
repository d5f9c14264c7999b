/*
 * Hosts the application's main view and switches its content area between a meeting schedule and a
 * student list (brothers or sisters) that are created on first use and then shown or hidden. On
 * load it runs startup, places the window and calls InitForm, which applies room settings and
 * starts two timers: a download every 10 hours and a sync every 5 minutes. Ten seconds after load,
 * a background thread also triggers a download. Most handlers read and write the shared
 * MainSettings.Current. Downloads and syncs use their buttons' IsEnabled as a busy flag, which the
 * completion callbacks reset on the UI thread. The window also collects print quotes in a side
 * panel and imports and exports students as Excel files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using MelnoDex;
using MelnoDex.Common;
using MelnoDex.Update;
using Microsoft.Win32;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using TeoSchool.Annotations;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Parser;
using TeoSchool.Code.Sync;
using TeoSchool.ImportExport;
using TeoSchool.Properties;
using TeoSchool.UIControls;
using TeoSchool.UIControls.OurMinistry;
using Application = System.Windows.Application;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.MessageBox;
using Utils = MelnoDex.Utils;

namespace TeoSchool.Windows
{
    public sealed partial class MainWindow : UserPosWindow, IDisposable
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the application's main window is not a
        /// MainWindow.
        /// </summary>
        public static MainWindow Current => (MainWindow)Application.Current.MainWindow;

        /// <summary>
        /// Uses the schedule's current meeting when the schedule exists and has one. Otherwise it
        /// looks up the meeting for the nearest week in MainSettings.
        /// </summary>
        private MeetInfo SelectedMeetInfo => mainSchedule?.CurrentMeet
                                             ?? MainSettings.FindMeetByDate(MeetInfo.FindNearestWeek());

        /// <summary>
        /// Shared rule state: btnBrothers_Click sets IsMale and ToggleButtonGroup_OnButtonPressed
        /// sets Rules, so both must run before the student list shows the right items.
        /// </summary>
        private readonly RuleInfo currentRules = new RuleInfo(true, StudyRules.MainRoom);

        /// <summary>
        /// Runs both on load and after the settings dialog closes, so every value here is re-read
        /// from MainSettings.Current each time.
        /// </summary>
        private void InitForm()
        {
            groupRoom.ButtonCount = MainSettings.Current.MaxAllowedRooms;
            groupRoom.SelectedButtonNumber = MainSettings.Current.SelectedRoom;
            // Passing btnSchedule as the sender makes the schedule the checked and visible view.
            btnBrothers_Click(btnSchedule, null);
            mainSchedule?.InitMeetings();

            // Skips the tick while btnDownload is disabled, which means a download is already
            // running.
            var downloadTimer = new DispatcherTimer();
            downloadTimer.Tick += (a, c) =>
            {
                if (btnDownload.IsEnabled)
                    ButtonDownload_Click(btnDownload, null);
            };
            downloadTimer.Interval = new TimeSpan(10, 0, 0);
            downloadTimer.Start();

            var syncTimer = new DispatcherTimer();
            // Syncs only when no sync is running and a sync token is configured.
            syncTimer.Tick += (a, c) =>
            {
                if (btnSync.IsEnabled && !string.IsNullOrEmpty(MainSettings.Current.SyncToken))
                    ButtonSync_Click(btnSync, null);
            };
            syncTimer.Interval = new TimeSpan(0, 5, 0);
            syncTimer.Start();

            // An error background on the sync button signals that no sync token is set.
            btnSync.Background = string.IsNullOrWhiteSpace(MainSettings.Current.SyncToken) ? BrushFactory.ErrorBrush : null;

            UpdatePrintQuote();

            Title = MeetResources.MainWindowTitle
                    + " v" + ApplicationUpdater.CurrentVersion.ApplicationVersion;
        }

        /// <summary>
        /// One handler serves all three toggle buttons. Whichever button is the sender becomes the
        /// only checked one, and the content area follows that choice.
        /// </summary>
        private void btnBrothers_Click(object sender, RoutedEventArgs e)
        {
            btnBrothers.IsChecked = object.Equals(sender, btnBrothers);
            btnSisters.IsChecked = object.Equals(sender, btnSisters);
            btnSchedule.IsChecked = object.Equals(sender, btnSchedule);
            btnNewStudent.Visibility = btnHideNU.Visibility = Visibility.Collapsed;

            //  main schedule
            if (btnSchedule.IsChecked == true && mainSchedule == null)
                mainSchedule = AddMainControl<MainSchedule>();

            // Precedence: `!IsChecked` is applied before `== true`, so the schedule is hidden
            // exactly when btnSchedule is not checked. For example, IsChecked true gives !true =
            // false, and false == true is false, so Hide(false) is called.
            mainSchedule.Hide(!btnSchedule.IsChecked == true);

            //  brothers and sisters
            if (brotherList != null)
                brotherList.Visibility = Visibility.Collapsed;

            if (btnBrothers.IsChecked == true || btnSisters.IsChecked == true)
            {
                if (brotherList == null)
                    brotherList = AddMainControl<TeoGraphControl>();

                brotherList.Visibility = Visibility.Visible;
                brotherList.ResetItemsSource();

                // A single chained assignment sets the gender on both the shared rules and the
                // list, keeping them in step.
                brotherList.ShowBrothers = currentRules.IsMale = btnBrothers.IsChecked == true;

                btnNewStudent.Visibility = btnHideNU.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Creates a control stretched to fill row 1 of MainGrid, the content area below the
        /// toolbar.
        /// </summary>
        private T AddMainControl<T>() where T : Control, new()
        {
            var control = new T()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            MainGrid.Children.Add(control);
            Grid.SetRow(control, 1);

            return control;
        }

        private void AddNewStudent_Click(object sender, RoutedEventArgs e)
        {
            EditStudentWindow window = new EditStudentWindow()
            {
                rbMale = { IsChecked = btnBrothers.IsChecked },
                Owner = this
            };

            // Pre-selects the female radio as the opposite of the male one. If the male state is
            // null, both stay unset.
            window.rbFeMale.IsChecked = window.rbMale.IsChecked != null ? (bool?)(!window.rbMale.IsChecked.Value) : null;

            if (window.ShowDialog() == true)
            {
                // After a student is saved, a visible list switches to the new student's gender.
                // ToggleButtonGroup_OnButtonPressed then rebuilds its items with the current room
                // rules.
                if (brotherList?.Visibility == Visibility.Visible)
                {
                    btnBrothers.IsChecked = brotherList.ShowBrothers = window.Student.IsMale;
                    btnSisters.IsChecked = btnBrothers.IsChecked != true;
                }

                ToggleButtonGroup_OnButtonPressed(null, null);
            }
        }

        private void UserPosWindow_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // A plain N key (no modifier check) opens the new-student dialog. Ctrl+E opens the
            // parser window without blocking the main window.
            if (e.Key == Key.N)
            {
                AddNewStudent_Click(null, null);
                return;
            }

            if (e.Key == Key.E && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                new MeetParserWindow().Show();
            }
        }

        /// <summary>
        /// Base updates address with the application's sub-path appended; ButtonOpenWebsite opens
        /// it.
        /// </summary>
        public static readonly string UpdaterUrl = MelnoDex.Update.ApplicationUpdater.UpdatesUrl + "teo-school/";

        private void ButtonPrintMeet_Click(object sender, RoutedEventArgs e)
        {
            // The three print handlers differ only in the PrintScheduleType they pass for the
            // selected meeting. Each opens a modal preview.
            Window w = new PrintPreviewWindow(SelectedMeetInfo, PrintScheduleType.NewOurMinistry2018);
            w.Owner = this;
            w.ShowDialog();
        }

        private void BtnShowPrintMenuWithComments_OnClick(object sender, RoutedEventArgs e)
        {
            Window w = new PrintPreviewWindow(SelectedMeetInfo, PrintScheduleType.OurChristiansLife);
            w.Owner = this;
            w.ShowDialog();
        }

        private void BtnShowPrintMenuWithCommentsNew_OnClick(object sender, RoutedEventArgs e)
        {
            Window w = new PrintPreviewWindow(SelectedMeetInfo, PrintScheduleType.NewOurMinistry2018WithComments);
            w.Owner = this;
            w.ShowDialog();
        }

        private void ToggleButtonGroup_OnButtonPressed(object sender, RoutedEventArgs e)
        {
            // With no room button selected, GetValueOrDefault yields 0, which is cast to
            // RoomNumber.
            MainSettings.CurrentRoom = (RoomNumber)groupRoom.SelectedButtonNumber.GetValueOrDefault();
            currentRules.Rules = MainSettings.CurrentRoom.GetRoomRules();

            // Rebuilds the list only while it is visible. btnBrothers_Click resets it when it is
            // shown again.
            if (brotherList?.Visibility == Visibility.Visible)
                brotherList.InitItemsSource(currentRules.Rules);
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // Disabled while saving on a pool thread, so repeated clicks cannot start overlapping
            // saves. Re-enabling goes through Dispatcher.Invoke because UI elements must be
            // touched on their own thread.
            button.IsEnabled = false;

            Task.Factory.StartNew(() =>
            {
                MainSettings.SaveSettings(true);

                Dispatcher.Invoke(() => button.IsEnabled = true);
            });
        }

        private void UserPosWindow_SourceInitialized(object sender, EventArgs e)
        {
            RunUpdateCheck();

            // One-time switch: on the first run after the flag is added, printing on A4 is turned
            // on and the flag is recorded.
            if (!MainSettings.Current.ShownConfirmNewPrintAtA4)
            {
                MainSettings.Current.PrintAtA4 = true;
                MainSettings.Current.ShownConfirmNewPrintAtA4 = true;
            }
        }

        private void ShowAbout_Click(object sender, RoutedEventArgs e)
        {
            ApplicationUpdater.ShowAboutWindow();
        }

        private void ButtonDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadFrom(SelectedMeetInfo);
        }

        /// <summary>
        /// Holds the token source of the latest download so that a new download cancels the
        /// previous one. Dispose releases it.
        /// </summary>
        private CancellationTokenSource currentDownloadCancellationToken;

        private Task DownloadFrom(MeetInfo startMeet)
        {
            // The disabled button marks a download as in progress; the timers, Reload and the
            // delayed startup download all check it.
            btnDownload.IsEnabled = false;

            currentDownloadCancellationToken?.Cancel();
            currentDownloadCancellationToken = new CancellationTokenSource();

            return WorkSheetDownloader.DownloadAsync(startMeet, MainSettings.Current.Lang, currentDownloadCancellationToken.Token)
                .ContinueWith(a => Dispatcher.Invoke(() =>
                {
                    btnDownload.IsEnabled = true;

                    mainSchedule?.InitMeetings();
                }));
        }

        public Task Reload(MeetInfo currentMeetInfo)
        {
            // Returns an already-completed task instead of starting a second download while one is
            // running.
            if (!btnDownload.IsEnabled)
                return Task.CompletedTask;

            return DownloadFrom(currentMeetInfo);
        }

        private void ButtonQuestions_OnClick(object sender, RoutedEventArgs e)
        {
            ApplicationUpdater.ShowFaqWindow();
        }

        private MainSchedule mainSchedule;

        private TeoGraphControl brotherList;

        private void btnHideNU_Click(object sender, RoutedEventArgs e)
        {
            if (brotherList != null)
                brotherList.HideNotStudiing = btnHideNU.IsChecked == true;
        }

        private void ButtonSettings_Click(object sender, RoutedEventArgs e)
        {
            Window w = new SettingsWindow();
            w.Owner = this;
            w.ShowDialog();

            // Re-applies room count, selected room, sync status and title from the possibly
            // changed settings.
            InitForm();
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Order matters: startup initialisation and window placement come before InitForm
            // builds the views from settings.
            App.InitStartup();
            SetStartupPosition();
            InitForm();

            new Thread(() =>
               {
                   // A plain thread waits 10 seconds so the first download starts after the window
                   // has settled. The download work itself is marshalled back to the UI thread.
                   Thread.Sleep(10000);
                   RunAndCancelWithoutException();
               })
               .Start();
        }

        private void RunAndCancelWithoutException()
        {
            try
            {
                // Dispatcher.Invoke throws TaskCanceledException when the queued operation is
                // aborted, for example while the dispatcher shuts down. That case is only written
                // to the console.
                Dispatcher.Invoke(() =>
                    {
                        if (btnDownload.IsEnabled)
                            ButtonDownload_Click(btnDownload, null);
                    },
                    DispatcherPriority.Normal, CancellationToken.None);
            }
            catch (TaskCanceledException e)
            {
                Console.WriteLine(e);
            }
        }
        
        public void AddPrintQuote([NotNull] StudentLessonInfo lessonInfo)
        {
            if (lessonInfo is null) throw new ArgumentNullException(nameof(lessonInfo));

            // Opens the quote column before validation, so it is widened even when the lesson has
            // no student.
            colPrintQuote.Width = new GridLength(150);

            if (lessonInfo.Student == null)
            {
                MessageBox.Show("Учащийся не указан. Неделя от " + lessonInfo.CurrentMeetInfo?.DisplayWeekFrom);
                return;
            }

            if(MainSettings.Current.PrintQuotes == null)
                MainSettings.Current.PrintQuotes = new List<PrintQuote>();

            // Removes earlier entries for the same lesson first, so each lesson appears in the
            // list at most once.
            MainSettings.Current.PrintQuotes.RemoveAll(quote => quote.IsSameLesson(lessonInfo));

            UpdatePrintQuote();

            MainSettings.Current.PrintQuotes.Add(PrintQuote.FromLessonInfo(lessonInfo));
            
            UpdatePrintQuote();
        }

        private void BtnClearQuote_OnClick(object sender, RoutedEventArgs e)
        {
            MainSettings.Current.PrintQuotes.Clear();
            UpdatePrintQuote();
        }

        public void UpdatePrintQuote()
        {
            // Rebuilds the panel's buttons from the settings list, then refreshes the counters.
            panelPrintQuote.UpdateStackPanelItems(MainSettings.Current.PrintQuotes);
            UpdatePrintQuoteCount();
        }

        private void UpdatePrintQuoteCount()
        {
            tbCount.Text = panelPrintQuote.Children.Count.ToString(CultureInfo.InvariantCulture);
            // Quotes print four per page. For example, 5 quotes give 5/4 = 1 plus 1 = 2 pages
            // shown in red because the last page is partly empty. 8 quotes give 2 pages in green.
            // With 0 quotes the count is 0 pages and the column collapses to width 0.
            bool isDividied = panelPrintQuote.Children.Count % 4 == 0;
            tbPageCount.Text =(panelPrintQuote.Children.Count/4 + (isDividied ? 0: 1)).ToString(CultureInfo.InvariantCulture);
            tbPageCount.Foreground = isDividied ? Brushes.Green : Brushes.Red;
            colPrintQuote.Width = new GridLength(panelPrintQuote.Children.Count == 0 ? 0 : 150);
        }
        
        private void BtnPrintQuote_OnClick(object sender, RoutedEventArgs e)
        {
            if (panelPrintQuote.Children.Count == 0) return;

            // Each panel button carries its PrintQuote in Tag. The boolean argument is false here
            // and true in the A6 handler, and the preview opens without an owner and without
            // blocking.
            Window w = new PrintPreviewWindow(panelPrintQuote.Children.OfType<Button>().Select(btn => (PrintQuote)btn.Tag).ToList(), false);
            w.Show();
        }
        
        private void BtnPrintQuoteA6_OnClick(object sender, RoutedEventArgs e)
        {
            if (panelPrintQuote.Children.Count == 0) return;

            Window w = new PrintPreviewWindow(panelPrintQuote.Children.OfType<Button>().Select(btn => (PrintQuote)btn.Tag).ToList(), true);
            w.Show();
        }

        private void ButtonPrintMeetForBrothers_Click(object sender, RoutedEventArgs e)
        {
            Window window = new PrintPreviewWindow(SelectedMeetInfo, PrintScheduleType.MonthGeneralForAll);
            window.Owner = this;

            // IOException raised while the preview dialog runs is logged and shown as an error
            // popup instead of ending the application.
            try { window.ShowDialog(); }
            catch (IOException exc)
            {
                LogFile.Default.WriteException(exc);
                Utils.ShowErrorPopup(exc.GetType().Name, exc.Message);
            }
        }

        #region Button show context menu

        private void BtnShowContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the clicked button's own context menu directly below it on a normal click, so
            // the menu does not need a right-click.
            var btnSender = (Button)sender;
            var currentPrintMenu = btnSender.ContextMenu;
            currentPrintMenu.IsEnabled = true;
            currentPrintMenu.PlacementTarget = btnSender;
            currentPrintMenu.Placement = PlacementMode.Bottom;
            currentPrintMenu.IsOpen = true;
        }

        #endregion

        #region Sync

        private void ButtonSync_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until EnableSyncButton runs after the sync. It is
            // re-enabled here only when the user cancels the token prompt.
            btnSync.IsEnabled = false;

            if (string.IsNullOrWhiteSpace(MainSettings.Current.SyncToken))
            {
                // With no token set, the settings window opens on tab 3 for the user to enter one
                // before syncing.
                Window w = new SettingsWindow()
                {
                    SelectedTab = 3,
                    Owner = this
                };
                bool? b = w.ShowDialog();

                if (b != true)
                {
                    btnSync.IsEnabled = true;
                    btnSync.Background = string.IsNullOrWhiteSpace(MainSettings.Current.SyncToken) ? BrushFactory.ErrorBrush : null;
                    return;
                }
            }

            // SyncAll runs on a pool thread so the UI stays responsive.
            Task.Factory.StartNew(() => SyncList.Current.SyncAll());
        }

        public void DisableSyncButton()
        {
            // Marshals to the UI thread so it can be called from any thread.
            Dispatcher.Invoke(() => btnSync.IsEnabled = false);
        }

        public void EnableSyncButton(object sender, DownloadResultEventArgs ee)
        {
            Dispatcher.Invoke(() =>
            {
                // A non-null UpdateCount means the sync succeeded. A popup appears only when at
                // least one object changed, so a count of 0 stays silent.
                if (ee.UpdateCount != null)
                {
                    if (ee.UpdateCount.Value > 0)
                        Utils.ShowInfoPopup("Синхронизация завершена.", $"Обновлено {ee.UpdateCount} объектов.");
                }
                else if (ee.Error != null)
                {
                    Utils.ShowErrorPopup("Ошибка синхронизации", ee.Error);
                }
                else if (!string.IsNullOrEmpty(MainSettings.Current.SyncToken))
                {
                    if (ee.UpdateCount == -1)
                    {
                        MainSettings.Current.SyncToken = null;
                        ButtonSync_Click(null, null);
                    }
                }

                // Whatever the outcome, the button is re-enabled, the meetings reload with any
                // synced data, and the button colour shows whether a token is now set.
                btnSync.IsEnabled = true;
                mainSchedule?.InitMeetings();

                btnSync.Background = string.IsNullOrWhiteSpace(MainSettings.Current.SyncToken) ? BrushFactory.ErrorBrush : null;
            });
        }

        #endregion

        #region Import/Export

        private void ExportStudents_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog()
            {
                Filter = "Excel Files|*.xlsx",
                FileName = "students.xlsx"
            };

            if (dialog.ShowDialog() == true)
            {
                // Exports every student in MainSettings.Current.Students to the stream of the
                // chosen file.
                var service = new ExportToExcelService(MainSettings.Current.Students.Values.ToArray());
                using (var fileStream = dialog.OpenFile())
                {
                    service.SaveToXls(fileStream);
                    Utils.ShowInfoPopup("Сохранено успешно", dialog.FileName);
                }
            }
        }


        private void ImportStudents_Click(object sender, RoutedEventArgs e)
        {
            if (!Utils.AskQuestion("Внимание", "Для импорта необходимо соблюдать формат. Сделайте экспорт для начала, чтобы убедиться, что все колонки введены правильно. В начале нужно выбрать файл для импорта. Продолжить?"))
                return;

            TryProcessImport();
        }

        /// <summary>
        /// Any exception from choosing, reading or adding students is logged and shown as a popup.
        /// Students added before the failure remain in the settings.
        /// </summary>
        private void TryProcessImport()
        {
            try
            {
                ProcessImport();
            }
            catch (Exception exc)
            {
                LogFile.Default.WriteException(exc);
                Utils.ShowErrorPopup(exc.GetType().Name, exc.Message);
            }
        }

        private void ProcessImport()
        {
            var dialog = new OpenFileDialog()
            {
                Filter = "Excel Files|*.xlsx",
                FileName = "students.xlsx"
            };

            if (dialog.ShowDialog() == true)
            {
                var service = new ImportFromExcelService();
                using (var fileStream = dialog.OpenFile())
                {
                    service.ImportStudents(fileStream);
                    AddImportedStudents(service.Students);

                    // Passes the button that is not currently checked, so the view switches to the
                    // other gender's list and is rebuilt with the imported students.
                    btnBrothers_Click(btnBrothers.IsChecked == true ? btnSisters : (object)btnBrothers, null);
                    Utils.ShowInfoPopup("Импорт успешен завершен", dialog.FileName);
                }
            }
        }

        private static void AddImportedStudents(IEnumerable<Student> students)
        {
            foreach (Student student in students)
            {
                // Each imported student gets a fresh Id from NewId before it is added to Students
                // under that Id.
                student.NewId();
                MainSettings.Current.Students.Add(student.Id, student);
            }
        }

        #endregion
        
        private static void RunUpdateCheck()
        {
            // The update check runs on the thread pool. Any exception it throws is reported
            // through LogFile.SendTelegramErrorAsync tagged "Update" and never reaches the UI.
            Task.Run(async () =>
            {
                try
                {
                    // silence
                    ApplicationUpdater.CheckForUpdate();
                }
                catch(Exception e)
                {
                    await LogFile.SendTelegramErrorAsync(e, "Update");
                }
            });
            
        }

        #region IDisposable interface

        public void Dispose()
        {
            // Releases only the token source of the latest download.
            currentDownloadCancellationToken?.Dispose();
        }

        private void ButtonOpenWebsite(object sender, RoutedEventArgs e)
        {
            // Opens UpdaterUrl with the system's default handler for the address.
            Process.Start(UpdaterUrl);
        }

        #endregion

    }
}
