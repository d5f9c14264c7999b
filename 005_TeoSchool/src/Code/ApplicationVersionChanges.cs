/*
 * Brings stored settings up to the current data format by running one-time migration steps, each
 * gated on MainSettings.Current.AppVersion. Every step works on the shared MainSettings.Current
 * object and, apart from the notifications flag, records its own version number when done, so a
 * later call skips steps already applied. The steps run in ascending order because later ones work
 * on data that earlier ones reshape: the version 8 step walks the Meets dictionary that the
 * version 6 step fills. ValidateWeekFromTime is a separate entry point that moves meets stored
 * under non-Monday keys onto Monday keys.
 */
namespace TeoSchool.Code
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using TeoSchool.Code.Entity;
    using MelnoDex;

    internal class ApplicationVersionChanges
    {
        /// <summary>
        /// The version 14 notifications flag is checked before ReloadMeets(14), which raises
        /// AppVersion to 14; with the two swapped, the flag would never be set on an upgrade. The
        /// JSON migration and the history sort run on every call, whatever the version. Example: a
        /// stored version of 3 runs the 4, 6, 8 and 14 steps and skips the first three.
        /// </summary>
        public static void ApplyChanges()
        {
            if (MainSettings.Current.AppVersion < 1)
                AddFourthLessonRuleToStudents();

            if (MainSettings.Current.AppVersion < 2)
            {
                MainSettings.CurrentTemplate.HideWhatsKnown = false;
                MainSettings.Current.AppVersion = 2;
            }

            if (MainSettings.Current.AppVersion < 3)
                AddSecondLessonRuleToMaleStudents();

            if (MainSettings.Current.AppVersion < 4)
                MovePrintFolder();

            if (MainSettings.Current.AppVersion < 6)
                UpdateToUseIds();

            if (MainSettings.Current.AppVersion < 8)
                UseBrotherIds();

            if (MainSettings.Current.AppVersion < 14)
                MainSettings.Current.ShowNotifications = true;

            new SettingsJsonMigrator()
                .MigrateIfJsonFileDoesNotExists();

            ReloadMeets(14);

            Student.SortAllHistories();
        }

        /// <summary>
        /// Clears Loaded on meets keyed strictly later than midnight seven days ago, then records
        /// newVer. Older meets keep their state, and a stored version of newVer or more changes
        /// nothing.
        /// </summary>
        private static void ReloadMeets(int newVer)
        {
            if (MainSettings.Current.AppVersion >= newVer)
                return;

            foreach (var meet in MainSettings.Current.Meets
                .Where(meet => meet.Key > DateTime.Today.AddDays(-7)))
            {
                if (meet.Value.Loaded)
                    meet.Value.Loaded = false;
            }

            MainSettings.Current.AppVersion = newVer;
        }

        private static void UseBrotherIds()
        {
            // Each name must match a MeetInfo property, which nameof checks at compile time. It
            // must also match a StudentNumber member, because UpdateMeetBrotherId passes it to
            // Enum.Parse, which throws on an unknown name.
            string[] propertyNames = 
            {
                nameof(MeetInfo.Chairman),
                nameof(MeetInfo.Chairman2),
                nameof(MeetInfo.BibleReader),
                nameof(MeetInfo.BibleStudyTeller),
                nameof(MeetInfo.MainSpeechTeller),
                nameof(MeetInfo.PearlsTeller),
                nameof(MeetInfo.Prayer),
                nameof(MeetInfo.Prayer2),
                nameof(MeetInfo.Speech1),
                nameof(MeetInfo.Speech2),
            };

            if (MainSettings.Current.Meets != null)
            {
                foreach (var meetPair in MainSettings.Current.Meets)
                {
                    var meet = meetPair.Value;
                    foreach (var propertyName in propertyNames)
                    {
                        UpdateMeetBrotherId(meet, propertyName);
                    }
                }
            }

            MainSettings.Current.AppVersion = 8;
        }

        /// <summary>
        /// Names are compared after trailing dots and spaces are cut from both sides, so a stored
        /// "Name." matches a student whose full or short name is "Name". A matched student has
        /// Rules replaced by StudyRules.All. With no match, a new male student with all rules is
        /// created under the untrimmed name and added to Students by Id. A blank name leaves the
        /// role untouched.
        /// </summary>
        private static void UpdateMeetBrotherId(MeetInfo meet, string propertyName)
        {
            const char firstLastCharRemove = '.';
            var name = (string)meet.GetPropertyValue(propertyName);
            if (string.IsNullOrWhiteSpace(name))
                return;

            string checkName = name.TrimEnd(firstLastCharRemove, ' ');
            var student = MainSettings.AllCurrentStudents
                .FirstOrDefault(s => s.FullName.TrimEnd(firstLastCharRemove, ' ') == checkName || s.SmallName.TrimEnd(firstLastCharRemove, ' ') == checkName);

            if (student == null)
            {
                student = new Student(true)
                {
                    FullName = name,
                    Rules = StudyRules.All,
                    IsMale = true,
                };

                MainSettings.Current.Students.Add(student.Id, student);
            }
            else
            {
                student.Rules = StudyRules.All;
            }

            meet.SetBrother(
                (StudentNumber)Enum.Parse(typeof(StudentNumber), propertyName),
                student);
        }

        /// <summary>
        /// A meet whose key is not a midnight Monday goes to the key FindNearestMonday returns. If
        /// a meet already sits there, the stray one is merged into it with Combine and dropped;
        /// otherwise it is re-added under the new key with WeekFrom updated.
        /// </summary>
        public static void ValidateWeekFromTime()
        {
            if (MainSettings.Current.Meets == null)
                return;

            // Changes are collected and applied after the loop, since adding or removing entries
            // while enumerating a dictionary throws InvalidOperationException.
            var updateWeekFrom = new List<DateTime>();
            var renameWeekFrom = new List<KeyValuePair<DateTime, MeetInfo>>();
            foreach (var meetPair in MainSettings.Current.Meets)
            {
                if (meetPair.Key == meetPair.Key.Date &&
                    meetPair.Key.DayOfWeek == DayOfWeek.Monday)
                    continue;

                var validKey = DateUtils.FindNearestMonday(meetPair.Key);
                if (MainSettings.Current.Meets.TryGetValue(validKey, out var valid))
                {
                    valid.WeekFrom = DateUtils.FindNearestMonday(meetPair.Key);
                    valid.Combine(meetPair.Value);
                    updateWeekFrom.Add(meetPair.Key);
                }
                else
                {
                    renameWeekFrom.Add(meetPair);
                    meetPair.Value.WeekFrom = DateUtils.FindNearestMonday(meetPair.Key);
                }
            }

            foreach (var updateKey in updateWeekFrom)
            {
                MainSettings.Current.Meets.Remove(updateKey);
            }

            foreach (var renameMeet in renameWeekFrom)
            {
                MainSettings.Current.Meets.Remove(renameMeet.Key);
                MainSettings.Current.Meets[renameMeet.Value.WeekFrom] = renameMeet.Value;
            }
        }

        /// <summary>
        /// Moves the legacy AllMeets and AllStudents lists into the Meets and Students
        /// dictionaries, keyed by week start and by Id. A duplicate week is merged into the stored
        /// meet, and a student with Id 0 first gets a new Id. Both lists are then cleared so
        /// nothing is imported twice. AllStudents is enumerated whenever AllMeets is not null.
        /// </summary>
        private static void UpdateToUseIds()
        {
            if (MainSettings.Current.AllMeets != null)
            {
                foreach (var meetInfo in MainSettings.Current.AllMeets)
                {
                    if (MainSettings.Current.Meets.ContainsKey(meetInfo.WeekFrom) == false)
                    {
                        MainSettings.Current.Meets.Add(meetInfo.WeekFrom, meetInfo);
                    }
                    else
                    {
                        MainSettings.Current.Meets[meetInfo.WeekFrom].Combine(meetInfo);
                    }
                }

                foreach (var student in MainSettings.Current.AllStudents)
                {
                    if (student.Id == 0)
                        student.NewId();

                    if (MainSettings.Current.Students.ContainsKey(student.Id) == false)
                        MainSettings.Current.Students.Add(student.Id, student);

                    if (student.LessonHistory != null)
                        CopyPartners(student);
                }

                MainSettings.Current.AllStudents.Clear();
                MainSettings.Current.AllMeets.Clear();
            }

            MainSettings.Current.AppVersion = 6;
        }

        /// <summary>
        /// RoomNumber 3 picks ThirdRoom, 1 picks SecondRoom and any other value picks MainRoom.
        /// SpeechNumber 2, for example, sets "Student2", and sets "Partner2" when a student whose
        /// FullName equals PartnerName exists; speech 1 never gets a partner.
        /// </summary>
        private static void CopyPartners(
            Student student)
        {
            foreach (var history in student.LessonHistory)
            {
                var meet = history.CurrentMeet;
                if (meet == null)
                    continue;

                var room = history.RoomNumber == 3 ? meet.ThirdRoom : history.RoomNumber == 1 ? meet.SecondRoom : meet.MainRoom;

                room.UpdateProperty($"Student{history.SpeechNumber}", student);

                var partner = history.SpeechNumber > 1 ? MainSettings.Current.Students.Values.FirstOrDefault(s => s.FullName == history.PartnerName) : null;

                if (partner != null)
                    room.UpdateProperty($"Partner{history.SpeechNumber}", partner);
            }
        }

        private static void InitSync()
        {
            foreach (var meetPair in MainSettings.Current.Meets)
            {
                meetPair.Value.MarkAllForSync();
            }
        }

        private static void MovePrintFolder()
        {
            var print = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"DATA\Print"));
            if (print.Exists)
            {
                var print2 = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Print"));
                // The path is read before any move, because DirectoryInfo.MoveTo points the
                // instance at its new location, so FullName read afterwards would name the
                // timestamped folder.
                var print2Path = print2.FullName;
                if (print2.Exists)
                    print2.MoveTo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"Print.{DateTime.Now:yyyy-MM-dd-hhmmss}"));

                print.MoveTo(print2Path);
            }

            MainSettings.Current.AppVersion = 4;
        }

        private static void AddFourthLessonRuleToStudents()
        {
            foreach (var student in MainSettings.AllCurrentStudents)
            {
                // The flag is OR-ed in, so each student's other rules stay as they were.
                student.Rules |= StudyRules.FourthLesson;
            }

            MainSettings.Current.AppVersion = 1;
        }

        /// <summary>
        /// Adds SecondLesson to every current student; IsMale is not checked.
        /// </summary>
        private static void AddSecondLessonRuleToMaleStudents()
        {
            foreach (var student in MainSettings.AllCurrentStudents)
            {
                student.Rules |= StudyRules.SecondLesson;
            }

            MainSettings.Current.AppVersion = 3;
        }
    }
}
