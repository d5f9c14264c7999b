/*
 * Uploads a parsed file list to each selected FTP server on a thread-pool thread, rebuilding each
 * file's folder path below the solution folder on the server. Publish queues PublishAsync, which
 * runs PublishTo per server and raises PublishFinished in a finally; PublishTo parses, logs in,
 * then UploadFiles walks the files while ChangeCurrentDirectory keeps the remote directory in
 * step. Progress passes through OnPublishProcess into CurrentPath and CurrentProgressPercents,
 * which other threads read under a shared lock. Stop and Paused are plain flags checked between
 * files, and failures are settled through message boxes shown from the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using NetPublisher.Properties;

namespace NetPublisher
{
    internal class AutoPublisher
    {
        private readonly PublishFileParser _fileParser = PublishFileParser.Create();
        /// <summary>
        /// Static, so one lock guards path and progress for every instance; the worker thread
        /// writes both while another thread reads them.
        /// </summary>
        private static readonly object CurrentPathLockObject = new object();
        public event EventHandler PublishFinished;

        public event EventHandler<ProcessDoneEventArgs> PublishProcess;
        /// <summary>
        /// Null until the first UploadFiles call, true from then on (also after it finishes), false
        /// after Stop; IsWorking maps null and false to false.
        /// </summary>
        private bool? _isWorking;
        private string _currentPath;
        private double _currentProgress;
        public Boolean IsWorking { get { return _isWorking == true; } }
        public Boolean Paused { get; set; }

        public PublishFileParser FileParser
        {
            get { return _fileParser; }
        }

        public String CurrentPath
        {
            get { lock (CurrentPathLockObject) return _currentPath; }
            private set { lock (CurrentPathLockObject) _currentPath = value; }
        }
        public Double CurrentProgressPercents
        {
            get { lock (CurrentPathLockObject) return _currentProgress; }
            private set { lock (CurrentPathLockObject) _currentProgress = value; }
        }

        public void Publish()
        {
            // Returns at once; PublishFinished and the per-file progress reports are raised on the
            // pool thread, not the caller's.
            ThreadPool.QueueUserWorkItem(PublishAsync);
        }

        public void Stop()
        {
            // Only sets a flag that UploadFiles reads before each file, so an upload already
            // running is not interrupted.
            _isWorking = false;
        }

        public void OnPublishFinished(EventArgs e)
        {
            if (PublishFinished != null)
                PublishFinished(this, e);
        }

        public void OnPublishProcess(ProcessDoneEventArgs e)
        {
            CurrentPath = e.FilePath;
            CurrentProgressPercents = e.Percents;
            if (PublishProcess != null)
                PublishProcess(this, e);
        }

        public bool QuickPublish { get; set; }

        /// <summary>
        /// The finally raises PublishFinished even when PublishTo throws.
        /// </summary>
        private void PublishAsync(object state)
        {
            try
            {
                foreach (var ftpServer in FileParser.FtpServers)
                {
                    PublishTo(state, ftpServer);
                }
            }
            finally
            {
                OnPublishFinished(new EventArgs());
            }
        }
        private void PublishTo(object state, FtpConnectionString ftpServer )
        {
            // On Yes the settings file has already been edited, because the prompt waits for
            // Notepad to close; a new copy of the application is then launched, this one is shut
            // down, and PublishTo returns.
            if (!ftpServer.IsValid && AskToUpdateFtpSettings())
            {
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
                return;
            }
            // The validity prompt above comes first, so an invalid entry asks even when it is not
            // selected.
            if (!ftpServer.IsSelected) return;
            // Parsing is repeated per selected server with that server's index in FtpServers and
            // the QuickPublish flag; SavePrevFiles below gets the same index.
            FileParser.Parse(QuickPublish, FileParser.FtpServers.IndexOf(ftpServer));
            using (var ftpClient = new FtpClient(ftpServer.Server, ftpServer.UserName, ftpServer.Password))
            {
                if (ftpServer.Port.HasValue)
                    ftpClient.Port = ftpServer.Port.Value;

                try
                {
                    ftpClient.Login();
                    if (!String.IsNullOrWhiteSpace(ftpServer.Path))
                        ftpClient.ChangeDir(ftpServer.Path);
                }
                catch (SocketException ex)
                {
                    // On Yes the publish restarts from the first server by calling PublishAsync
                    // again on this same thread, and this call returns.
                    if (AskToUpdateFtpSettings(ex.ToStringWithInnerException()))
                    {
                        PublishAsync(state);
                        return;
                    }
                }
                catch (FtpClient.FtpException ex)
                {
                    if (AskToUpdateFtpSettings(ex.ToStringWithInnerException()))
                    {
                        PublishAsync(state);
                        return;
                    }
                }

                UploadFiles(FileParser, ftpClient);
                // Also runs when UploadFiles returned early through Stop or a Cancel answer, but
                // not when it threw.
                FileParser.SavePrevFiles(FileParser.FtpServers.IndexOf(ftpServer));
            }
        }
        private void UploadFiles(PublishFileParser fileParser, FtpClient ftpClient)
        {
            _isWorking = true;
            long totalLength = 0;
            // Each upload event adds its Progress to the byte total shared with the loop below,
            // and the percentage is that total over TotalFilesLength, e.g. 250 of 1000 gives 25.
            // The path is cut relative to SolutionFolder, e.g. C:\Sol\a\f.txt with C:\Sol gives
            // \a\f.txt.
            ftpClient.FileUploadingProcess += (sender, args) => OnPublishProcess(new ProcessDoneEventArgs(
                ((Double) (totalLength += args.Progress)) / fileParser.TotalFilesLength * 100,
                args.FilePath.Substring(fileParser.SolutionFolder.Length)));

            var lastDirecories = new List<String>();
            String lastDirectory = null;
            foreach (var file in fileParser.Files)
            {
                if (_isWorking == false) return;
                // Busy-waits in 100 ms steps; Stop is not checked here, so a paused publish stays
                // put until Paused is cleared.
                while (Paused)
                {
                    Thread.Sleep(100);
                }
                try
                {
                    // OnlyNew is read for every file, so toggling it mid-publish changes how the
                    // remaining files are treated.
                    if (Settings.Default.OnlyNew && !fileParser.IsFileNew(file))
                    {
                        // A skipped file still advances the total as if uploaded; e.g. with
                        // TotalFilesLength 1000, skipping a 300-byte first file reports 30.
                        totalLength += file.Length;
                        continue;
                    }

                    lastDirectory = ChangeCurrentDirectory(fileParser, ftpClient, lastDirectory, file, ref lastDirecories);

                    // False means the user chose Cancel; uploading to this server ends, while the
                    // finally still reports progress.
                    if (!UploadFile(ftpClient, file))
                        return;
                }
                finally
                {
                    // Runs for uploaded, skipped and cancelled files alike; a TotalFilesLength of
                    // 0 gives NaN or Infinity from the double division rather than an exception.
                    OnPublishProcess(new ProcessDoneEventArgs(
                                        ((Double)totalLength / fileParser.TotalFilesLength * 100),
                                        file.FullName.Substring(fileParser.SolutionFolder.Length)));
                }
            }
        }
        /// <summary>
        /// Keeps the FTP working directory equal to the server's base path plus the file's folders
        /// below SolutionFolder. E.g. going from a\b to c it sends .. twice and then enters c; a
        /// file in the same local folder as the previous one sends no commands.
        /// </summary>
        private static String ChangeCurrentDirectory(PublishFileParser fileParser, FtpClient ftpClient, String lastDirectory, FileInfo file, ref List<String> direcories)
        {
            if (lastDirectory == null || lastDirectory != Path.GetDirectoryName(file.FullName))
            {
                for (int i = 0; i < direcories.Count; i++)
                {
                    ftpClient.ChangeDir("..");
                }
                direcories = GetFileDirecories(fileParser, file.FullName);
                foreach (var dir in direcories)
                {
                    try
                    {
                        ftpClient.ChangeDir(dir);
                    }
                    catch (FtpClient.FtpException)
                    {
                        // A folder that cannot be entered is treated as missing, created and
                        // entered; a second failure propagates to UploadFiles.
                        ftpClient.MakeDir(dir);
                        ftpClient.ChangeDir(dir);
                    }
                }
                lastDirectory = file.DirectoryName;
            }
            return lastDirectory;
        }
        /// <summary>
        /// Returns false only on Cancel. Each FtpException first allows up to RetryCountPerFile
        /// automatic retries, each preceded by a new Login; with the default 5 that is six
        /// attempts. The counter is not reset, so after that every failure asks the user: Yes
        /// retries with Login, No ends the loop and returns true, skipping the file.
        /// </summary>
        private static bool UploadFile(FtpClient ftpClient, FileInfo file)
        {
            var msgRes = MessageBoxResult.No;
            var counter = 0;
            do
            {
                try
                {
                    if (msgRes == MessageBoxResult.Yes)
                        ftpClient.Login();

                    ftpClient.Upload(file.FullName);
                    break;
                }
                catch (FtpClient.FtpException)
                {
                    if (counter++ < Settings.Default.RetryCountPerFile)
                    {
                        msgRes = MessageBoxResult.Yes;
                        continue;
                    }
                    if (RetryConnection(file.FullName, out msgRes))
                        return false;
                }
            }
            while (msgRes == MessageBoxResult.Yes);
            return true;
        }
        private static bool RetryConnection(string file, out MessageBoxResult msgRes)
        {
            var res = MessageBox.Show(String.Format(
                Properties.Resources.MessageBoxErrorUploadFile,
                Path.GetFileName(file)),
                Properties.Resources.MessageBoxErrorCaption,
                MessageBoxButton.YesNoCancel,
                MessageBoxImage.Error);
            msgRes = res;
            return res == MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Walks Parent upward from the file's folder and inserts at the front, giving names
        /// outermost first; e.g. C:\Sol with C:\Sol\a\b\f.txt gives [a, b], and a file directly in
        /// C:\Sol gives an empty list.
        /// </summary>
        private static List<String> GetFileDirecories(PublishFileParser fileParser, String file)
        {
            var fileInfo = new FileInfo(file);
            var directories = new List<String>();

            for (var info = fileInfo.Directory; info != null && info.FullName != fileParser.SolutionFolder && info.FullName.Length > fileParser.SolutionFolder.Length; info = info.Parent)
            {
                directories.Insert(0, info.Name);
            }
            return directories;
        }

        private Boolean AskToUpdateFtpSettings(String message = null)
        {
            // Blocks the worker thread on the question, appending the error text when given; Yes
            // returns only after the settings editor closes.
            if (MessageBox.Show(Properties.Resources.SetupPublishFtpServer + (message == null ? null :("\r\nError:" + message)), Properties.Resources.SetupPublishFtpServerCaption, MessageBoxButton.YesNo, MessageBoxImage.Question)  == MessageBoxResult.Yes)
            {
                OpenFtpSettings();
                return true;
            }
            return false;
        }
        public void OpenFtpSettings()
        {
            // Opens PublishFiles.txt from the application folder in Notepad and waits for it to
            // exit; when Process.Start returns null it returns at once.
            var wait = Process.Start("notepad.exe", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PublishFiles.txt"));
            if (wait != null)
                wait.WaitForExit();
        }
    }
}
