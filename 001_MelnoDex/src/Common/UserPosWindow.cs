using System;
using System.ComponentModel;
using System.Windows;

namespace MelnoDex.Common
{
	/// <summary>
	/// Window that opens where the user left it: its place and size are recorded in WindowPosition
	/// when it closes and restored when it opens again.
	/// </summary>
	public class UserPosWindow : Window
	{
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			SetStartupPosition();
		}

		/// <summary>
		/// Moves the window to its saved position. A window never closed before keeps its own
		/// startup location.
		/// </summary>
		public void SetStartupPosition()
		{
			var position = WindowPosition.Find(GetType().FullName);
			if (position == null)
				return;

			WindowStartupLocation = WindowStartupLocation.Manual;
			Left = position.Left;
			Top = position.Top;
			// A window sized by its content keeps that size.
			if (SizeToContent == SizeToContent.Manual)
			{
				Width = position.Width;
				Height = position.Height;
			}
			if (position.Maximized)
				WindowState = WindowState.Maximized;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// A maximized or minimized window records the bounds it returns to.
			var bounds = WindowState == WindowState.Normal ? new Rect(Left, Top, ActualWidth, ActualHeight) : RestoreBounds;
			WindowPosition.Update(GetType().FullName, bounds.Left, bounds.Top, bounds.Width, bounds.Height, WindowState == WindowState.Maximized);
		}
	}
}
