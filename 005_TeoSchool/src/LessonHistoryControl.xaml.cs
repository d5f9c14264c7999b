namespace TeoSchool;

/// <summary>
///     Represents a user control that displays the lesson history of a student in a list view.
///     Provides functionality to view and edit historical lesson data with double-click editing capabilities.
/// </summary>
public partial class LessonHistoryControl
{
    /// <summary>
    ///     Initializes a new instance of the LessonHistoryControl class.
    /// </summary>
    public LessonHistoryControl()
    {
        InitializeComponent();
    }

    /// <summary>
    ///     Gets or sets the student for whom the lesson history is being displayed.
    /// </summary>
    public Student? Student { get; set; }

    /// <summary>
    ///     Initializes the control with a student and their lesson history data.
    /// </summary>
    /// <param name="student">The student whose lesson history will be displayed</param>
    /// <param name="histories">The collection of lesson history records for the student</param>
    public void InitSource(Student student, IList<LessonHistory> histories)
    {
        Student = student;
        // The BindingList wraps the given list rather than copying it, so changes through it reach
        // histories.
        lwStudents.ItemsSource = new BindingList<LessonHistory>((IList<LessonHistory>)histories);
    }

    /// <summary>
    ///     Handles double-click events on the lesson history list to open the ministry lesson edit window.
    ///     Updates the parent student editing window after the lesson is modified.
    /// </summary>
    /// <param name="sender">The list view that was double-clicked</param>
    /// <param name="e">The mouse button event arguments</param>
    private void lwStudents_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Requires a student set by InitSource and a selected row.
        if (Student != null && lwStudents.SelectedItem != null)
        {
            var history = (LessonHistory)lwStudents.SelectedItem;
            var lessonWindows = new EditMinistryLessonWindow(history.CurrentMeet, (RoomNumber)history.RoomNumber,
                (LessonNumber)history.SpeechNumber);
            lessonWindows.ShowDialog();
            ((BindingList<LessonHistory>)lwStudents.ItemsSource).ResetBindings();
            ((EditStudentWindow)Window.GetWindow(this)).LoadStudentInfo();
        }
    }

    /// <summary>
    ///     Handles mouse wheel events on the student list view to control scrolling behavior.
    ///     Calculates half the delta distance for smoother scrolling experience.
    /// </summary>
    /// <param name="sender">The ListView receiving the mouse wheel event</param>
    /// <param name="e">The mouse wheel event arguments containing delta information</param>
    private void lwStudents_MouseWheel(object? sender, MouseWheelEventArgs e)
    {
        // Half the wheel delta is used: one notch of 120 scrolls 60 units.
        var distance = e.Delta / 2.0;
        swStudents.ScrollToVerticalOffset(swStudents.VerticalOffset - distance);
    }
}
