/*
 * Downloads one URL to a file on its own thread, reading in 5000-byte blocks and raising a
 * progress event after each block. A handler can stop the transfer by setting Cancel. When the
 * transfer ends, or fails with a web, I/O or access error recorded in HasErrors, DownloadFinished
 * is raised on the download thread.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;

namespace MelnoDex.Update
{
	/// <summary>
	/// Закачка файла по указанному адресу
	/// </summary>
	public class HttpDownloader
	{
		private const int BufferSize = 5000;

		private readonly Uri webUrl;
		private readonly string fullFileName;
		private long fileSize;
		private long compleatedBytes;

		public event EventHandler<PercentChangedEventArgs> DownloadPercentChanged;
		public event EventHandler DownloadFinished;
		public bool HasErrors { get; set; }

		public HttpDownloader(Uri webUrl, string fullFileName)
		{
			this.webUrl = webUrl;
			this.fullFileName = fullFileName;
		}

		public void StartAsync()
		{
			// A new Thread is a foreground thread by default, so a running download keeps the
			// process alive.
			var thread = new Thread(DownloadThread);
			thread.Start();
		}

		private void DownloadThread()
		{
			try
			{
				ProcessDownload();
				HasErrors = false;
			}
			catch (WebException)
			{
				HasErrors = true;
			}
			catch (IOException)
			{
				HasErrors = true;
			}
			catch (UnauthorizedAccessException)
			{
				HasErrors = true;
			}

			if (DownloadFinished != null)
				DownloadFinished(this, new EventArgs());
		}

		private void ProcessDownload()
		{
			var httpWebRequest = WebRequest.Create(webUrl);

			using (var httpWebResponse = httpWebRequest.GetResponse())
			{
				// The server's reported content length serves as the divisor for the percentage.
				fileSize = httpWebResponse.ContentLength;
				using (var urlStream = httpWebResponse.GetResponseStream())
				{
					SaveUrlStream(urlStream, fullFileName);
				}
			}
		}

		private void SaveUrlStream(Stream urlStream, string fileName)
		{
			// FileMode.Create replaces any existing file at that path.
			using (var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				ReadAndSaveStream(urlStream, fileStream);
		}

		private void ReadAndSaveStream(Stream urlStream, Stream fileStream)
		{
			int fileBufferLoaded;
			// The loop ends at end of stream or when NotifyPercentChanged reports cancellation.
			// For example, a 12000-byte file read in full blocks arrives as 5000, 5000 and 2000
			// bytes, and then a zero-length read ends the loop.
			do
			{
				fileBufferLoaded = ReadAndSaveStreamBlock(urlStream, fileStream);
				if (fileBufferLoaded <= 0)
					break;
				compleatedBytes += fileBufferLoaded;
			} while (NotifyPercentChanged());
		}

		private static int ReadAndSaveStreamBlock(Stream urlStream, Stream fileStream)
		{
			var buffer = new byte[BufferSize];
			var bytesLoadedCount = urlStream.Read(buffer, 0, BufferSize);
			if (bytesLoadedCount == 0)
				return 0;

			// Сохранение блока
			fileStream.Write(buffer, 0, bytesLoadedCount);
			return bytesLoadedCount;
		}

		private bool NotifyPercentChanged()
		{
			if (DownloadPercentChanged == null)
				return true;
			// Uses integer division: after 5000 of 12000 bytes, 100 * 5000 / 12000 gives 41.
			var e = new PercentChangedEventArgs((int)(100 * compleatedBytes / fileSize))
			{
				CompleteBytes = (int) compleatedBytes,
				TotalBytes = (int) fileSize
			};
			DownloadPercentChanged(this, e);
			// Returns false when a handler set Cancel, which stops ReadAndSaveStream.
			return !e.Cancel;
		}
	}

	/// <summary>
	///Класс данных для внешних обработчиков
	/// </summary>
	public class PercentChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Получить процентный состав
		/// </summary>
		public int Percents { get; private set; }

		public int TotalBytes { get; set; }
		public int CompleteBytes { get; set; }

		/// <summary>
		/// Установить <code>true</code> что бы прервать закачку файла
		/// </summary>
		public bool Cancel { get; set; }

		public PercentChangedEventArgs(int percents)
		{
			Percents = percents;
		}
	}
}
