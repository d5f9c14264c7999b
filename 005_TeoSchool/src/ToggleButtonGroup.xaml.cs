namespace TeoSchool;

/// <summary>
/// Interaction logic for ToggleButtonGroup.xaml
/// Provides a group of toggle buttons that allow single selection from multiple options.
/// </summary>
public partial class ToggleButtonGroup
{
	private int buttonCount = 3;
	private int? selectedButtonNumber;

	public ToggleButtonGroup()
	{
		InitializeComponent();
		InitButtons();
	}

	public event RoutedEventHandler? ButtonPressed;

	/// <summary>
	/// Gets or sets the number of buttons in the group.
	/// When set, regenerates the buttons with the new count.
	/// </summary>
	public int ButtonCount
	{
		get => buttonCount;
		set
		{
			if (buttonCount == value) return;
			buttonCount = value;
			InitButtons();
		}
	}

	/// <summary>
	/// Gets or sets the index of the selected button (0-based).
	/// Can be null if no button is selected.
	/// </summary>
	public int? SelectedButtonNumber
	{
		get => selectedButtonNumber;
		set
		{
			if (selectedButtonNumber == value) return;
			selectedButtonNumber = value;
			var button = Children.OfType<RadioButton>()
				.FirstOrDefault(button => (int)button.Tag == SelectedButtonNumber);
			if (button != null)
				button.IsChecked = true;
		}
	}

	/// <summary>
	/// Disables all buttons except the currently selected one.
	/// Useful for read-only scenarios where only the selected option should be visible.
	/// </summary>
	public void DisableNotSelectedButtons()
	{
		for (var i = 0; i < ButtonCount; i++)
			Children[i].IsEnabled = SelectedButtonNumber.HasValue && i == SelectedButtonNumber.Value;
	}

	/// <summary>
	/// Creates and positions the toggle buttons based on the current ButtonCount.
	/// </summary>
	private void InitButtons()
	{
		Children.Clear();
		// A fresh group name on each rebuild makes these buttons exclusive only among themselves.
		var groupName = Guid.NewGuid().ToString();
		for (var i = 0; i < ButtonCount; i++)
		{
			var button = new RadioButton
			{
				GroupName = groupName,
				Tag = i,
				Content = i + 1,
				Style = (Style)Application.Current.FindResource("LessonSelector"),
				IsChecked = SelectedButtonNumber.HasValue && i == SelectedButtonNumber.Value
			};
			button.Click += button_Click;
			Children.Add(button);
		}
	}

	/// <summary>
	/// Handles button click events and updates the selected button number.
	/// </summary>
	private void button_Click(object sender, RoutedEventArgs e)
	{
		var button = (RadioButton)sender;
		SelectedButtonNumber = (int)button.Tag;
		ButtonPressed?.Invoke(sender, e);
	}
}
