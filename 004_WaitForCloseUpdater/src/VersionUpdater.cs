/*
 * Raises the number after the first dot in the first line of version.txt in the current directory,
 * logs the change, and writes every line back.
 */
namespace WaitForCloseUpdater
{
    using System;
    using System.Globalization;
    using System.IO;

    internal class VersionUpdater
    {
        public void IncreaseMainVersion()
        {
            // Getting the version text
            var versionFileInfo = new FileInfo("version.txt");

            if (!versionFileInfo.Exists)
            {
                throw new FileNotFoundException("Version file is not found.", versionFileInfo.FullName);
            }

            // If the file is empty, lines has no elements and lines[0] below throws
            // IndexOutOfRangeException.
            string[] lines = File.ReadAllLines(versionFileInfo.FullName);

            // Changing the version and making the update occur
            string newVersion = this.IncreaseVersion(lines[0]);

            this.LogChange(lines[0], newVersion);

            lines[0] = newVersion;

            File.WriteAllLines(versionFileInfo.FullName, lines);
        }

        private void LogChange(string oldVersion, string newVersion)
        {
            Console.WriteLine("Version was upgraded from " + oldVersion + " to " + newVersion + ".");
        }

        private string IncreaseVersion(string version)
        {
            // Example: "3.7" becomes "3.8". "1.2.5" becomes "1.3", because every part after the
            // second is dropped. A version with no dot throws, and so does a non-numeric second
            // part.
            string[] versionNumbers = version.Split('.');

            // Edit version code: Second number
            int versionCode = Convert.ToInt32(versionNumbers[1], CultureInfo.InvariantCulture);
            versionCode++;

            return string.Format("{0}.{1}", versionNumbers[0], versionCode);
        }
    }
}
