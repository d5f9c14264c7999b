/*
 * Tests MainSettings persistence, each test running through TempData in a new AppDomain whose base
 * folder is a temp folder, so settings load from and save to that folder only. Tests that need two
 * sessions on the same data create the folder themselves, call RunIn twice and delete the folder
 * in finally: the first session writes and the second starts cold and reads back. The cases cover
 * a student and lesson round trip, backup rotation over nine saves, migration of the older XML
 * file, and how week keys that are not Mondays are moved on save.
 */
namespace TeoSchool.Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using global::MelnoDex;
    using global::TeoSchool.Code;
    using global::TeoSchool.Code.Entity;
    using Xunit;

    /// <summary>
    /// Runs a test body in its own AppDomain whose base folder is a temp folder, so MainSettings starts
    /// empty and keeps its DATA folder there, as the program keeps it beside the exe. The body is a
    /// delegate that captures nothing; its arguments are passed separately.
    /// </summary>
    internal static class TempData
    {
        /// <summary>
        /// The folder and everything in it is deleted even when the body throws.
        /// </summary>
        public static void Run(Delegate body, params object[] args)
        {
            var baseDir = StubServer.TempDir();
            try
            {
                RunIn(baseDir, body, args);
            }
            finally
            {
                Directory.Delete(baseDir, true);
            }
        }

        /// <summary>
        /// The body and its arguments go into the new domain through SetData and are read back in
        /// Invoke, so they must be able to cross the domain boundary.
        /// </summary>
        public static void RunIn(string baseDir, Delegate body, params object[] args)
        {
            // The base folder of the current domain is where the test and program assemblies lie.
            var binDir = AppDomain.CurrentDomain.BaseDirectory;
            var domain = AppDomain.CreateDomain("teo-data", null, new AppDomainSetup { ApplicationBase = baseDir });
            try
            {
                // Nothing is found from the temp base folder: the test assembly is loaded by path,
                // and its resolver serves the rest from the test's folder.
                domain.SetData("bin", binDir);
                // Creating a Resolver in the new domain runs its constructor there, and the
                // constructor reads "bin". That is why "bin" must be set before this line.
                domain.CreateInstanceFrom(Path.Combine(binDir, "TeoSchool.Tests.dll"), typeof(Resolver).FullName);
                domain.SetData("body", body);
                domain.SetData("args", args);
                // DoCallBack runs the static Invoke inside the new domain.
                domain.DoCallBack(Invoke);
            }
            finally
            {
                // Unloading discards the domain's static MainSettings, so the next RunIn on the
                // same folder sees only what was saved to disk.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// DynamicInvoke wraps any failure of the body in a TargetInvocationException, which is
        /// caught below.
        /// </summary>
        private static void Invoke()
        {
            try
            {
                ((Delegate)AppDomain.CurrentDomain.GetData("body")).DynamicInvoke((object[])AppDomain.CurrentDomain.GetData("args"));
            }
            catch (TargetInvocationException ex)
            {
                // Assertion exceptions do not cross AppDomains; their text does.
                throw new InvalidOperationException(ex.InnerException.ToString());
            }
        }

        /// <summary>
        /// The class is public with a parameterless constructor so CreateInstanceFrom can build it
        /// by type name in the new domain.
        /// </summary>
        public sealed class Resolver
        {
            public Resolver()
            {
                var binDir = (string)AppDomain.CurrentDomain.GetData("bin");
                // Each assembly that fails to load is looked up in the test folder, first as a
                // .dll and then as an .exe. Returning null lets the load fail as it normally
                // would.
                AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                {
                    var name = Path.Combine(binDir, new AssemblyName(e.Name).Name);
                    return File.Exists(name + ".dll") ? Assembly.LoadFrom(name + ".dll") : File.Exists(name + ".exe") ? Assembly.LoadFrom(name + ".exe") : null;
                };
            }
        }
    }

    /// <summary>
    /// MainSettings kept in DATA\appSettings.json through SettingsStorageHelper, and the legacy XML file it
    /// replaces.
    /// </summary>
    public class SettingsStoreTests
    {
        private static readonly DateTime Week = new DateTime(2024, 3, 4);

        [Fact]
        public void StudentAndWeekAssignmentAreSavedAndLoadedBack()
        {
            // The folder is made here rather than by Run so that both sessions share it.
            var baseDir = StubServer.TempDir();
            try
            {
                TempData.RunIn(baseDir, new Action(() =>
                {
                    // Rules combines two flags, which the second session expects to get back
                    // intact.
                    var student = new Student(true) { FullName = "Иванов Иван", IsMale = true, Rules = StudyRules.Lesson2 | StudyRules.MainRoom };
                    MainSettings.Current.Students.Add(student.Id, student);
                    var partner = new Student(true) { FullName = "Петров Петр", IsMale = true };
                    MainSettings.Current.Students.Add(partner.Id, partner);
                    var meet = MainSettings.FindMeetByDate(Week);
                    meet.Lesson1Type = LessonType.FirstSpeak;
                    // The history entry for the second room carries a comment, which the second
                    // session must reach through the lesson.
                    student.AddHistory(Week, RoomNumber.SecondRoom, LessonNumber.SkillsFirst).Comments = "Хорошо";
                    meet.SecondRoom.SetStudent(LessonNumber.SkillsFirst, student);
                    meet.SecondRoom.SetPartner(LessonNumber.SkillsFirst, partner);
                    // Nothing else survives the unload of this domain, so the save is what the
                    // second session reads.
                    MainSettings.SaveSettings(false);
                }));

                // A new domain on the same folder reads the settings afresh from appSettings.json.
                TempData.RunIn(baseDir, new Action(() =>
                {
                    Assert.True(File.Exists(Utils.GetFullSettingsPath("appSettings.json")));
                    var lesson = MainSettings.FindMeetByDate(Week).GetLessonInfo(LessonNumber.SkillsFirst, RoomNumber.SecondRoom);
                    Assert.Equal("Иванов Иван", lesson.Student.FullName);
                    Assert.Equal(StudyRules.Lesson2 | StudyRules.MainRoom, lesson.Student.Rules);
                    Assert.Equal("Петров Петр", lesson.Partner.FullName);
                    Assert.Equal("Хорошо", lesson.LessonHistory.Comments);
                    Assert.Equal(LessonType.FirstSpeak, lesson.CurrentMeetInfo.Lesson1Type);
                    // The display text shortens each name to surname and initial, student first,
                    // then partner.
                    Assert.Equal("Иванов И. / Петров П.", lesson.Room.GetStudentDisplayInfo(LessonNumber.SkillsFirst));
                    // The student was set only in the second room, so the main room's same slot
                    // stays empty.
                    Assert.Null(MainSettings.FindMeetByDate(Week).MainRoom.GetStudent(LessonNumber.SkillsFirst));
                }));
            }
            finally
            {
                Directory.Delete(baseDir, true);
            }
        }

        [Fact]
        public void RepeatedSavesRotateSevenBackups()
        {
            TempData.Run(new Action(() =>
            {
                // After nine saves of AppVersion 0 to 8, the main file holds 8, .bak holds 7 and
                // .bak6 holds 1. No .bak7 exists, so the first save, with 0, is no longer kept.
                for (var i = 0; i < 9; i++)
                {
                    MainSettings.Current.AppVersion = i;
                    MainSettings.SaveSettings(false);
                }

                var json = Utils.GetFullSettingsPath("appSettings.json");
                Assert.Contains("\"AppVersion\":8", File.ReadAllText(json));
                Assert.Contains("\"AppVersion\":7", File.ReadAllText(json + ".bak"));
                Assert.Contains("\"AppVersion\":1", File.ReadAllText(json + ".bak6"));
                Assert.False(File.Exists(json + ".bak7"));
            }));
        }

        [Fact]
        public void LegacyApplicationConfigIsMigratedIntoJson()
        {
            var baseDir = StubServer.TempDir();
            try
            {
                // The XML is written into the data folder of this domain before the migration
                // runs.
                TempData.RunIn(baseDir, new Action(() =>
                {
                    // A file of a version before student ids: weeks and students in lists, brothers by name.
                    File.WriteAllText(Utils.GetFullSettingsPath("application.config"),
                        "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<MainSettings>\n" +
                        "  <AllMeets><MeetInfo><WeekFrom>2016-03-07T00:00:00</WeekFrom><Chairman>Петров П.</Chairman><BibleReader>Иванов И.</BibleReader></MeetInfo></AllMeets>\n" +
                        "  <AllStudents>\n" +
                        "    <Student><Id>5</Id><FullName>Сидоров Сергей</FullName></Student>\n" +
                        "    <Student><FullName>Иванов Иван</FullName><IsMale>true</IsMale>\n" +
                        "      <LessonHistory><LessonHistory><WeekFrom>2016-03-07T00:00:00</WeekFrom><SpeechNumber>2</SpeechNumber><PartnerName>Сидоров Сергей</PartnerName></LessonHistory></LessonHistory>\n" +
                        "    </Student>\n" +
                        "  </AllStudents>\n</MainSettings>\n", Encoding.UTF8);

                    // Migration is expected to read the XML, raise AppVersion to 14 and write the
                    // JSON that the second session reads.
                    ApplicationVersionChanges.ApplyChanges();

                    Assert.Equal(14, MainSettings.Current.AppVersion);
                }));

                TempData.RunIn(baseDir, new Action(() =>
                {
                    Assert.True(File.Exists(Utils.GetFullSettingsPath("appSettings.json")));
                    var settings = MainSettings.Current;
                    // After migration the old student list is expected to be empty and the
                    // students found by id in Students. Иванов had no Id in the XML and gets 6,
                    // the id after Сидоров's 5.
                    Assert.Empty(settings.AllStudents);
                    var ivanov = settings.Students[6];
                    Assert.Equal("Иванов Иван", ivanov.FullName);
                    var meet = settings.Meets[new DateTime(2016, 3, 7)];
                    // SpeechNumber 2 in his history puts him in the main room's Student2 slot, and
                    // the partner is found by the name "Сидоров Сергей".
                    Assert.Same(ivanov, meet.MainRoom.Student2);
                    Assert.Equal("Сидоров Сергей", meet.MainRoom.Partner2.FullName);
                    // A brother known only by name becomes a new student with every rule.
                    Assert.Equal("Петров П.", meet.ChairmanBrother.FullName);
                    Assert.Equal(StudyRules.All, meet.ChairmanBrother.Rules);
                    // The name "Иванов И." is expected to resolve to the existing student rather
                    // than to a new one.
                    Assert.Same(ivanov, meet.BibleReaderBrother);
                }));
            }
            finally
            {
                Directory.Delete(baseDir, true);
            }
        }

        [Fact]
        public void WeekIsCreatedOnceAndANonMondayKeyMovesOntoItsMondayOnSave()
        {
            TempData.Run(new Action(() =>
            {
                // A time on the same Wednesday gives the same object, so the time of day does not
                // change which week is found.
                var wednesday = MainSettings.FindMeetByDate(new DateTime(2024, 3, 6));
                Assert.Same(wednesday, MainSettings.FindMeetByDate(new DateTime(2024, 3, 6, 18, 30, 0)));
                wednesday.Material = "Среда";
                MainSettings.FindMeetByDate(new DateTime(2024, 3, 18)).Material = "Понедельник";
                var sunday = MainSettings.FindMeetByDate(new DateTime(2024, 3, 17));
                sunday.Room1StudentIds = new[] { 4, 5 };
                sunday.LastUpdateBrothers = DateTime.UtcNow;

                MainSettings.SaveSettings(false);

                // On save, Wednesday 6 March moves to Monday 11 March and Sunday 17 March to
                // Monday 18 March. In both cases the date moves on to the next Monday, and the
                // Sunday's ids join the week already at 18 March.
                Assert.Equal(new[] { new DateTime(2024, 3, 11), new DateTime(2024, 3, 18) }, MainSettings.Current.Meets.Keys);
                Assert.Equal("Среда", MainSettings.Current.Meets[new DateTime(2024, 3, 11)].Material);
                var merged = MainSettings.Current.Meets[new DateTime(2024, 3, 18)];
                Assert.Equal("Понедельник", merged.Material);
                Assert.Equal(new[] { 4, 5 }, merged.Room1StudentIds);
                // The Sunday date no longer appears anywhere in the saved file.
                Assert.DoesNotContain("2024-03-17", File.ReadAllText(Utils.GetFullSettingsPath("appSettings.json")));
            }));
        }
    }
}
