/*
 * Writes messages to a file under the application folder or to the Windows Application event log,
 * and sends error reports to a Telegram chat. Every Write overload ends in Write(message, type),
 * which picks the target by LogType under one static lock. The file target reopens the file on
 * each call and puts a start banner before the first message of each instance. Default builds one
 * shared instance on first use, and the nested TextWriter lets text-writer APIs feed a log.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace MelnoDex.Common
{
	public class LogFile
	{
		private bool _append = true;
		private EventLog _eventLog;
		private static List<LogFile> _allLogs;
		private static LogFile _default;
		private bool _firstError = true;
		private LogType _logType = LogType.File;
		private TextWriter _textWriter;
		private bool _writeStackTrace = true;
		private string _fileName;
		private string _lastError;
		private string _name;

		public LogFile()
		{
		}

		public string FileName
		{
			get { return _fileName; }
			private set { _fileName = value; }
		}

		public string LastError
		{
			get { return _lastError; }
			private set { _lastError = value; }
		}

		public bool WriteStackTrace
		{
			get { return _writeStackTrace; }
			set { _writeStackTrace = value; }
		}

		public LogType LogType
		{
			get { return _logType; }
			set { _logType = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public bool Append
		{
			get { return _append; }
			set { _append = value; }
		}

		public bool WriteException(Exception ex)
		{
			return WriteException(ex, null);
		}

		public bool WriteException(Exception ex, string description)
		{
			return Write(PrepareExceptionMessage(ex, description), LogEntryType.Error);
		}

		public bool Write(string message)
		{
			return Write(message, LogEntryType.Information);
		}

		/// <summary>
		/// Static, so it serializes writes across all LogFile instances and also guards creation of
		/// Default.
		/// </summary>
		private static object _lockObj = new object();

		public bool Write(string message, LogEntryType type)
		{
			lock (_lockObj)
			{
				// LastError holds the latest message of any entry type, Information included.
				LastError = message;
				switch (_logType)
				{
					case LogType.File:
						return WriteToFile(message);
					case LogType.ApplicationEventLog:
						return WriteToApplicationEventLog(message, type);
					case LogType.None:
						return true;
					default:
						return false;
				}
			}
		}

		public static LogFile Default
		{
			get
			{
				// Checked again inside the lock so two threads racing here create only one default
				// log; SetDefaultLog itself takes no lock.
				if (_default == null)
				{
					lock (_lockObj)
					{
						if (_default == null)
						{
							string fileNameWithSuffix = string.Format(CultureInfo.InvariantCulture, "application.log", DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss"));
							SetDefaultLog(fileNameWithSuffix, true);
						}
					}
				}
				return _default;
			}
		}

		public static ICollection<LogFile> AllLogs
		{
			get { return _allLogs ?? (_allLogs = new List<LogFile>()); }
		}

		public static void SetDefaultLog(string fileName, bool append)
		{
			// Replaces any earlier default; the name is resolved against the application's base
			// directory.
			_default = new LogFile { FileName = GetLocalPath(fileName), Append = append };
		}

		private static string GetLocalPath(string addPath)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, addPath);
		}

		private string PrepareExceptionMessage(Exception ex, string description)
		{
			var sb = new StringBuilder();
			// The description, if any, follows the message on the same line after a tab, e.g.
			// "Message: Not found\tDescription: Send error". Each inner exception then gets one
			// line, outermost first, and only the outer exception's stack trace is written.
			sb.AppendFormat("[{0}] Exception of type {1} was thrown. \r\n Message: {2}", DateTime.Now, ex.GetType().Name, ex.Message);
			if (description != null) sb.AppendFormat("\tDescription: {0}\r\n", description);
			sb.AppendLine();
			for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
			{
				sb.AppendFormat("\tInner Exception of type {0} Message: {1}\r\n", inner.GetType().Name, inner.Message);
			}

			if (_writeStackTrace) sb.AppendFormat("\tStack Trace of Exception: \r\n{0}\r\n\r\n", ex.StackTrace);
			return sb.ToString();
		}

		private bool WriteToFile(string message)
		{
			// The file is opened and closed for every message, so no handle stays open between
			// writes; with Append false each write truncates it and only the latest message
			// remains.
			Directory.CreateDirectory(Path.GetDirectoryName(FileName));

			using (var sw = new StreamWriter(FileName, _append))
			{
				// _firstError is per instance, so the banner appears once per LogFile object, not
				// once per file.
				if (_firstError)
				{
					sw.WriteLine("\r\n----------------------------------Start Log at {0}-----------------------------------\r\n", DateTime.Now);
					_firstError = false;
				}
				sw.WriteLine(message);
            }
			return true;
		}

		private bool WriteToApplicationEventLog(string message, LogEntryType type)
		{
			// Created once and reused; the source is taken from Name at the first event-log write,
			// so later changes to Name do not apply.
			if (_eventLog == null)
				_eventLog = new EventLog("Application") { Source = Name ?? AppDomain.CurrentDomain.FriendlyName };
			// The cast passes LogEntryType's numeric value straight through, so its members must
			// match EventLogEntryType's values.
			_eventLog.WriteEntry(message, (EventLogEntryType)type);
			return true;
		}

		/// <summary>
		/// The user the error reports come from ("e-mail|congregation"), set by the application.
		/// </summary>
		public static string CurrentUser { get; set; }

		/// <summary>
		/// Sends the report to the developers without waiting for it.
		/// </summary>
		public void WriteErrorToTelegram(Exception ex, string description)
		{
			SendTelegramErrorAsync(ex, description);
		}

		/// <summary>
		/// Sends the description, the user and the exception as a Telegram bot message to the chat
		/// named in the application's config file (TelegramApiUrl, TelegramBotToken,
		/// TelegramChatId). The task never faults: a failed send is written to the default log.
		/// </summary>
		public static Task SendTelegramErrorAsync(Exception ex, string description)
		{
			var settings = ConfigurationManager.AppSettings;
			// Telegram takes at most 4096 characters in one message.
			var text = StringUtils.TruncateText(string.Format("{0}\r\nUser: {1}\r\n{2}", description, CurrentUser, ex), 4000);
			var address = string.Format("{0}/bot{1}/sendMessage", settings["TelegramApiUrl"] ?? "https://api.telegram.org", settings["TelegramBotToken"]);
			// The send runs on the thread pool, so a caller may wait for it on the UI thread.
			return Task.Run(() =>
			{
				try
				{
					using (var client = new WebClient())
					{
						client.UploadValues(address, new NameValueCollection { { "chat_id", settings["TelegramChatId"] }, { "text", text } });
					}
				}
				catch (Exception e)
				{
					Default.WriteException(e, "Send error to Telegram");
				}
			});
		}

		public TextWriter DefaultTextWriter
		{
			// Created on first read and kept, so every caller shares one writer bound to this log.
			get { return _textWriter ?? (_textWriter = new LogFileTextWriter(this)); }
		}

		public class LogFileTextWriter : TextWriter
		{
			private LogFile _log;

			public LogFileTextWriter(LogFile parent)
			{
				if (parent == null) throw new ArgumentNullException("parent");
				ParentLogFile = parent;
			}

			public LogFile ParentLogFile
			{
				get { return _log; }
				set { _log = value; }
			}

			public override Encoding Encoding
			{
				// Only reported to callers; the parent writes its file through its own
				// StreamWriter, which does not use this value.
				get { return Encoding.Default; }
			}

			public override void Write(string value)
			{
				// Only this overload is overridden; each non-null string becomes one Information
				// entry on the parent log.
				if (value == null) return;
				ParentLogFile.Write(value);
			}
		}
	}
}
