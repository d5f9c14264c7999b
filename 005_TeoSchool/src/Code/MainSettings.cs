using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using MelnoDex;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Parser;
using TeoSchool.Code.Sync;
using TeoSchool.Code.Templates;

namespace TeoSchool.Code
{
    /// <summary>
    /// The program's data and options: weeks, students and settings. Stored as DATA\appSettings.json
    /// by SettingsStorageHelper; older versions kept it as the XML file DATA\application.config.
    /// </summary>
    public class MainSettings : AppSettings
    {
        private static readonly object LockObject = new object();
        private static MainSettings current;

        public static MainSettings Current
        {
            get
            {
                // Loaded once per process, under the lock so two threads do not both load.
                if (current != null)
                {
                    return current;
                }

                lock (LockObject)
                {
                    return current ??= SettingsStorageHelper.LoadSettings();
                }
            }
        }

        /// <summary>
        /// The room the screens show; not stored.
        /// </summary>
        public static RoomNumber CurrentRoom { get; set; }

        /// <summary>
        /// The template chosen for the current room. Without a choice the first room takes the
        /// first template and the second room the second, as the settings window shows.
        /// </summary>
        public static MeetTemplate CurrentTemplate => MeetTemplateSettings.FindMeetTemplateByIndex(CurrentRoom switch
        {
            RoomNumber.SecondRoom => Current.Room2TemplateId ?? 1,
            RoomNumber.ThirdRoom => Current.Room3TemplateId ?? -1,
            _ => Current.Room1TemplateId ?? 0
        });

        /// <summary>
        /// Every student, the deleted ones too.
        /// </summary>
        public static IEnumerable<Student> AllCurrentStudents => Current.Students.Values;

        /// <summary>
        /// The week stored under this date, created and stored when there is none yet.
        /// </summary>
        public static MeetInfo FindMeetByDate(DateTime weekFrom)
        {
            lock (LockObject)
            {
                if (!Current.Meets.TryGetValue(weekFrom.Date, out var meet))
                {
                    meet = new MeetInfo { WeekFrom = weekFrom };
                    Current.Meets.Add(weekFrom.Date, meet);
                }

                return meet;
            }
        }

        /// <summary>
        /// Writes appSettings.json; with saveTemplates set, the meet templates too.
        /// </summary>
        public static void SaveSettings(bool saveTemplates)
        {
            lock (LockObject)
            {
                SettingsStorageHelper.SaveSettings(Current);
            }

            if (saveTemplates)
            {
                MeetTemplateSettings.SaveSettings();
            }
        }

        public static Task SaveSettingsAsync(bool saveTemplates) => Task.Run(() => SaveSettings(saveTemplates));

        public int AppVersion { get; set; }

        /// <summary>
        /// The weeks by their Monday, in date order.
        /// </summary>
        [XmlIgnore]
        public IDictionary<DateTime, MeetInfo> Meets { get; } = new SortedDictionary<DateTime, MeetInfo>();

        [XmlIgnore]
        public Dictionary<int, Student> Students { get; } = new Dictionary<int, Student>();

        /// <summary>
        /// The weeks and students as versions before 6 kept them; moved into Meets and Students
        /// by ApplicationVersionChanges.
        /// </summary>
        public List<MeetInfo> AllMeets { get; } = new List<MeetInfo>();
        public List<Student> AllStudents { get; } = new List<Student>();

        public DayOfWeek MeetDay { get; set; }
        public TimeSpan MeetStartTime { get; set; }
        public bool UseRealDateVsWeekFrom { get; set; }
        public int ShortNameLength { get; set; } = 1;
        public JwLanguage Lang { get; set; } = new RussianJwLanguage();

        public string CongregationName { get; set; }
        public Guid? CongregationUid { get; set; }
        public DateTime LastSync { get; set; }
        public DateTime LastUpdate { get; set; }
        public string SyncToken { get; set; }
        public string SyncUser { get; set; }
        public string SyncEmail { get; set; }
        public AuthenticateInfo SyncInfo { get; set; }

        public int MaxAllowedRooms { get; set; }
        public int SelectedRoom { get; set; }
        public int? Room1TemplateId { get; set; }
        public int? Room2TemplateId { get; set; }
        public int? Room3TemplateId { get; set; }
        public string MainRoomClassName { get; set; }
        public string SecondRoomClassName { get; set; }
        public string ThirdRoomClassName { get; set; }

        public bool ShowNotifications { get; set; }
        public bool? UseChangesForRussia { get; set; }
        public bool? ShowReadBibleAtOtherClasses { get; set; }
        public bool? ShowSecondSundayMeet { get; set; }

        /// <summary>
        /// The assignment slips waiting to be printed. They are kept in the JSON store only, and
        /// only when there is a list.
        /// </summary>
        [XmlIgnore]
        public List<PrintQuote> PrintQuotes { get; set; }

        public bool ShouldSerializePrintQuotes() => PrintQuotes != null;

        public bool ShownConfirmNewPrintAtA4 { get; set; }
        public bool PrintAtA4 { get; set; }
        public bool UseBigFont { get; set; }
        public bool DisablePrintLessonGrid { get; set; }
        public bool? DisablePrintLessonNumber { get; set; }
        public bool AutoFontStretch { get; set; }

        /// <summary>
        /// Names offered in the weekend meeting fields.
        /// </summary>
        public List<string> MeetBrosers { get; set; } = new List<string>();
        public List<string> AllChairmans { get; set; } = new List<string>();

        /// <summary>
        /// The names the autofill buttons take in turn, per role and per weekend meeting; also
        /// read and written by name.
        /// </summary>
        public List<string> AutoFillChairman { get; set; } = new List<string>();
        public List<string> AutoFillChairman1 { get; set; } = new List<string>();
        public List<string> AutoFillChairman2 { get; set; } = new List<string>();
        public List<string> AutoFillWatchtower { get; set; } = new List<string>();
        public List<string> AutoFillWatchtower1 { get; set; } = new List<string>();
        public List<string> AutoFillWatchtower2 { get; set; } = new List<string>();
        public List<string> AutoFillReader { get; set; } = new List<string>();
        public List<string> AutoFillReader1 { get; set; } = new List<string>();
        public List<string> AutoFillReader2 { get; set; } = new List<string>();
        public List<string> AutoFillBibleReader { get; set; } = new List<string>();

        public string DefaultParamMeetSundayStartsFrom { get; set; }
        public string DefaultParamMeetOurMinistryStartsFrom { get; set; }
        public string DefaultParamMeetSunday1StartTime { get; set; }
        public string DefaultParamMeetSunday2StartTime { get; set; }

        /// <summary>
        /// The last week whose program is downloaded, or the current week when none is.
        /// </summary>
        public MeetInfo FindLastLoadedMeet() => Meets.Values.LastOrDefault(meet => meet.Loaded) ?? MeetInfo.CurrentMeet;
    }
}
