/*
 * Shows and edits the notifications of one meeting, using the MeetInfo held as DataContext, which
 * defaults to MeetInfo.CurrentMeet when none is set. Adding and editing both go through
 * EditNotificationWindow. A confirmed new item is appended only when its message is not blank, and
 * a confirmed edit that leaves the message blank deletes the item. UpdateNotifications rebinds the
 * panel to the meet's list after each change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TeoSchool.Code.Entity;
using TeoSchool.Windows;

namespace TeoSchool.UIControls.OurMinistry
{
	/// <summary>
	/// Interaction logic for CongregationNotifications.xaml
	/// </summary>
	public partial class CongregationNotificationControl : UserControl
	{
		public MeetInfo CurrentMeetInfo
		{
			// When no DataContext is set, the getter stores MeetInfo.CurrentMeet there, so later
			// reads return that same meet until the setter replaces it.
			get => (MeetInfo)DataContext ?? (MeetInfo)(DataContext = MeetInfo.CurrentMeet);
			set
			{
				DataContext = value;
				// A null value only clears the DataContext; the panel's items source stays as it
				// was.
				if (value != null)
				{
					UpdateNotifications();
				}
			}
		}

		private bool allowEdit;

		public bool AllowEdit { get => allowEdit;
			set
			{
				allowEdit = value;
				// When editing is off the add button is collapsed, so it takes no layout space.
				btnAddNotification.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
			}
		}
		public CongregationNotificationControl()
		{
			InitializeComponent();
		}

		private void AddNotification(object sender, RoutedEventArgs e)
		{
			// The list is created on first use, so the first added notification has somewhere to
			// go.
			if (CurrentMeetInfo.Notifications == null)
			{
				CurrentMeetInfo.Notifications = new System.ComponentModel.BindingList<CongregationNotificationInfo>();
			}
			CongregationNotificationInfo newNotification = new CongregationNotificationInfo();
			bool? result = new EditNotificationWindow(newNotification).ShowDialog();
			if (result == true)
			{
				if (string.IsNullOrWhiteSpace(newNotification.Message))
					return;
				CurrentMeetInfo.Notifications.Add(newNotification);
				// UpdateNotifications skips a null list, so the panel may have had no source
				// before this first add.
				UpdateNotifications();
			}
		}
		private void UpdateNotifications()
		{
			if (CurrentMeetInfo.Notifications == null)
				return;
			panelNotifications.ItemsSource = CurrentMeetInfo.Notifications;
			panelNotifications.InvalidateVisual();
		}
		/// <summary>
		/// Tag holds the bound notification. Clearing the message and confirming removes it, as does
		/// "Удалить". Cancelling changes nothing and skips the refresh.
		/// </summary>
		private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// The window gets the same object, so the Message checked below is whatever the dialog
			// left in it.
			CongregationNotificationInfo notification = (CongregationNotificationInfo)((TextBlock)sender).Tag;
			bool? result = new EditNotificationWindow(notification).ShowDialog();
			if (result == true)
			{
				if (string.IsNullOrWhiteSpace(notification.Message))
				{
					CurrentMeetInfo.Notifications.Remove(notification);
				}
			}
			else
			{
				return;
			}
			UpdateNotifications();
		}
	}
}
