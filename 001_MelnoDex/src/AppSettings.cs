/*
 * Saves and loads settings subclasses as XML files, with the full path coming from
 * Utils.GetFullSettingsPath and one XmlSerializer cached per concrete type. A load returns a
 * default instance when the file is missing or empty. When the XML can't be parsed, the user is
 * offered the ".bak" copy or a reset to defaults. A save moves the current file to ".bak", writes
 * a temporary file and moves it into place. The static SaveLoadProcessing flag is set during every
 * load and save, and a Save made while it is set writes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

namespace MelnoDex
{
    public abstract class AppSettings
    {
        private const string ApplicationConfigFileName = "application.config";

        /// <summary>
        /// Keyed by runtime type, so each subclass gets its own serializer, built once on first use
        /// and then reused.
        /// </summary>
        private static readonly Dictionary<Type, XmlSerializer> Serializers = new Dictionary<Type, XmlSerializer>();

        public string FileName { get; set; }

        /// <summary>
        /// Deserialization runs property setters, and some of them call Save
        /// (PrinterSettings.SaveFolder does). This flag stops those setters from rewriting the file
        /// while it is being read.
        /// </summary>
        public static bool SaveLoadProcessing { get; set; }

        protected static T Load<T>() where T : AppSettings, new()
        {
            // The name is the type name plus ".config", so PrinterSettings reads
            // "PrinterSettings.config".
            return Load<T>(typeof (T).Name + ".config");
        }

        private static XmlSerializer GetSerializer(Type type)
        {
            if (!Serializers.ContainsKey(type))
            {
                Serializers.Add(type, new XmlSerializer(type));
            }

            return Serializers[type];
        }

        public static T LoadSettings<T>(Stream stream) where T : AppSettings, new()
        {
            return (T)GetSerializer(typeof(T)).Deserialize(stream);
        }

        public static T Load<T>(string fileName) where T : AppSettings, new()
        {
            SaveLoadProcessing = true;
            try
            {
                var fullFileName = Utils.GetFullSettingsPath(fileName ?? ApplicationConfigFileName);
                // A file that is absent or zero-length gives a new T with constructor defaults
                // instead of a deserialization error.
                if (!File.Exists(fullFileName) || new FileInfo(fullFileName).Length == 0)
                {
                    return new T();
                }

                return TryLoadSettings<T>(fullFileName);
            }
            finally
            {
                SaveLoadProcessing = false;
            }
        }

        private static T TryLoadSettings<T>(string filePath) where T : AppSettings, new()
        {
            try
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    return LoadSettings<T>(fs);
                }
            }
            catch (InvalidOperationException)
            {
                // XmlSerializer reports malformed XML as InvalidOperationException. If the user
                // declines every recovery offer, the original exception is rethrown.
                var result = TryRestoreErrorSettings<T>(filePath);
                if (result != null)
                    return result;

                throw;
            }
        }

        private static T TryRestoreErrorSettings<T>(string filePath) where T : AppSettings, new()
        {
            if (File.Exists(filePath + ".bak") && Utils.AskQuestion(Resources.MessageBoxConfigurationErrorCaption, Resources.MessageBox_SettingsError))
            {
                // The broken file is renamed before the backup takes its place. The reload goes
                // through Load again, so a broken backup leads to the same questions once more.
                RenameErrorSettingsFile(filePath);
                File.Move(filePath + ".bak", filePath);
                return Load<T>(Path.GetFileName(filePath));
            }
            // Reached when there is no backup or the first question was declined. Accepting here
            // keeps the broken file under its ".error." name and continues with defaults.
            if (Utils.AskQuestion(Resources.MessageBoxConfigurationErrorCaption, Resources.MessageBox_SettingsError))
            {
                RenameErrorSettingsFile(filePath);
                return new T();
            }
            return null;
        }

        private static void RenameErrorSettingsFile(string filePath)
        {
            File.Move(filePath, filePath + ".error." + DateTime.Now.ToString("yyyyMMdd-hh-mm-ss"));
        }

        protected static void Save<T>(T settings) where T : AppSettings, new()
        {
            Save(settings, typeof(T).Name + ".config");
        }

        public void Save()
        {
            // Uses the runtime type, so a subclass writes "<Subclass>.config".
            Save(this, GetType().Name + ".config");
        }

        protected static void Save(AppSettings settings, string fileName)
        {
            if (settings == null)
                return;

            if (SaveLoadProcessing)
                return;

            SaveLoadProcessing = true;
            try
            {
                var fullFileName = Utils.GetFullSettingsPath(fileName ?? ApplicationConfigFileName);
                if (File.Exists(fullFileName))
                {
                    // File.Move fails when the destination exists, so the old backup is deleted
                    // first.
                    File.Delete(fullFileName + ".bak");
                    File.Move(fullFileName, fullFileName + ".bak");
                }
                // If Serialize throws, the earlier content remains in ".bak" and no half-written
                // file is moved to the target path.
                var tempFileName = Path.GetTempFileName();
                using (var fs = new FileStream(tempFileName, FileMode.Create, FileAccess.Write))
                {
                    Save(settings , fs);
                }

                if (File.Exists(fullFileName))
                    File.Delete(fullFileName);

                File.Move(tempFileName, fullFileName);
            }
            finally
            {
                SaveLoadProcessing = false;
            }
        }
        protected static void Save(AppSettings settings, Stream fs)
        {
            if (settings == null) return;
            GetSerializer(settings.GetType()).Serialize(fs, settings);
        }

        public static void SaveFullBackup()
        {
            // There is at most one archive per day, named "BACKUPS\yyyy-MM-dd.zip" under the
            // application folder. If that archive already exists, the method stops.
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BACKUPS\\" + (string.Format("{0:yyyy-MM-dd}.zip", DateTime.Today)));
            if (File.Exists(fileName))
            {
                return;
            }

            DirectoryInfo info = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DATA"));
            if (!info.Exists)
            {
                return;
            }

            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BACKUPS"));
            FastZip zip = new FastZip();
            // Archives the whole DATA folder recursively; the empty filter selects every file.
            zip.CreateZip(fileName, info.FullName, true, string.Empty);
        }
    }
}
