/*
 * Dialog for picking a student under a RuleInfo and a check week, both passed to the embedded
 * student list. The gender toggles and the room combo box write into that RuleInfo and then
 * rebuild the list. Selecting a student in the list stores it, sets DialogResult to true and
 * closes the window, so callers read SelectedStudent after ShowDialog returns true.
 */
using System;
using System.Windows;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.UIControls.Students;
using TeoSchool.Windows;

namespace TeoSchool {
	public partial class SelectStudentWindow {
		/// <summary>
		/// Starts with default rules and DateTime.MinValue as the check week.
		/// </summary>
		public SelectStudentWindow() : this(new RuleInfo(), DateTime.MinValue) { }

		public SelectStudentWindow(RuleInfo ruleInfo, DateTime checkWeek) {
			InitializeComponent();

			studentListView.RuleInfo = ruleInfo;
			studentListView.CheckWeek = checkWeek;

			btnBrothers.IsChecked = ruleInfo.IsMale;
			btnSisters.IsChecked = !btnBrothers.IsChecked;

			// Ensures a room is always selected, so the room handler's cast of SelectedItem has an
			// item to read.
			if (cmbRooms.SelectedIndex == -1) {
				cmbRooms.SelectedIndex = 0;
			}
		}

		public Student SelectedStudent {
			get; private set;
		}

		public Student CurrentStudent {
			get => studentListView.CurrentStudent;
			set => studentListView.CurrentStudent = value;
		}

		public int RoomNumber {
			// Clamps an unselected combo (-1) to room 0.
			get => Math.Max(cmbRooms.SelectedIndex, 0);
			// Sets the combo and the list's room to the same value. The combo change also fires
			// the selection handler.
			set => cmbRooms.SelectedIndex = studentListView.CurrentRoomNumber = value;
		}

		public StudyRules ExceptRule {
			get => studentListView.ExceptRule;
			set => studentListView.ExceptRule = value;
		}

		public RuleInfo RuleInfo {
			get => studentListView.RuleInfo;
			set {
				studentListView.RuleInfo = value;
				// Replacing the rules rebuilds the list at once.
				studentListView.Init();
			}
		}

		protected override void OnContentRendered(EventArgs e) {
			base.OnContentRendered(e);

			// The list is first filled once the window has rendered, after the constructor and any
			// property setters have run.
			studentListView.Init();
		}

		private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			string roomHierarchyValue = ((System.Windows.Controls.ComboBoxItem)cmbRooms.SelectedItem).Tag.ToString();
			// The selected item's Tag must name a StudyRules member, or Enum.Parse throws. The room
			// is added to the caller's rules, and the list shows that room.
			RuleInfo.Rules |= (StudyRules)Enum.Parse(typeof(StudyRules), roomHierarchyValue);
			studentListView.CurrentRoomNumber = cmbRooms.SelectedIndex;
			studentListView.Init();
		}

		private void BtnBrothers_Click(object sender, RoutedEventArgs e) {
			// Both toggles share this handler. Any sender other than btnBrothers counts as the
			// sisters toggle.
			btnBrothers.IsChecked = sender == btnBrothers;
			btnSisters.IsChecked = !btnBrothers.IsChecked;

			// Returns early when the gender did not change, which avoids a needless rebuild.
			if (RuleInfo.IsMale == btnBrothers.IsChecked) return;
			RuleInfo.IsMale = btnBrothers.IsChecked ?? true;
			studentListView.Init();
		}

		private void AddNewStudent_Click(object sender, RoutedEventArgs e) {
			// The new-student editor opens with its gender preselected from the current rules.
			EditStudentWindow win = new EditStudentWindow {
				rbMale = {
				IsChecked = RuleInfo.IsMale
			},
				rbFeMale = {
				IsChecked = !RuleInfo.IsMale
			}
			};
			if (!(win.ShowDialog() ?? false)) return;
			// After a save, the toggles follow the new student's gender.
			btnBrothers.IsChecked = win.Student.IsMale;
			btnSisters.IsChecked = !(btnBrothers.IsChecked ?? true);

			// Reruns the room handler with null event args to rebuild the list. The handler does
			// not read its args.
			ComboBox_SelectionChanged(cmbRooms, null);
		}

		private void BtnHideNU_Click(object sender, RoutedEventArgs e) {
			studentListView.HideNotStudying = btnHideNU.IsChecked.GetValueOrDefault(true);
			studentListView.ResetItemsSource();
		}

		private void studentListView_SelectionChanged(object sender, StudentSelectEventArgs e) {
			SelectedStudent = e.SelectedStudent;
			DialogResult = true;
			Close();
		}
	}
}
