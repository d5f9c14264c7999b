/*
 * Works out which files under a solution folder to upload to an FTP server, and which of them
 * changed since the last upload. Create reads PublishFiles.txt from the application folder:
 * prefixed lines set the solution root and the FTP servers, and the other lines are kept as file
 * lines. Parse expands those lines into Files, drops the ones marked to ignore, loads the
 * per-server history and sums the sizes. IsFileNew compares a file with its PrevFileInfo record
 * and updates it, and SavePrevFiles writes the history back, so Parse must run before either.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using MelnoDex.Common;

namespace NetPublisher
{
	/// <summary>
	/// One history record per file path: size, last write time and, for text files, a hash of the
	/// content.
	/// </summary>
	public class PrevFileInfo
	{
		public string FilePath { get; set; }
		public DateTime LastWriteTime { get; set; }
		public long Length { get; set; }
		public int? HashCode { get; set; }
		/// <summary>
		/// Text files of this many bytes or more are not hashed here, so HashCode stays null for
		/// them and for every non-text file.
		/// </summary>
		private const int MaxHashLength = 2000000;

		public PrevFileInfo()
		{
		}

		public PrevFileInfo(FileInfo fileInfo)
		{
			FilePath = fileInfo.FullName;
			LastWriteTime = fileInfo.LastWriteTime;
			Length = fileInfo.Length;
			if (fileInfo.Length < MaxHashLength && IsTextFile(fileInfo.Extension))
			{
				using (StreamReader rd = fileInfo.OpenText())
				{
					HashCode = rd.ReadToEnd().GetHashCode();
				}
			}
		}

		public bool IsNewer(FileInfo fileInfo)
		{
			// An unchanged size and write time count as unchanged without reading the file.
			if (Length == fileInfo.Length && LastWriteTime == fileInfo.LastWriteTime) return false;
			// Same size but a new time: a text file is re-read and compared by hash. A 120-byte
			// .txt saved again with the same text reports false. A missing stored hash counts as
			// changed, and the new hash is kept either way.
			if (Length == fileInfo.Length && IsTextFile(fileInfo.Extension))
			{
				using (StreamReader rd = fileInfo.OpenText())
				{
					int hash = rd.ReadToEnd().GetHashCode();
					bool ret = hash != HashCode || HashCode == null;
					HashCode = hash;
					return ret;
				}
			}
			// Any size change, or a new time on a non-text file, counts as changed.
			return true;
		}

		private bool IsTextFile(string extension)
		{
			switch (extension.ToUpperInvariant())
			{
				case ".TXT":
				case ".HTM":
				case ".HTML":
				case ".JS":
				case ".CS":
				case ".CONFIG":
				case ".XML":
					return true;

				default:
					return false;
			}
		}
	}

	internal class PublishFileParser
	{
		private readonly List<string> _lines = new List<string>();
		private readonly List<FtpConnectionString> _ftpServers = new List<FtpConnectionString>();
		private readonly List<FileInfo> _files = new List<FileInfo>();
		private readonly HashSet<string> _ignoreFiles = new HashSet<string>();

		private Dictionary<string, PrevFileInfo> _prevFiles;
		private const string SolutionPathPrefix = "@SolutionPath=";
		private const string FtpServerPrefix = "@FtpServer=";

		private PublishFileParser()
		{
			DirectoryInfo parent = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
			SolutionFolder = parent != null ? parent.FullName : AppDomain.CurrentDomain.BaseDirectory;
		}

		public string SolutionFolder { get; set; }

		public List<FtpConnectionString> FtpServers
		{
			get { return _ftpServers; }
		}

		public bool DoQuickScan { get; set; }

		public bool IgnoreCsFiles { get; set; }

		public List<FileInfo> Files
		{
			get { return _files; }
		}

		public long TotalFilesLength { get; set; }

		public const string PublishConfigFile = "PublishFiles.txt";

		public static PublishFileParser Create()
		{
			// IgnoreCsFiles is on for every parser made here, so pattern lines skip .cs files.
			PublishFileParser parser = new PublishFileParser() { IgnoreCsFiles = true };
			using (var sr = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PublishConfigFile)))
			{
				while (!sr.EndOfStream)
				{
					parser.AddParserLine(sr.ReadLine());
				}
			}
			return parser;
		}

		private void AddParserLine(string line)
		{
			if (string.IsNullOrWhiteSpace(line)) return;
			// The path after the prefix is relative to the application folder, e.g.
			// "@SolutionPath=.." gives its parent; a later @SolutionPath line overrides an earlier
			// one.
			if (line.StartsWith(SolutionPathPrefix, StringComparison.InvariantCultureIgnoreCase)) SolutionFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, line.Substring(SolutionPathPrefix.Length)));
			else if (line.StartsWith(FtpServerPrefix, StringComparison.InvariantCultureIgnoreCase)) FtpServers.Add(new FtpConnectionString(line));
			else _lines.Add(line);
		}

		public void Parse(bool quick, int ftpServerIndex)
		{
			DoQuickScan = quick;
			_files.Clear();
			_ignoreFiles.Clear();
			foreach (string line in _lines)
			{
				try
				{
					// Only InvalidOperationException, thrown for a bad pattern directory, is put
					// to the user; Yes goes on with the next line, and other exceptions leave
					// Parse.
					ParseFileLine(line);
				}
				catch (InvalidOperationException ex)
				{
					if (MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.MessageBoxErrorInvalidLine, line, ex.ToStringWithInnerException()), Properties.Resources.MessageBoxErrorCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
					{
						// could be that we get into a messagebox loop here...
						// try forcefully to exit out of it
						App.Current.Dispatcher.InvokeShutdown();
						return;
					}
				}
			}
			// When CheckPath parsed again, that inner call already did the remaining steps, so
			// this call stops here.
			if (CheckPath(quick, ftpServerIndex)) return;

			LoadPrevFiles(ftpServerIndex);
			// Runs after all lines are expanded, so a "^" line removes matching files wherever it
			// sits in the config.
			RemoveIgnoredFiles();
			TotalFilesLength = Files.Sum(f => f.Length);
		}

		private bool CheckPath(bool quick, int ftpServerIndex)
		{
			if (Files.Count != 0) return false;

			// When nothing matched, offers to open the config in Notepad; answering No lets Parse
			// go on with an empty list and a total of 0.
			if (MessageBox.Show(Properties.Resources.SetupPublishFilesTxt, Properties.Resources.SetupPublishFilesTxtCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				Process process = Process.Start("notepad.exe", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PublishConfigFile));
				if (process != null) process.WaitForExit();
				Parse(quick, ftpServerIndex);
				return true;
			}
			return false;
		}

		private void RemoveIgnoredFiles()
		{
			_files.RemoveAll(file => _ignoreFiles.Contains(file.FullName));
		}

		private void ParseFileLine(string line)
		{
			if (string.IsNullOrWhiteSpace(line)) return;
			// A leading "#" marks a line the quick scan skips; a full scan strips it and uses the
			// line like any other.
			if (DoQuickScan && line.StartsWith("#")) return;

			line = line.TrimStart('#');
			if (line.IndexOf('*') == -1)
				AddFile(line);
			else
				AddFilePattern(line);
		}

		private void AddFilePattern(string line)
		{
			// Patterns search subfolders unless the line starts with "!".
			bool recursive = line.StartsWith("@") || !line.StartsWith("!");
			// "^" counts only as the first character: "^!bin\*.pdb" marks every .pdb under bin and
			// its subfolders as ignored, while "!^bin\*.pdb" adds the .pdb files directly in bin.
			// A leading "@" forces a recursive search even if "!" follows.
			bool ignore = line.StartsWith("^");

			string filePath = Path.Combine(SolutionFolder, line.TrimStart('@', '^', '!'));
			string dir = Path.GetDirectoryName(filePath);
			if (dir == null) throw new InvalidOperationException("The directory is invalid - " + line);

			DirectoryInfo parentDir = new DirectoryInfo(dir);
			if (!parentDir.Exists) throw new InvalidOperationException("The directory is invalid - " + line);

			// The last path segment is the search pattern; with root C:\sln, "obj\*.pdb" searches
			// C:\sln\obj for "*.pdb".
			var files = parentDir.GetFiles(filePath.Substring(dir.Length + 1), recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
			foreach (FileInfo file in files)
			{
				if (file.FullName.Contains(".svn\\") || file.FullName.Contains("_svn\\")) continue;
				if (IgnoreCsFiles && file.Extension.ToUpperInvariant() == ".CS") continue;

				AddFileNoCheck(file, ignore);
			}
		}

		private void AddFile(string line)
		{
			bool ignore = line.StartsWith("^");
			string filePath = Path.Combine(SolutionFolder, line.TrimStart('^'));

			FileInfo file = new FileInfo(filePath);
			// A missing single file is only logged and skipped, while a missing pattern directory
			// raises an error the user is asked about.
			if (!file.Exists)
				LogFile.Default.Write("File not found - " + filePath);
			else
				AddFileNoCheck(file, ignore);
		}

		private void AddFileNoCheck(FileInfo fileInfo, bool ignore)
		{
			if (ignore)
			{
				if (!_ignoreFiles.Contains(fileInfo.FullName))
					_ignoreFiles.Add(fileInfo.FullName);
			}
			else
				_files.Add(fileInfo);
		}

		private void LoadPrevFiles(int ftpServerIndex)
		{
			// Each server index has its own history: index 0 uses prevfiles.xml, index 2 uses
			// prevfiles2.xml.
			string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(CultureInfo.InvariantCulture, "prevfiles{0}.xml", ftpServerIndex == 0 ? string.Empty : ftpServerIndex.ToString(CultureInfo.InvariantCulture)));

			var serializer = new XmlSerializer(typeof(List<PrevFileInfo>));
			// Backups are tried newest first. A file that fails to deserialize yields null and the
			// next one is tried, while a missing file yields an empty dictionary and ends the
			// chain like a successful load.
			_prevFiles = TryLoadPrevFiles(filePath, serializer)
				?? TryLoadPrevFiles(filePath + ".bak", serializer)
				?? TryLoadPrevFiles(filePath + ".bak1", serializer)
				?? TryLoadPrevFiles(filePath + ".bak2", serializer)
				?? TryLoadPrevFiles(filePath + ".bak3", serializer)
				?? TryLoadPrevFiles(filePath + ".bak4", serializer)
				?? TryLoadPrevFiles(filePath + ".bak5", serializer);
		}

		private static Dictionary<string, PrevFileInfo> TryLoadPrevFiles(string filePath, XmlSerializer serializer)
		{
			if (!File.Exists(filePath)) return new Dictionary<string, PrevFileInfo>();
			try
			{
				using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					List<PrevFileInfo> infos = (List<PrevFileInfo>)serializer.Deserialize(stream);
					// Duplicate FilePath entries make ToDictionary throw ArgumentException, which
					// is not caught here.
					return infos.ToDictionary(f => f.FilePath, f => f);
				}
			}
			catch (InvalidOperationException)
			{
				return null;
			}
			catch (System.Xml.XmlException)
			{
				return null;
			}
		}

		public void SavePrevFiles(int ftpServerIndex)
		{
			string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(CultureInfo.InvariantCulture, "prevfiles{0}.xml", ftpServerIndex == 0 ? string.Empty : ftpServerIndex.ToString(CultureInfo.InvariantCulture)));

			if (File.Exists(filePath))
			{
				// Copies run from oldest to newest so each backup is moved on before its source is
				// overwritten; the old .bak5 is lost, and .bak1 follows .bak.
				if (File.Exists(filePath + ".bak4")) File.Copy(filePath + ".bak4", filePath + ".bak5", true);
				if (File.Exists(filePath + ".bak3")) File.Copy(filePath + ".bak3", filePath + ".bak4", true);
				if (File.Exists(filePath + ".bak2")) File.Copy(filePath + ".bak2", filePath + ".bak3", true);
				if (File.Exists(filePath + ".bak1")) File.Copy(filePath + ".bak1", filePath + ".bak2", true);
				if (File.Exists(filePath + ".bak")) File.Copy(filePath + ".bak", filePath + ".bak1", true);
				File.Copy(filePath, filePath + ".bak", true);
			}

			var serializer = new XmlSerializer(typeof(List<PrevFileInfo>));

			using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
			{
				// FileMode.Create truncates the existing file; the saved records include every
				// entry IsFileNew added or updated.
				serializer.Serialize(stream, _prevFiles.Values.ToList());
			}
		}

		public bool IsFileNew(FileInfo file)
		{
			// A path not yet in the history counts as new and is recorded with its current size,
			// time and hash.
			if (!_prevFiles.ContainsKey(file.FullName))
			{
				_prevFiles.Add(file.FullName, new PrevFileInfo(file));
				return true;
			}
			PrevFileInfo info = _prevFiles[file.FullName];
			bool isNewer = info.IsNewer(file);
			// Size and time are stored after the comparison, so the next call compares against
			// this state; the hash changes only when IsNewer reads the file.
			info.Length = file.Length;
			info.LastWriteTime = file.LastWriteTime;
			return isNewer;
		}
	}
}
