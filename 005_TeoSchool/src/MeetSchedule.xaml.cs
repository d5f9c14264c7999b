/*
 * Shows upcoming and recent meetings in a list and lets the user edit one. Meetings from the past
 * year are loaded in date order, and the list is scrolled near the current month. Double-clicking
 * a meeting opens an editor, and the list is reloaded when the editor is accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using TeoSchool.Code;
using TeoSchool.Code.Entity;
using TeoSchool.Windows.OurMinistry;

namespace TeoSchool {
	public partial class MeetSchedule : UserControl {
		/// <summary>
		/// Pixel height assumed for each list row. It turns an item index into a scroll offset.
		/// </summary>
		private const int ListViewRowHeight = 26;

		public MeetSchedule() {
			InitializeComponent();
			InitItemsSource();
		}

		public MeetInfo SelectedMeetInfo => (MeetInfo)lwLessons.SelectedItem;

		public void InitItemsSource() {
			DateTime startDate = DateTime.Today.AddYears(-1);

			List<MeetInfo> meetInfos = MainSettings.Current.Meets.Where(m => m.Key > startDate).OrderBy(m => m.Key).Select(m => m.Value).ToList();
			// Index of the first meeting whose week starts after 30 days ago, or -1 if there is
			// none. For example, index 3 scrolls to 3 × 26 = 78 pixels. An index of 0 or -1 leaves
			// the list at the top.
			int pos = meetInfos.FindIndex((item) => item.WeekFrom > DateTime.Today.AddDays(-30));
			lwLessons.ItemsSource = new System.ComponentModel.BindingList<MeetInfo>(meetInfos);
			if (pos > 0) {
				swLessons.ScrollToVerticalOffset(pos * ListViewRowHeight);
			}
		}

		private void lwLessons_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
			if (lwLessons.SelectedItem == null) return;
			EditOurMinistryWindow dlg = new EditOurMinistryWindow((MeetInfo)lwLessons.SelectedItem);
			if (dlg.ShowDialog() ?? false) {
				InitItemsSource();
			}
		}

		private void lwLessons_MouseWheel(object sender, MouseWheelEventArgs e) {
			// Delta is halved, so a 120-unit wheel notch moves the view 60 pixels.
			swLessons.ScrollToVerticalOffset(swLessons.VerticalOffset - e.Delta / 2d);
		}

		private void LwLessons_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
		}
	}
}
