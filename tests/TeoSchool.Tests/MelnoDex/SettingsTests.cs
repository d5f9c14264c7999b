/*
 * Checks the MelnoDex settings layer through round trips on disk. It covers an AppSettings
 * subclass saved twice and loaded back, defaults for a missing or empty file, the once-a-day
 * backup zip, a generic XML container of rows, and the window position store. Every test reads or
 * writes files in the shared DATA folder beside the test assembly. The class is therefore in the
 * "MelnoDex DATA" collection, whose members xUnit never runs in parallel with one another. Some
 * tests delete the files they depend on before acting, so each starts from a known state.
 */
namespace TeoSchool.Tests.MelnoDex
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using global::MelnoDex;
    using global::MelnoDex.Common;
    using ICSharpCode.SharpZipLib.Zip;
    using Xunit;

    /// <summary>Settings kept in the DATA folder beside the test assembly, as the programs keep theirs.</summary>
    [Collection("MelnoDex DATA")]
    public class SettingsTests
    {
        /// <summary>
        /// The container test reads rows.xml raw from here, so it expects XmlSettingsContainer to
        /// write FileName directly under this folder.
        /// </summary>
        private static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DATA");

        /// <summary>
        /// A minimal subclass whose Load forwards to the generic AppSettings.Load. The tests then
        /// open SampleSettings.config, so the file name is expected to come from the type name.
        /// </summary>
        public class SampleSettings : AppSettings
        {
            public string Name { get; set; }

            /// <summary>
            /// The list is initialised so a default instance holds an empty list rather than null;
            /// Assert.Empty in the defaults test would throw on null.
            /// </summary>
            public List<int> Numbers { get; set; } = new List<int>();

            public static SampleSettings Load() => Load<SampleSettings>();
        }

        public enum Kind { First, Second }

        /// <summary>
        /// The row covers a spread of property kinds (Guid, string, int, double, DateTime, enum and
        /// nullable long) plus one get-only property.
        /// </summary>
        public class Row
        {
            public Guid Id { get; set; }
            public string Name { get; set; }
            public int Count { get; set; }
            public double Share { get; set; }
            public DateTime When { get; set; }
            public Kind Kind { get; set; }
            public long? Phone { get; set; }
            /// <summary>
            /// This property has no setter, so the container test checks that its text never
            /// appears in the written file.
            /// </summary>
            public string Fixed => "not stored";
        }

        [Fact]
        public void AppSettingsSubclassIsSavedAndLoadedBackKeepingThePreviousFileAsBak()
        {
            // The second save is expected to move the first file aside to .bak before writing. The
            // .bak then holds "first" and the main file holds "second".
            new SampleSettings { Name = "first", Numbers = { 1 } }.Save();
            new SampleSettings { Name = "second", Numbers = { 2, 3 } }.Save();

            var loaded = SampleSettings.Load();

            Assert.Equal("second", loaded.Name);
            Assert.Equal(new[] { 2, 3 }, loaded.Numbers);
            var file = Utils.GetFullSettingsPath("SampleSettings.config");
            // The backup is read with a plain XmlSerializer, which shows that the .bak is ordinary
            // XML of the earlier save.
            using (var bak = File.OpenRead(file + ".bak"))
                Assert.Equal("first", ((SampleSettings)new XmlSerializer(typeof(SampleSettings)).Deserialize(bak)).Name);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MissingOrEmptySettingsFileGivesDefaults(bool emptyFile)
        {
            var file = Utils.GetFullSettingsPath("SampleSettings.config");
            // File.Delete raises no error for an absent file, so both cases start clean. The empty
            // case then writes a zero-length file, which Load must treat like a missing one
            // instead of failing on it.
            File.Delete(file);
            if (emptyFile)
                File.WriteAllText(file, string.Empty);

            var loaded = AppSettings.Load<SampleSettings>("SampleSettings.config");

            Assert.Null(loaded.Name);
            Assert.Empty(loaded.Numbers);
        }

        [Fact]
        public void SaveFullBackupZipsDataOnceADay()
        {
            // The zip is named after today's date in yyyy-MM-dd form under BACKUPS. Deleting it
            // first makes the first SaveFullBackup of the test create it.
            var zip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BACKUPS", $"{DateTime.Today:yyyy-MM-dd}.zip");
            File.Delete(zip);
            // backup-2.txt must be absent at the first backup and present at the second.
            File.Delete(Utils.GetFullSettingsPath("backup-2.txt"));
            File.WriteAllText(Utils.GetFullSettingsPath("backup-1.txt"), "one");

            AppSettings.SaveFullBackup();
            File.WriteAllText(Utils.GetFullSettingsPath("backup-2.txt"), "two");
            // A second call on the same day is expected to leave the existing zip alone. As a
            // result, backup-2.txt, written between the calls, stays out of the archive.
            AppSettings.SaveFullBackup();

            using (var archive = new ZipFile(zip))
            {
                Assert.NotNull(archive.GetEntry("backup-1.txt"));
                Assert.Null(archive.GetEntry("backup-2.txt"));
            }
        }

        [Fact]
        public void XmlSettingsContainerStoresWritablePropertiesAndLoadsThemBack()
        {
            // The row mixes a non-Latin name, a time with seconds and a null Phone, so text, date
            // precision and null all have to survive the XML round trip.
            var row = new Row { Id = Guid.NewGuid(), Name = "Иван", Count = 7, Share = 0.25, When = new DateTime(2024, 3, 4, 5, 6, 7), Kind = Kind.Second, Phone = null };
            var saved = new XmlSettingsContainer<Row> { FileName = "rows.xml" };
            saved.AllSettings.Add(row);
            // This Phone is larger than int can hold, which checks that the nullable long keeps
            // every digit.
            saved.AllSettings.Add(new Row { Name = "second", Phone = 79001234567 });
            saved.SaveSettings();

            var loaded = new XmlSettingsContainer<Row> { FileName = "rows.xml" };
            // A fresh container with the same FileName reads the file back, so nothing carries
            // over in memory from the saved one.
            loaded.ReloadSettings();

            Assert.Equal(2, loaded.AllSettings.Count);
            var first = loaded.AllSettings[0];
            // Comparing two object arrays checks all seven values in one assertion, including the
            // null Phone.
            Assert.Equal(new object[] { row.Id, "Иван", 7, 0.25, row.When, Kind.Second, null },
                new object[] { first.Id, first.Name, first.Count, first.Share, first.When, first.Kind, first.Phone });
            Assert.Equal(79001234567, loaded.AllSettings[1].Phone);
            Assert.DoesNotContain("not stored", File.ReadAllText(Path.Combine(DataDir, "rows.xml")));
        }

        [Fact]
        public void WindowPositionIsSavedAndReloaded()
        {
            WindowPosition.Update("Tests.SomeWindow", 10, 20, 300, 400, true);
            WindowPosition.SaveSettings();
            // This second Update changes only memory. ReloadSettings is expected to discard it in
            // favour of the values saved just before.
            WindowPosition.Update("Tests.SomeWindow", 1, 2, 3, 4, false);

            WindowPosition.ReloadSettings();

            var position = WindowPosition.Find("Tests.SomeWindow");
            Assert.Equal(new object[] { 10.0, 20.0, 300.0, 400.0, true },
                new object[] { position.Left, position.Top, position.Width, position.Height, position.Maximized });
            // A key that was never updated gives null rather than a default position.
            Assert.Null(WindowPosition.Find("Tests.NeverClosed"));
        }
    }
}
