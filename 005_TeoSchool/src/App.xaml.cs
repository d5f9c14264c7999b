using MelnoDex.Update;
using System.Windows.Controls.Primitives;

namespace TeoSchool;

/// <summary>
/// Provides the main application class for the TeoSchool application.
/// This class manages application startup, shutdown, instance management,
/// and provides utility methods for the application lifecycle.
/// </summary>
public partial class App
{
    /// <summary>
    /// The Windows API function for finding a window by its class name and window name.
    /// </summary>
    /// <param name="className">The class name of the window to find.</param>
    /// <param name="windowName">The window name of the window to find.</param>
    /// <returns>A handle to the window if found; otherwise, IntPtr.Zero.</returns>
    [DllImport("User32.dll")]
    private static extern IntPtr FindWindow(string className, string windowName);

    /// <summary>
    /// The Windows API function for bringing a window to the foreground.
    /// </summary>
    /// <param name="hWnd">A handle to the window to be brought to the foreground.</param>
    /// <returns>True if the window was successfully brought to the foreground; otherwise, false.</returns>
    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(nint hWnd);

    /// <summary>
    /// Called when the application is exiting.
    /// This method performs cleanup operations such as saving settings and creating backups
    /// before the application terminates.
    /// </summary>
    /// <param name="e">Event arguments containing information about the exit event.</param>
    protected override void OnExit(ExitEventArgs e)
    {
        // base.OnExit raises the Exit event first, so its handlers run before settings are
        // written. The full backup is taken after the settings are saved.
        base.OnExit(e);
        MainSettings.SaveSettings(true);
        AppSettings.SaveFullBackup();
    }

    /// <summary>
    /// Called when the application starts up.
    /// This method initializes the application, sets up the application updater,
    /// and checks for existing application instances before allowing the application to start.
    /// </summary>
    /// <param name="e">Event arguments containing startup information.</param>
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        ApplicationUpdater.AppName = "teo-school";
        // A second copy shuts itself down at once. The running copy is brought forward by
        // IsInstanceAlreadyStarted.
        if (IsInstanceAlreadyStarted())
        {
            Current.Shutdown();
        }
    }

    /// <summary>
    /// Checks if another instance of the application is already running.
    /// This method uses process enumeration and Windows API calls to determine
    /// if the application is already running and can bring the existing window to focus.
    /// </summary>
    /// <returns>True if another instance is already running; otherwise, false.</returns>
    private static bool IsInstanceAlreadyStarted()
    {
        var proc = Process.GetCurrentProcess();
        // Processes are matched by name only, so any process with the same name counts as a
        // running copy. Exactly one match is this process.
        if (Process.GetProcesses().Count(p => p.ProcessName == proc.ProcessName) == 1) return false;
        // A null class name matches any top-level window with this exact title. If no such window
        // is found, a message box is shown instead.
        var processWindow = FindWindow(null, "График проведения встречи");
        if (processWindow.ToInt32() > 0)
            SetForegroundWindow(processWindow);
        else MessageBox.Show("Приложение уже запущено.", proc.ProcessName);

        // Returns true in both branches, because this copy must exit either way.
        return true;
    }

    /// <summary>
    /// Initializes the application startup sequence.
    /// This method performs essential initialization including application updater setup,
    /// version change handling, and initial data preparation.
    /// </summary>
    public static void InitStartup()
    {
        ApplicationUpdater.AppName = "teo-school";
        MelnoDex.CoreApplication.Initialize();
	    // Core initialization and version changes run before any meetings are looked up.
	    ApplicationVersionChanges.ApplyChanges();
        AddOurMinistryForOneYearMeets();
    }

    /// <summary>
    /// Pre-generates ministry meeting information for the coming weeks.
    /// This method creates meeting entries for the twenty weeks following the nearest Monday,
    /// ensuring that ministry schedules are available for planning purposes.
    /// </summary>
    public static void AddOurMinistryForOneYearMeets()
    {
        // today is reassigned on every pass, so the first date is one week after the aligned
        // Monday. From Monday M the dates run M+7, M+14, …, M+140, which is twenty weeks.
        var today = DateUtils.FindNearestMonday(DateTime.Today);
        for (var i = 0; i < 20; i++)
        {
            var nextMeetDate = today = today.AddDays(7);
            // Only the call matters here; the returned meeting is discarded.
            MainSettings.FindMeetByDate(nextMeetDate);
        }
    }

    /// <summary>
    /// Handles mouse left button down events on text blocks for lesson editing.
    /// This method opens the ministry lesson editing window when a user clicks on
    /// a lesson entry in the room assignment interface, managing room context
    /// and assistant selection for paired assignments.
    /// </summary>
    /// <param name="sender">The TextBlock that was clicked, containing lesson information in its Tag property.</param>
    /// <param name="e">Mouse event arguments containing information about the click event.</param>
    private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var textBlock = (TextBlock)sender;
        // Empty cells and cells without a lesson in Tag are ignored.
        if (string.IsNullOrEmpty(textBlock.Text) || textBlock.Tag == null) return;

        var student = (Student)textBlock.DataContext;
        var lesson = (LessonHistory)textBlock.Tag;
        var currentRoom = MainSettings.CurrentRoom;
        // CurrentRoom is switched to the lesson's room only while the modal dialog is open, and it
        // is restored after the dialog closes.
        MainSettings.CurrentRoom = lesson.CurrentRoom;
        if (textBlock.Text.StartsWith("П"))
        {
            foreach (var std in MainSettings.AllCurrentStudents)
            {
                var lessonHistory = std.LessonHistory.Find(h =>
                    h.WeekFrom.Date == lesson.WeekFrom.Date && h.PartnerName == student.FullName);
                if (lessonHistory != null)
                    break;
            }
        }

        var editLessonWindow = new EditMinistryLessonWindow(lesson.CurrentMeet, currentRoom,
            (LessonNumber)lesson.SpeechNumber);
        editLessonWindow.ShowDialog();
        MainSettings.CurrentRoom = currentRoom;
    }

    /// <summary>
    /// Handles text changed events for quote replacement functionality.
    /// This method processes text input to automatically handle quote character replacement
    /// using the CoreLib library functionality.
    /// </summary>
    /// <param name="sender">The control that raised the text changed event.</param>
    /// <param name="e">The text changed event arguments.</param>
    private void EventSetter_OnHandler(object sender, TextChangedEventArgs e)
    {
        ControlUtils.ReplaceQuotesTextChangeEventHandler(sender, e);
    }

    /// <summary>
    /// Handles the initialization of TextBlocks within student cells.
    /// This method sets up the initial background styling for student name cells,
    /// applying warning styling when a student has not been validated for assignments.
    /// </summary>
    /// <param name="sender">
    ///     The TextBlock control being initialized, containing MeetInfo in DataContext
    ///     and lesson number in Tag property.
    /// </param>
    /// <param name="e">Event arguments for the initialization event.</param>
    private void TextBlock_Initialized(object sender, EventArgs e)
    {
        var textBlock = (TextBlock)sender;
        // The background is cleared first, so every return path leaves the cell without a stale
        // highlight.
        textBlock.Background = null;
        var meetInfo = (MeetInfo)textBlock.DataContext;
        // Cells for weeks after today are never highlighted.
        if (meetInfo == null || meetInfo.WeekFrom > DateTime.Today) return;
        // Tag holds the lesson number as a string, parsed with the invariant culture. int.Parse
        // throws if Tag is not numeric.
        var student = meetInfo.GetLessonInfo(
            (LessonNumber)int.Parse((string)textBlock.Tag, CultureInfo.InvariantCulture),
            MainSettings.CurrentRoom).Student;

        // The two fixed names are excluded. Only a chosen student whose lesson is not validated
        // for that week gets the warning brush.
        if (student != null && student.FullName != "[не выбран]" &&
            student.FullName != "[не выбрана]" && !student.IsLessonValidated(meetInfo.WeekFrom))
            textBlock.Background = BrushFactory.StudentNotSelectedBrush;
    }

    /// <summary>
    /// Handles mouse left button down events for student cell selection and editing.
    /// This method opens the ministry lesson editing window for the room and lesson
    /// of the student shown in the clicked cell.
    /// </summary>
    /// <param name="sender">
    ///     The TextBlock control representing a student cell, containing MeetInfo in DataContext
    ///     and lesson number in Tag property.
    /// </param>
    /// <param name="e">Event arguments for the mouse event.</param>
    private void StudentCell3MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var textBlock = (TextBlock)sender;
        textBlock.Background = null;
        var meetInfo = (MeetInfo)textBlock.DataContext;
        // The same cutoff applies here, so lessons in weeks after today are not opened from this
        // cell. The background is still cleared.
        if (meetInfo == null || meetInfo.WeekFrom > DateTime.Today) return;
        var lessonInfo = meetInfo.GetLessonInfo(
            (LessonNumber)int.Parse((string)textBlock.Tag, CultureInfo.InvariantCulture),
            MainSettings.CurrentRoom);
        var student = lessonInfo.Student;
        if (student != null && student.FullName != "[не выбран]" &&
            student.FullName != "[не выбрана]")
        {
            // The dialog opens on the room and lesson stored in the history entry, not on the
            // CurrentRoom that was used for the lookup.
            var editWindow = new EditMinistryLessonWindow(meetInfo, (RoomNumber)lessonInfo.LessonHistory.RoomNumber,
                (LessonNumber)lessonInfo.LessonHistory.SpeechNumber);
            editWindow.ShowDialog();
        }
    }

    /// <summary>
    /// Handles close button click events for print quote controls.
    /// This method removes a print quote from the settings and updates all
    /// main windows to reflect the changes in the print quote display.
    /// </summary>
    /// <param name="sender">The close button that was clicked.</param>
    /// <param name="e">Routed event arguments for the click event.</param>
    private void CloseButtonClick(object sender, RoutedEventArgs e)
    {
        // sender is the button inside a template. Its TemplatedParent is the outer button, and
        // that button's Tag holds the PrintQuote.
        var closeButton = (Button)((Button)sender).TemplatedParent;
        MainSettings.Current.PrintQuotes.Remove((PrintQuote)closeButton.Tag);
        ((Panel)closeButton.Parent).Children.Remove(closeButton);
        // Every open MainWindow is refreshed so it no longer shows the removed quote.
        foreach (Window window in Current.Windows)
        {
            if (window is MainWindow mainWindow) mainWindow.UpdatePrintQuote();
        }

        // Marked as handled so the Click does not bubble further up the tree.
        e.Handled = true;
    }

    /// <summary>
    /// Static dictionary of dynamically created styles that can be cached and reused
    /// throughout the application to improve performance and maintain consistency.
    /// </summary>
    public static StyleDynamicPropertyStore Styles { get; set; } = new();
}
