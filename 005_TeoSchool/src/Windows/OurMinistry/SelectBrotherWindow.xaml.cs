/*
 * Lists the students eligible for a study rule at a given meeting as rows of buttons, and reports
 * the chosen one through OnBrotherSelected. Each student row has select, edit and remove buttons.
 * Two extra rows offer adding another student through SelectStudentWindow and choosing nobody.
 * Edit and remove change the student and rebuild the grid; selecting closes the window, then
 * raises the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TeoSchool.Annotations;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Properties;

namespace TeoSchool.Windows.OurMinistry
{
	/// <summary>
	/// Логика взаимодействия для SelectBrotherWindow.xaml
	/// </summary>
	public partial class SelectBrotherWindow
	{
		private readonly StudyRules rules;
		
		/// <summary>
		/// Eligible students as built by ReloadGrid, sorted by Weight, then FullName.
		/// </summary>
		private List<BrotherDisplayInfo> brothers;

		public event EventHandler<StudentEventArgs> OnBrotherSelected;

		/// <summary>
		/// Defaults to the current meeting; the two-argument constructor replaces it.
		/// </summary>
		public MeetInfo CurrentMeetInfo { get; } = MeetInfo.CurrentMeet;

		public SelectBrotherWindow()
		{
			InitializeComponent();
		}

		public SelectBrotherWindow(StudyRules rules, [NotNull] MeetInfo meet) : this()
		{
			CurrentMeetInfo = meet ?? throw new ArgumentNullException(nameof(meet));
			this.rules = rules;

			ReloadGrid();
		}

		private void ReloadGrid()
		{
			// A student qualifies if not deleted, still studying, any pause ended by the week
			// start (a null PauseTill counts as no pause), and sharing at least one flag with
			// rules.
			brothers = MainSettings.AllCurrentStudents
				.Where(brother => !brother.Deleted && !brother.NotStudying &&
				                  ((brother.PauseTill ?? DateTime.MinValue) <= CurrentMeetInfo.WeekFrom) &&
				                  ((brother.Rules & rules) != StudyRules.None))
				.Select(brother => new BrotherDisplayInfo(brother, CurrentMeetInfo))
				.OrderBy(i => i.Weight)
				.ThenBy(i => i.FullName)
				.ToList();

			// Children and rows are both cleared so each reload rebuilds the grid from scratch;
			// new rows are indexed by the row count.
			Brothers.Children.Clear();
			Brothers.RowDefinitions.Clear();
			foreach (var brother in brothers)
			{
				AddNewButton(brother);
			}

			// An entry whose name is the NewBrother resource text marks the add-student row, which
			// Btn_Click recognises by that name.
			AddNewButton(new BrotherDisplayInfo
				{ FullName = Properties.Resources.NewBrother });
			// A null entry gives an empty bold row whose click selects nobody.
			AddNewButton(null);
		}

		private void AddNewButton(BrotherDisplayInfo brother)
		{
			// Each call appends one row and puts its buttons in that last row (Count - 1).
			Brothers.RowDefinitions.Add(new RowDefinition());

			Button button = new Button
			{
				Content = new StackPanel
				{
					Orientation = Orientation.Vertical,
					Children =
					{
						new TextBlock
						{
							Text = brother?.FullName ?? string.Empty
						},
						new TextBlock
						{
							Text = brother?.LessonOnCurrentMeet ?? string.Empty,
							Style = (Style) FindResource("SecondLine")
						}
					}
				},
				Tag = brother,
				HorizontalAlignment = HorizontalAlignment.Stretch
			};
			button.Click += Btn_Click;

			Grid.SetColumn(button, 0);
			Grid.SetRow(button, Brothers.RowDefinitions.Count - 1);
			// Entries with no Student get no edit or remove buttons and span all three columns.
			if (brother?.Student != null)
			{
				AddEditRemoveButtons(brother?.Student);
			}
			else
			{
				button.FontWeight = FontWeights.Bold;
				Grid.SetColumnSpan(button, 3);
			}

			Brothers.Children.Add(button);
		}

		private void AddEditRemoveButtons(Student brotherStudent)
		{
			var btnEdit = new Button
			{
				Content = new Image
				{
					Source = new System.Windows.Media.Imaging.BitmapImage(
						new Uri("pack://application:,,,/MelnoDex;component/Resources/ic_mode_edit.png")),
				},
				Tag = brotherStudent
			};
			btnEdit.Click += BtnEdit_Click;

			var btnRemove = new Button
			{
				Content = new Image
				{
					Source = new System.Windows.Media.Imaging.BitmapImage(
						new Uri("pack://application:,,,/MelnoDex;component/Resources/ic_remove.png"))
				},
				Tag = brotherStudent
			};
			btnRemove.Click += BtnRemove_Click;

			Grid.SetColumn(btnEdit, 1);
			Grid.SetColumn(btnRemove, 2);
			Grid.SetRow(btnEdit, Brothers.RowDefinitions.Count - 1);
			Grid.SetRow(btnRemove, Brothers.RowDefinitions.Count - 1);
			Brothers.Children.Add(btnEdit);
			Brothers.Children.Add(btnRemove);
		}

		private void BtnRemove_Click(object sender, RoutedEventArgs e)
		{
			var brother = (Student) ((Button) sender).Tag;
			if (brother == null) return;

			// Only this window's rule flags are cleared from the student, which drops them from
			// the filter on reload.
			brother.Rules = brother.Rules & ~rules;
			ReloadGrid();
			Activate();
		}

		private void BtnEdit_Click(object sender, RoutedEventArgs e)
		{
			var brother = (Student) ((Button) sender).Tag;
			if (brother == null) return;

			var wnd = new EditStudentWindow(brother);
			// The grid is rebuilt only when the edit dialog returns true.
			if (wnd.ShowDialog() == true)
			{
				ReloadGrid();
				Activate();
			}
		}

		public Student HighligtedStudent { get; set; }

		private void Btn_Click(object sender, RoutedEventArgs e)
		{
			var brother = (BrotherDisplayInfo) ((Button) sender).Tag;
			if (brother != null && brother.FullName == Properties.Resources.NewBrother)
			{
				// The picker is given this window's rules as ExceptRule; the chosen student then
				// gains those rules, so they qualify here.
				var wnd = new SelectStudentWindow(new RuleInfo(true, StudyRules.None), CurrentMeetInfo.WeekFrom) { ExceptRule = rules };
				// Cancelling the picker or choosing no student returns without closing this
				// window.
				if (wnd.ShowDialog() != true) return;

				if (wnd.SelectedStudent == null) return;
				wnd.SelectedStudent.Rules |= rules;

				brother.Student = wnd.SelectedStudent;
			}

			// The window closes before the event is raised; for the empty row the reported student
			// is null.
			Close();

			OnBrotherSelected?.Invoke(this, new StudentEventArgs
			{
				SelectedStudent = brother?.Student
			});
		}
	}
}
