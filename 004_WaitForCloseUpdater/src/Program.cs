/*
 * Main picks a mode from its first argument. "-v" raises the version in version.txt and stages
 * "New"-prefixed copies of the app's exe, dll and config files. "-d" deletes those copies. With
 * any other argument, or none, it waits for TeoSchool to exit, lets FileReplacer swap the staged
 * copies over the old files, and then starts the app again.
 */
namespace WaitForCloseUpdater
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;

    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "-v")
            {
                var versionUpdater = new VersionUpdater();

                versionUpdater.IncreaseMainVersion();

                CreateFileDuplicates();

                return;
            }

            if (args.Length > 0 && args[0] == "-d")
            {
                DeleteFileDuplicates();

                return;
            }

            WaitForMainAppClosed();

            var fileReplacer = new FileReplacer();
            fileReplacer.TryReplaceAppFiles();

            Process.Start(FileReplacer.AppName);
        }

        private static void WaitForMainAppClosed()
        {
            string processName = Path.GetFileNameWithoutExtension(FileReplacer.AppName);

            // Polls every 100 ms by the name without extension ("TeoSchool") and loops for as long
            // as any such process is running.
            while (Process.GetProcessesByName(processName).Length > 0)
            {
                Thread.Sleep(100);
            }

            // Waits a further 100 ms after the last process is gone, before any file is deleted or
            // moved.
            Thread.Sleep(100);
        }

        #region Copy of FileReplacer
        private static void CreateFileDuplicates()
        {
            // Old copies must be cleared first, because File.Copy without overwrite throws if a
            // "New" file already exists.
            DeleteFileDuplicates();

            var files = FileReplacer.GetUpdatedFiles();

            foreach (var file in files)
            {
                string duplicatedFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "New" + Path.GetFileName(file));

                File.Copy(file, duplicatedFileName);
            }
        }

        private static void DeleteFileDuplicates()
        {
            var filePaths = FileReplacer.GetUpdatedFiles()
                .Select(filePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "New" + Path.GetFileName(filePath)));

            foreach (string filePath in filePaths)
            {
                File.Delete(filePath);
            }
        } 
        #endregion
    }
}
