/*
 * A reusable download dialog. Initialize subscribes it to an HttpDownloader, whose progress events
 * update the percent box and carry the user's cancel request back. The finish event hides the
 * window with a dialog result.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

using MelnoDex.Common;

namespace MelnoDex.Update
{

	public delegate void UpdateWindowProperty(object value);

	/// <summary>
	/// Interaction logic for UpdateDownloaderWindow.xaml
	/// </summary>
	public partial class UpdateDownloaderWindow:UserPosWindow
	{
		/// <summary>
		/// Получить значение отменен ли процесс загрузки
		/// </summary>
		public bool CancelDownload { get; private set; }

		#region Constructors

		public UpdateDownloaderWindow()
		{
			InitializeComponent();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Инициализация диалоговогоо окна
		/// </summary>
		/// <param name="downloader">Закачивающая сущность</param>
		public void Initialize(HttpDownloader downloader)
		{
			progressPercentBox.Percents = 0;
			downloader.DownloadFinished += downloader_DownloadFinished;
			downloader.DownloadPercentChanged += downloader_DownloadPercentChanged;
		}

		private void downloader_DownloadPercentChanged(object sender, PercentChangedEventArgs e)
		{
			progressPercentBox.Percents = e.Percents;
			progressPercentBox.AdditionalInfo = string.Format(CultureInfo.InvariantCulture, "{0} из {1} завершено",
				ByteConverter.ConvertToString(e.CompleteBytes), ByteConverter.ConvertToString(e.TotalBytes));
			// Runs on the download thread; copying the flag into Cancel makes the downloader stop
			// after the current block.
			e.Cancel = CancelDownload;
		}

		private void downloader_DownloadFinished(object sender, EventArgs e)
		{
			// Marshals to the window's thread; the result is true only for a finished, error-free
			// and uncancelled download.
			Dispatcher.Invoke(new UpdateWindowProperty(CloseWindow), !((HttpDownloader)sender).HasErrors && !CancelDownload);
		}

		#endregion

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			btnCancel.IsEnabled = false;
			// Only sets the flag; the transfer stops at the next progress event.
			CancelDownload = true;
		}

		private void CloseWindow(object dialogResult)
		{
			DialogResult = (bool)dialogResult;
			UserPosWindow_Closing(null, null);
		}

		private void UserPosWindow_Closing(object sender, CancelEventArgs e)
		{
			if (Visibility == Visibility.Visible)
			{
				// Hides the window instead of closing it, so ApplicationUpdater can show the same
				// window again.
				Hide();
				e.Cancel = true;
			}
		}
	}
}
