/*
 * Checks the update server for new application and FAQ versions and downloads them behind a
 * progress dialog. CheckForUpdate starts a background STA thread that waits through RemoveUpdater
 * and then runs the FAQ check. That check creates an instance whose constructor clones the lazily
 * loaded CurrentVersion into NewVersion; Check reads the server's version.txt into NewVersion, and
 * the Need* properties compare the two. Every download goes through DownloadFile, which moves to
 * CoreApplication's dispatcher thread and blocks on the shared downloader window. An application
 * update runs the downloaded updater, saves the new versions to version.txt and shuts the
 * application down.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using MelnoDex.Common;

using PriroTra;

namespace MelnoDex.Update
{
	public delegate void ShutdownApplicationDelegate();

	public delegate bool DownloadFileDelegate(Uri address, string fileName);

	/// <summary>
	/// Класс выполняющий обновления файлов программы
	/// </summary>
	public class ApplicationUpdater
	{
		/// <summary>
		/// The app domain's friendly name up to its first dot, e.g. "MelnoDex.exe" gives
		/// "MelnoDex". LoadCurrentVersion appends it to UpdatesUrl as the folder that holds this
		/// application's update files.
		/// </summary>
		public static string AppName { get; set; } = AppDomain.CurrentDomain.FriendlyName.Substring(0, 
			AppDomain.CurrentDomain.FriendlyName.IndexOf('.'));

		#region Fields
		/// <summary>
		/// Информация о текущей версии
		/// </summary>
		private static VersionInfo currentVersion;
		/// <summary>
		/// Текущая версия
		/// </summary>
		public static VersionInfo CurrentVersion => currentVersion ?? (currentVersion = LoadCurrentVersion());

		/// <summary>
		/// Check reads version.txt at most this many times: the post-increment test passes for
		/// counts 0 through 4, which gives five attempts.
		/// </summary>
		private const int MaxConnectTries = 5;
		private const string UpdaterFileName = "update.exe";

		/// <summary>
		/// Имя файла с информацией об обновлениях
		/// </summary>
		internal const string UpdatesInfoFileName = "updates.xml";

		/// <summary>
		/// Check sets this while it queries the server and clears it in its finally block, so a
		/// second Check during that time returns false at once.
		/// </summary>
		private static bool downloading;

		/// <summary>
		/// Основной сайт сервиса
		/// </summary>
		public const string WebSiteMainUrl = @"https://updates.example/";

		/// <summary>
		/// The update server from the config file (UpdatesUrl), the service's site by default.
		/// </summary>
		public static readonly string UpdatesUrl = ConfigurationManager.AppSettings["UpdatesUrl"] ?? WebSiteMainUrl;

		#endregion

		/// <summary>
		/// NewVersion starts as a copy of CurrentVersion, so every Need* property is false until
		/// Check overwrites its version strings.
		/// </summary>
		public ApplicationUpdater()
		{
			NewVersion = (VersionInfo)CurrentVersion.Clone();
		}

		public event EventHandler BeforeApplicationShutdown;

		/// <summary>
		/// Начать процедуру проверки обновлений
		/// </summary>
		public static bool CheckForUpdate()
		{
			//Create a new thread
			var thread = new Thread(thr =>
			{
				// Runs on the new background thread. RemoveUpdater's ten-second sleep delays the
				// check, and CheckAsync then keeps this thread in its dispatcher loop.
				RemoveUpdater(null);
				CheckAsync(null);
			});

			//Make it an STA thread
			thread.SetApartmentState(ApartmentState.STA);

			//Make it a background thread
			thread.IsBackground = true;

			//Start the thread
			thread.Start();

			// Returns true as soon as the thread is started; the outcome of the check is not
			// reported here.
			return true;
		}

		private static void CheckAsync(object state)
		{
			// если файл копии обновлен, запускаемся из него
			if (IsCopyUpdateFile()) return;

			// проверка и загрузка обновлений вопросов-ответов
			Faq.CheckForUpdate(false);
			// Runs this thread's dispatcher loop, which blocks the thread until that dispatcher
			// shuts down; since it is a background thread, it does not keep the process alive.
			Dispatcher.Run();
		}

		#region AboutWindow

		/// <summary>
		/// Показать окно информации о программе
		/// </summary>
		public static void ShowAboutWindow()
		{
			var aboutWindow = new AboutWindow();
			aboutWindow.Show();
		}

		#endregion

		#region FaqDialog
		public static void ShowFaqWindow()
		{
			// Reads version.txt again rather than using the cached CurrentVersion.
			var faqWindow = new FaqWindow(LoadCurrentVersion());
			faqWindow.Show();
		}

		#endregion

		#region Загрузка последней версии

		private static bool IsCopyUpdateFile()
		{
			var fileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
			// If the process file carries the "New" prefix, e.g. "NewMelnoDex.exe", it is copied
			// over "MelnoDex.exe" in the base folder (Substring(3) drops the prefix). That copy is
			// started and this instance shuts down, returning true so CheckAsync stops.
			if (fileName != null && fileName.StartsWith("New"))
			{
				var saveFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName.Substring(3));
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName), saveFileName, true);
				Process.Start(saveFileName);

				CoreApplication.CatchExceptions = false;
				Application.Current.Shutdown();
				return true;
			}

			return false;
		}

		#endregion

		#region Информация о текущей версии

		/// <summary>
		/// Загрузка последней сохраненной версии
		/// </summary>
		private static VersionInfo LoadCurrentVersion()
		{
			// Reads three lines from version.txt in the base folder: the application, FAQ and core
			// versions. With no file, all three stay null, so any non-null version the server
			// returns differs from them.
			var version = new VersionInfo();
			var versionFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.txt");
			if (File.Exists(versionFileName))
			{
				using (var reader = new StreamReader(versionFileName))
				{
					version.ApplicationVersion = reader.ReadLine();
					version.FaqVersion = reader.ReadLine();
					version.CoreVersion = reader.ReadLine();
				}
			}

			// Each update address is UpdatesUrl followed by AppName and a file name, e.g. with
			// AppName "MelnoDex" the FAQ comes from UpdatesUrl + "MelnoDex/faq.xml".
			var appUrl = UpdatesUrl + AppName;
			version.ApplicationUri = new Uri(string.Format(@"{0}/{1}", appUrl, UpdaterFileName));
			version.FaqUri = new Uri(string.Format(@"{0}/faq.xml", appUrl));
			version.VersionUri = new Uri(string.Format(@"{0}/version.txt", appUrl));
			version.UpdatesUri = new Uri(string.Format(@"{0}/{1}", appUrl, UpdatesInfoFileName));
			return version;
		}

		private static void SaveCurrentVersion(VersionInfo current)
		{
			// Overwrites version.txt in the same three-line order that LoadCurrentVersion reads.
			using (var writer = new StreamWriter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "version.txt")))
			{
				writer.WriteLine(current.ApplicationVersion);
				writer.WriteLine(current.FaqVersion);
				writer.WriteLine(current.CoreVersion);
			}
		}

		#endregion

		public static void RemoveUpdater(object state)
		{
			// After a fixed ten-second delay, if WaitForCloseUpdater.exe exists in the working
			// folder, this polls every 100 ms until no process of that name runs, waits another
			// 100 ms, then deletes the file.
			Thread.Sleep(10000);
			if (File.Exists("WaitForCloseUpdater.exe"))
			{
				while (Process.GetProcessesByName("WaitForCloseUpdater").Length > 0)
					Thread.Sleep(100);
				Thread.Sleep(100);
				File.Delete("WaitForCloseUpdater.exe");
			}
		}

		#region Свойства

		public bool NeedToDownloadApplication => CurrentVersion.ApplicationVersion != NewVersion.ApplicationVersion;

		/// <summary>
		/// Always false, so core versions never trigger a download here; only application and FAQ
		/// versions count.
		/// </summary>
		public bool NeedToDownloadCore => false;

		public bool NeedToDownloadFaq => CurrentVersion.FaqVersion != NewVersion.FaqVersion;
		public VersionInfo NewVersion { get; set; }

		/// <summary>
		/// Окно визуализируют процесс загрузки файла
		/// </summary>
		private static UpdateDownloaderWindow downloaderWindow;

		#endregion
		/// <summary>
		/// Загрузка обновления
		/// </summary>
		public bool ProcessUpdate()
		{
			// Returns false when the version query is already running or failed all its tries.
			// Otherwise it returns true, whether or not anything was downloaded or the user
			// accepted the update.
			if (!Check()) return false;

			// если есть новая версия вопросов-ответов, загружаем их
			if (NeedToDownloadFaq)
			{
				// The FAQ is fetched without asking the user, before any application update is
				// offered.
				DownloadFaq();
				PopupManager.ShowInfoPopup(Resources.MessageBoxUpdateApplicationCaption, Resources.MessageBoxFaqUpdatedMessage);
			}

			// если есть загрузка новой версии
			if (NeedToDownloadApplication || NeedToDownloadCore)
			{
				// обновляем информация об изменениях в новых версиях
				DownloadFile(CurrentVersion.UpdatesUri, Utils.GetFullSettingsPath(UpdatesInfoFileName));
				// The change notes are downloaded to the settings folder first, so an open About
				// window can show them before the user decides.
				if (AboutWindow.CurrentAboutWindow != null
					&& AboutWindow.CurrentAboutWindow.IsVisible)
				{
					AboutWindow.CurrentAboutWindow.ReloadChangesInformation();
				}

				if (Utils.AskQuestion(Resources.MessageBoxUpdateApplicationCaption,
						string.Format(Resources.MessageBoxUpdateApplicationQuestion, CurrentVersion.ApplicationVersion, NewVersion.ApplicationVersion)))
					DownloadApplication();
			}

			return true;
		}

		public bool Check()
		{
			if (downloading)
				return false;

			downloading = true;

			try
			{
				// Lets the operating system choose the TLS version for the request.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

				using (var webClient = new System.Net.WebClient())
				{
					var connectTry = 0;
					while (connectTry++ < MaxConnectTries)
					{
						try
						{
							// The server's version.txt uses the same three-line layout as the
							// local file. A WebException is logged and the next try starts at
							// once; any other exception leaves Check through the finally block.
							using (var sr = new StreamReader(webClient.OpenRead(CurrentVersion.VersionUri)))
							{
								NewVersion.ApplicationVersion = sr.ReadLine();
								NewVersion.FaqVersion = sr.ReadLine();
								NewVersion.CoreVersion = sr.ReadLine();
								return true;
							}
						}
						catch (System.Net.WebException e)
						{
							LogFile.Default.WriteException(e, "Check for updates.");
						}
					}
				}
			}
			finally
			{
				// Runs on success, failure and exception alike, so a later Check is not locked
				// out.
				downloading = false;
			}

			return false;
		}

		#region Methods

		public bool DownloadFaq()
		{
			// Overwrites faq.xml in the settings folder and reloads the FAQ list. The new FAQ
			// version is recorded in memory only; version.txt is written only by
			// SaveCurrentVersion.
			var versionFileName = Utils.GetFullSettingsPath(Faq.FaqSettingsFileName);
			var result = DownloadFile(CurrentVersion.FaqUri, versionFileName);
			Faq.ReLoadSettings();

			//Обновляем информацию о текущей версии
			if (result)
				CurrentVersion.FaqVersion = NewVersion.FaqVersion;

			return result;
		}

		public bool DownloadApplication()
		{
			// The updater is saved as "$update.exe" in the base folder, then run and awaited. A
			// cancelled or failed download returns false before anything is started.
			var tempFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "$" + UpdaterFileName);
			if (!DownloadFile(CurrentVersion.ApplicationUri, tempFileName))
				return false;

			var process = Process.Start(tempFileName);

			if (process == null)
				throw new FileNotFoundException("The downloaded updater.exe file is not found", tempFileName);
			process.WaitForExit();

			// SaveCurrentVersion writes NewVersion, so all three server versions are stored, FAQ
			// and core included.
			CurrentVersion.ApplicationVersion = NewVersion.ApplicationVersion;
			SaveCurrentVersion(NewVersion);

			if (BeforeApplicationShutdown != null)
				BeforeApplicationShutdown(this, new EventArgs());

			// Shutdown goes through CoreApplication's dispatcher because this can run on the
			// background check thread started by CheckForUpdate.
			CoreApplication.CurrentDispatcher.Invoke(new ShutdownApplicationDelegate(Application.Current.Shutdown),
				DispatcherPriority.Normal);
			return true;
		}

		#endregion

		private static bool DownloadFile(Uri address, string fileName)
		{
			// Returns false once the dispatcher has shut down. When called from another thread, it
			// re-invokes itself synchronously on the dispatcher thread and returns that call's
			// result.
			if (CoreApplication.CurrentDispatcher.HasShutdownFinished) return false;
			if (!CoreApplication.CurrentDispatcher.CheckAccess())
				return (bool)CoreApplication.CurrentDispatcher.Invoke(new DownloadFileDelegate(DownloadFile), new object[] { address, fileName });

			// One window, created on the dispatcher thread and kept in downloaderWindow, serves
			// every download; it hides instead of closing, so it can be shown again.
			var downloader = new HttpDownloader(address, fileName);
			// Диалоговое окно необходимо создавать в основном потоке, 
			// иначе доступ к элементам интерфейса будет нарушен
			var dialog = downloaderWindow ?? (downloaderWindow = new UpdateDownloaderWindow());
			// The title is built from the target file name without its extension, e.g. "faq" for
			// faq.xml.
			dialog.Title = string.Format(System.Globalization.CultureInfo.CurrentUICulture,
				Resources.DownloadWindowCaption, Path.GetFileNameWithoutExtension(fileName));
			try
			{
				// Any failure while attaching the owner is logged, and the download goes on
				// without it.
				if (dialog != Application.Current.MainWindow && dialog.Owner != Application.Current.MainWindow)
					dialog.Owner = Application.Current.MainWindow;
			}
			catch (Exception e)
			{
				LogFile.Default.WriteException(e, "Download Updates");
			}
			// Если в диалоге показывается подсчет процентов выполнения, то необходимо передать
			// его в диалоговое окно
			dialog.Initialize(downloader);
			// Initialize attaches the handlers before the download thread starts, so no progress
			// or finish event is missed; ShowDialog then blocks until the finish handler hides the
			// window.
			downloader.StartAsync();
			dialog.ShowDialog();
			// Waits further in case the window is still visible after ShowDialog returns.
			while (dialog.IsVisible)
			{
				Thread.Sleep(100);
			}

			// Проверка на пользовательский останов и наличие ошибок
			return !dialog.CancelDownload && !downloader.HasErrors;
		}
	}
}
