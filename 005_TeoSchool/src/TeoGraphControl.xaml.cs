/*
 * Grid of non-deleted students of one gender, sorted by name. It has one column per week from a
 * month ago to five months ahead, and each cell is drawn by a template selector bound to that
 * week. Toggling gender or the not-studying filter rebuilds the list from the last rules used.
 * Editing a student only refreshes the bindings, while removing one marks it deleted and rebuilds
 * the list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelnoDex;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Windows;

namespace TeoSchool {
	public partial class TeoGraphControl : UserControl {
		/// <summary>
		/// Rules from the last InitItemsSource call, reused whenever a filter change rebuilds the
		/// list.
		/// </summary>
		private StudyRules lastRules;
		private bool hideNotStudiing;

		public TeoGraphControl() : this(StudyRules.MainRoom) {
		}

		private bool showBrothers = true;
		public bool ShowBrothers {
			get => showBrothers;
			set {
				// Rebuilds only when the value actually changes, unlike HideNotStudiing, which
				// rebuilds on every set.
				if (showBrothers == value) return;
				showBrothers = value;
				InitItemsSource(lastRules);				
			}
		}

		public bool HideNotStudiing {
			get => hideNotStudiing;
			set {
				hideNotStudiing = value;
				InitItemsSource(lastRules);
			}
		}

		public TeoGraphControl(StudyRules rules) {
			InitializeComponent();

			InitColumns();
			InitItemsSource(rules);
		}

		private void InitColumns() {
			for (DateTime week = DateTime.Today.AddMonths(-1); week <= DateTime.Today.AddMonths(5); week = week.AddDays(7)) {
				// Each week is snapped to a Monday before it is used and before the next seven
				// days are added, so the column dates stay on Mondays.
				week = DateUtils.FindNearestMonday(week);
				GridViewColumn column = new GridViewColumn {
					Header = week.ToString("dd.MM\nyy"),
					CellTemplateSelector = new LessonHistoryTemplateSelector {
						WeekFromDate = week
					}
				};
				// Inserts before the last column so a column already defined in XAML stays at the
				// end. This needs at least one existing column.
				gridView.Columns.Insert(gridView.Columns.Count - 1, column);
			}
		}

		/// <summary>
		/// Needs a BindingList source, which InitItemsSource creates. It redraws rows in place, for
		/// example after a student is edited.
		/// </summary>
		public void ResetItemsSource() {
			((System.ComponentModel.BindingList<Student>)lwStudents.ItemsSource).ResetBindings();
		}

		public void InitItemsSource(StudyRules rules) {
			lastRules = rules;
			// When hiding is on, only students with NotStudying false pass. When it is off, the
			// filter passes everyone.
			lwStudents.ItemsSource = new System.ComponentModel.BindingList<Student>(MainSettings.AllCurrentStudents.
				Where(s => !s.Deleted && s.IsMale == ShowBrothers && (!hideNotStudiing || s.NotStudying != hideNotStudiing)).
				OrderBy(s => s.FullName).ToList());
		}

		private void LwStudents_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			var student = (Student)lwStudents.SelectedItem;
			if (student == null) return;
			var dlg = new EditStudentWindow(student);
			if (dlg.ShowDialog() ?? false) {
				ResetItemsSource();
			}
		}

		private void Remove_Click(object sender, MouseButtonEventArgs mouseButtonEventArgs) {
			((Student)((Image)sender).DataContext).Deleted = true;
			InitItemsSource(lastRules);
		}

		private void LwStudents_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
			swStudents.ScrollToVerticalOffset(swStudents.VerticalOffset - e.Delta / 2d);
		}
	}
}
