using MelnoDex;

namespace TeoSchool;

/// <summary>
///     Interaction logic for StudentLastLessonControl.xaml
/// </summary>
public partial class StudentLastLessonControl
{
    private TemplateRules lastDisplayRules;
    private StudyRules lastRules;
    private bool isMouseButtonDown;

    /// <summary>
    ///     Initializes a new instance of the StudentLastLessonControl class.
    /// </summary>
    public StudentLastLessonControl()
    {
        InitializeComponent();
    }


    /// <summary>
    ///     Initializes the date-based columns for the student list view based on the specified week.
    ///     Creates weekly columns from one month before the reference week up to two months after it
    ///     for future weeks, or up to five months after today otherwise.
    /// </summary>
    /// <param name="weekFrom">The reference date from which to generate the column headers</param>
    private void InitColumns(DateTime weekFrom)
    {
        // Columns are rebuilt only when the week changes. WeekFrom starts at MinValue, so the
        // first real call always builds them.
        if (WeekFrom == weekFrom) return;
        var checkWeek = weekFrom;
        WeekFrom = weekFrom;
        var monthBefore = weekFrom.AddMonths(-1);
        // A week after today spans one month back to two months ahead of it. Any other week spans
        // up to five months past today.
        var monthAfter = checkWeek > DateTime.Today
            ? weekFrom.AddMonths(2)
            : DateTime.Today.AddMonths(5);
        // Column 0 is kept and every week column after it is removed.
        while (gridView.Columns.Count > 1)
            gridView.Columns.RemoveAt(1);
        for (; monthBefore <= monthAfter; monthBefore = monthBefore.AddDays(7))
        {
            // Each date is aligned with FindNearestMonday before use. The seven-day step and the
            // loop bound both use the aligned date.
            monthBefore = DateUtils.FindNearestMonday(monthBefore);
            var col = new GridViewColumn
            {
                Header = monthBefore.ToString("dd MMM\nyyyy"),
                CellTemplateSelector = new LessonHistoryTemplateSelector
                {
                    WeekFromDate = monthBefore, CheckWeek = checkWeek
                }
            };
            gridView.Columns.Add(col);
        }
    }

    /// <summary>
    ///     Resets the data binding for the student list view to refresh the displayed data.
    ///     This method forces a complete re-binding of the ItemsSource collection.
    /// </summary>
    public void ResetItemsSource()
    {
        ((BindingList<Student>)lwStudents.ItemsSource).ResetBindings();
    }

    /// <summary>
    ///     Initializes the items source for the student list view based on display rules and study rules.
    ///     Filters students according to the specified criteria and orders them by last lesson date.
    /// </summary>
    /// <param name="displayRules">Rules determining which students to display based on gender</param>
    /// <param name="rules">Study rules that students must have to be included</param>
    /// <param name="weekFrom">The reference week for determining student eligibility</param>
    public void InitItemsSource(TemplateRules displayRules, StudyRules rules, DateTime weekFrom)
    {
        // Skipped when both rule sets equal the last call. A new weekFrom alone does not rebuild
        // the list or the columns.
        if (lastDisplayRules == displayRules && lastRules == rules) return;
        StudentStyleSelector.CurrentMeetInfo = MainSettings.FindMeetByDate(weekFrom);
        lastDisplayRules = displayRules;
        lastRules = rules;
        // A student must carry every flag in rules. Brothers show unless the rule is OnlySisters,
        // and sisters show unless it is the default value. A paused student appears once weekFrom
        // reaches PauseTill.
        var students = MainSettings.AllCurrentStudents.Where(s => !s.Deleted && !s.NotStudying)
            .Where(s => (s.Rules & rules) == rules)
            .Where(s => (s.IsMale && displayRules != TemplateRules.OnlySisters) ||
                        (!s.IsMale && displayRules != default(TemplateRules))).
            Where(s => !s.PauseTill.HasValue || weekFrom >= s.PauseTill).ToList();
        // Sorted by NoLessonDays in ascending order.
        lwStudents.ItemsSource =
            new BindingList<Student>(students.OrderBy(s => s.NoLessonDays).ToList());
        InitColumns(weekFrom);
    }

    /// <summary>
    ///     Handles double-click events on the student list view to open the edit student window.
    ///     Opens the EditStudentWindow for the selected student if the user confirms the changes.
    /// </summary>
    /// <param name="sender">The ListView that was double-clicked</param>
    /// <param name="e">The mouse button event arguments</param>
    private void LwStudents_MouseDoubleClick(object? sender, MouseButtonEventArgs e)
    {
        if (lwStudents.SelectedItem == null) return;
        var window = new EditStudentWindow((Student)lwStudents.SelectedItem);
        if (window.ShowDialog().GetValueOrDefault()) ResetItemsSource();
    }

    /// <summary>
    ///     Handles mouse wheel events on the student list view to control scrolling behavior.
    ///     Calculates half the delta distance for smoother scrolling experience.
    /// </summary>
    /// <param name="sender">The ListView receiving the mouse wheel event</param>
    /// <param name="e">The mouse wheel event arguments containing delta information</param>
    private void LwStudents_MouseWheel(object? sender, MouseWheelEventArgs e)
    {
        // Half the wheel delta is used: one notch of 120 scrolls 60 units on the outer
        // ScrollViewer.
        var distance = e.Delta / 2.0;
        swStudents.ScrollToVerticalOffset(swStudents.VerticalOffset - distance);
    }

    /// <summary>
    ///     Handles the SelectionChanged event of the student list view.
    ///     Mouse-initiated selection changes are forwarded to subscribers; otherwise the
    ///     previous selection is restored while the handler is temporarily detached.
    /// </summary>
    /// <param name="sender">The ListView that triggered the event</param>
    /// <param name="e">The SelectionChangedEventArgs containing information about the selection change</param>
    private void LwStudents_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Only a change made by a mouse press with a subscriber attached is forwarded. Clearing
        // the flag means one press forwards one change.
        if (SelectionChanged != null && isMouseButtonDown)
        {
            isMouseButtonDown = false;
            SelectionChanged(this, e);
            return;
        }

        // Any other change is reverted to the first removed item. The handler is detached so that
        // reselecting does not re-enter it. With nothing removed, the new selection stays.
        lwStudents.SelectionChanged -= LwStudents_SelectionChanged;
        if (e.RemovedItems.Count > 0)
            lwStudents.SelectedItem = e.RemovedItems[0];
        lwStudents.SelectionChanged += LwStudents_SelectionChanged;
    }

    private void LwStudents_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        isMouseButtonDown = true;
    }

    private void LwStudents_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        isMouseButtonDown = false;
    }

    /// <summary>
    ///     Occurs when the selection in the student list view changes.
    ///     Subscribers can use this event to respond to selection changes.
    /// </summary>
    public event SelectionChangedEventHandler? SelectionChanged;

    /// <summary>
    ///     Gets or sets the currently selected student in the list view.
    ///     Setting this property also ensures the selected item is scrolled into view.
    /// </summary>
    public Student SelectedItem
    {
        get => (Student)lwStudents.SelectedItem;
        set
        {
            lwStudents.SelectedItem = value;
            lwStudents.ScrollIntoView(value);
        }
    }

    /// <summary>
    ///     Gets or sets the starting week date for the column headers.
    /// </summary>
    public DateTime WeekFrom { get; set; } = DateTime.MinValue;
}
