namespace WaitForCloseUpdater
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    internal class FileReplacer
    {
        internal const string AppName = "TeoSchool.exe";
        private static readonly List<string> FileExceptions = new List<string> { "teoschool.vshost.exe", "update.exe", "netpublisher.exe", "teoschool.vshost.exe.config", "waitforcloseupdater.exe", "waitforcloseupdater.exe.config" };
        private static readonly string[] FileNames = new string[] { "TeoSchool.exe", "MelnoDex.dll", "ICSharpCode.SharpZipLib.dll", "PriroTra.dll", "Newtonsoft.Json.dll", "TeoSchool.exe.config" };
        
        /// <summary>
        /// Change the old main application files with the new ones.
        /// </summary>
        public void TryReplaceAppFiles()
        {
            // Any failure is only written to the console, so the caller goes on to restart the
            // application even after a partial replace.
            try
            {
                ReplaceAppFiles();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Replace old files with the new ones.
        /// </summary>
        private static void ReplaceAppFiles()
        {
            // Only the leading "New" is stripped, so "NewTeoSchool.exe" replaces "TeoSchool.exe";
            // any file in the base directory whose name starts with "New" is treated as a staged
            // copy.
            foreach (string filePath in Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, "New*.*"))
            {
                string fileName = Path.GetFileName(filePath);

                // Remove "New"
                string fileNameForReplacing = fileName.Substring("New".Length);

                // Newtonsoft.Json.dll (itself matching "New*") is not replaced here and its staged copy stays;
                // it has to be updated by user.
                if (fileName.ToUpperInvariant() == "NEWTONSOFT.JSON.DLL" || fileNameForReplacing.ToUpperInvariant() == "NEWTONSOFT.JSON.DLL")
                {
                    continue;
                }

                ReplaceWithNew(fileNameForReplacing);
            }

            // Deleting the exe files
            File.Delete("update.exe");
            // File.Delete does not throw when the file is missing, so these run even when no
            // updater is present.
            File.Delete("$update.exe");
            File.Delete("miniupdate.exe");
        }

        /// <summary>
        /// Replace the old file with a new one.
        /// </summary>
        /// <param name="fileName">The old file name, without "New".</param>
        private static void ReplaceWithNew(string fileName)
        {
            // Relative names resolve against the working directory, not the base directory
            // enumerated above, so both must be the same folder.
            if (!File.Exists("New" + fileName))
            {
                return;
            }

            // File.Move throws if the target exists, so the old file must be deleted first.
            File.Delete(fileName);
            File.Move("New" + fileName, fileName);
        }

        public static List<string> GetUpdatedFiles()
        {
            // Union also removes duplicate paths; the exception list is compared in lower case, so
            // it must stay lower case.
            return Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, "*.exe")
                .Union(Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                .Union(Directory.EnumerateFiles(AppDomain.CurrentDomain.BaseDirectory, "*.config"))
                .Where(@file => !FileExceptions.Contains(Path.GetFileName(@file).ToLowerInvariant()))
                .ToList();
        }
    }
}
