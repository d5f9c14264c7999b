/*
 * Holds one week's meeting schedule, keyed by its Monday in WeekFrom. Role assignments live in
 * BrotherIds, indexed by StudentNumber. Each room's students live in an int array indexed by
 * lesson position, and chosen skills live in LessonSkills; in all of these, 0 means an empty slot.
 * Setters and the SetBrother/SetLessonSkill helpers raise change notifications and stamp the
 * LastUpdate* timestamps, which HasChanges compares with the last sync and which Combine uses to
 * pick the newer copy. Static helpers search MainSettings.Current.Meets to choose weeks, and the
 * Room* properties expose these arrays through RoomInfo wrappers that are created on first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using MelnoDex;
using Newtonsoft.Json;
using TeoSchool.Code.Entity.Base;

namespace TeoSchool.Code.Entity
{
    public class MeetInfo : PropertyChangedItemBase
    {
        public const string VideoTypeDescription = "(просмотр видео)";
        private const int MaxSkillsForMeet = 5;

        public MeetInfo()
        {
        }

        internal readonly object LockObject = new();
        private bool isFirstWeek;
        private DateTime weekFrom;
        private bool congress;
        private bool district;
        private RoomInfo? mainRoom;
        private RoomInfo? secondRoom;
        private RoomInfo? thirdRoom;
        private int[]? room1StudentIds;
        private int[]? room2StudentIds;
        private int[]? room3StudentIds;
        private int[]? sundayBrotherIds;
        private SundaySchedule? sunday;
        /// <summary>
        /// Book takes letters, digits and spaces, then a whitespace, Start digits and optional End
        /// digits. For "Book 5-7" the greedy Book part backtracks to "Book", so Start is 5 and End
        /// is 7. The pattern is not anchored, so it matches anywhere in Material.
        /// </summary>
        private static readonly Regex MaterialRegex = new("(?<Book>[\\w\\s]+)\\s(?<Start>\\d+)-?(?<End>\\d+)?", RegexOptions.Compiled);
        public string Comments { get; set; } = null!;

        public DateTime WeekFrom
        {
            get => weekFrom;
            // Only the date part is kept, so a value with a time of day still lands on the same
            // week key and the same Id.
            set => weekFrom = value.Date;
        }

        public string Material { get; set; } = null!;
        public bool SkipWeek { get; set; }

        public bool Congress
        {
            get => congress;
            set
            {
                // Setting the same value returns early, so no timestamp or notification fires.
                if (value == congress)
                {
                    return;
                }

                congress = value;
                // While a save or load is in progress the timestamp is left alone, so values
                // restored from storage do not count as local edits in HasChanges.
                if (!AppSettings.SaveLoadProcessing)
                {
                    LastUpdateStudents = DateTime.UtcNow;
                }

                OnPropertyChanged();
                // IsValidWeek returns true early for a Congress week, so its bound value must be
                // refreshed too.
                OnPropertyChanged(nameof(IsValidWeek));
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public bool EventSong => DateUtils.IsMemorialWeek(WeekFrom);

        [XmlIgnore]
        [JsonIgnore]
        public bool IsOver =>
            (DateUtils.FindNearestDayOfWeek(WeekFrom, MainSettings.Current.MeetDay) + MainSettings.Current.MeetStartTime) <
            DateTime.Now;

        public bool District
        {
            get => district;
            set
            {
                if (value == district)
                {
                    return;
                }

                district = value;
                if (!AppSettings.SaveLoadProcessing)
                {
                    LastUpdateStudents = DateTime.UtcNow;
                }

                OnPropertyChanged();
            }
        }

        public bool IsFirstWeek
        {
            // The stored flag is ignored and false is returned for any week with IsOurMinistry2018
            // set.
            get => !IsOurMinistry2018 && isFirstWeek;
            set => isFirstWeek = value;
        }

        public string? Lesson1 { get; set; } = null!;
        public string? Lesson2 { get; set; } = null!;
        public string? Lesson3 { get; set; } = null!;

        public LessonType? Lesson1Type { get; set; }
        public LessonType? Lesson2Type { get; set; }
        public LessonType? Lesson3Type { get; set; }
        public LessonType? Lesson4Type { get; set; }

        internal static readonly DateTime StartCheckDate = new(2010, 1, 4);
        
        /// <summary>
        /// Id в виде номера недели
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public int Id => (WeekFrom - StartCheckDate).Days / 7;

        [XmlIgnore]
        [JsonIgnore]
        public string DisplayWeekFrom
        {
            get
            {
                var weekTo = WeekFrom.AddDays(6);
                // If the week ends in the same month, the day is shown once with the full date of
                // the end, e.g. "3—9 <month> <year> г."; otherwise both ends show day and short
                // month. Formatting follows the current culture.
                return weekTo.Month == WeekFrom.Month
                    ? $"{WeekFrom.Day}—{weekTo:d MMMM yyyy} г."
                    : $"{WeekFrom:d MMM}—{weekTo:d MMM yyyy} г.";
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public int WeekNumber => WeekFrom.GetWeekOfMonth();

        public int[]? Room1StudentIds
        {
            get => room1StudentIds;
            set
            {
                // Compares references, not contents. Assigning the same array instance that was
                // edited in place raises nothing.
                if (room1StudentIds == value)
                {
                    return;
                }

                room1StudentIds = value;
                OnPropertyChanged();
                // RoomInfo reads this array, so the matching room property is also announced as
                // changed.
                OnPropertyChanged(nameof(MainRoom));
            }
        }

        public int[]? Room2StudentIds
        {
            get => room2StudentIds;
            set
            {
                if (room2StudentIds == value)
                {
                    return;
                }

                room2StudentIds = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SecondRoom));
            }
        }

        public int[]? Room3StudentIds
        {
            get => room3StudentIds;
            set
            {
                if (room3StudentIds == value)
                {
                    return;
                }

                room3StudentIds = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ThirdRoom));
            }
        }

        public int[]? SundayBrotherIds
        {
            get => sundayBrotherIds;
            set
            {
                if (sundayBrotherIds == value)
                {
                    return;
                }

                sundayBrotherIds = value;
                OnPropertyChanged();
            }
        }

        public SundaySchedule Sunday
        {
            get => sunday!;
            set => sunday = this.RaiseChangedEvent(value);
        }

        /// <summary>
        /// Any room value other than the second or third falls back to the first room's array.
        /// </summary>
        private int[]? CurrentRoomStudentIds => MainSettings.CurrentRoom switch
        {
            RoomNumber.SecondRoom => Room2StudentIds,
            RoomNumber.ThirdRoom => Room3StudentIds,
            _ => Room1StudentIds
        };

        public int[]? BrotherIds { get; set; }

        public int[]? LessonSkills { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public RoomInfo MainRoom => mainRoom ??= new(this, RoomNumber.FirstRoom);

        [XmlIgnore]
        [JsonIgnore]
        public RoomInfo SecondRoom => secondRoom ??= new(this, RoomNumber.SecondRoom);
        [XmlIgnore]
        [JsonIgnore]
        public RoomInfo ThirdRoom => thirdRoom ??= new(this, RoomNumber.ThirdRoom);

        [XmlIgnore]
        [JsonIgnore]
        public bool IsFirstLessonSkillEvolve =>
            Lesson1Type.GetValueOrDefault() == LessonType.Speak && Lesson1Subject != null &&
            Lesson1Subject.IndexOf("Развивай", StringComparison.OrdinalIgnoreCase) != -1 || Lesson1Minutes > 6;

        [XmlIgnore]
        [JsonIgnore]
        public RoomInfo CurrentRoom => GetRoom(MainSettings.CurrentRoom);

        [XmlIgnore]
        [JsonIgnore]
        public bool IsValidWeek
        {
            get
            {
                // Skipped and Congress weeks need no student assignments, so they always pass.
                if (SkipWeek || Congress)
                {
                    return true;
                }

                var studentIds = CurrentRoomStudentIds;
                // Slots 0 to 3 are read below, so fewer than four entries fails outright instead
                // of throwing.
                if (studentIds == null || studentIds.Length < 4)
                {
                    return false;
                }

                var studentId = studentIds[0];
                // An empty slot 0 fails only in the first room; other rooms may leave it empty.
                if (studentId == 0 && MainSettings.CurrentRoom == RoomNumber.FirstRoom)
                {
                    return false;
                }

                // Slots 1 to 3 must be filled for each lesson that has a type and is not a video.
                // A lesson without a type, or a video lesson, may leave its slot at 0.
                if (Lesson1Type.HasValue && !Lesson1Type.Value.IsVideo() && studentIds[1] == 0)
                {
                    return false;
                }

                if (Lesson2Type.HasValue && !Lesson2Type.Value.IsVideo() && studentIds[2] == 0)
                {
                    return false;
                }

                if (Lesson3Type.HasValue && !Lesson3Type.Value.IsVideo() && studentIds[3] == 0)
                {
                    return false;
                }

                return true;
            }
        }
        public bool IsVideoLesson(LessonNumber speechNumber)
        {
            // The bible reading has no LessonNType property and is treated as never being a video.
            if (speechNumber == LessonNumber.FirstBibleReading)
            {
                return false;
            }

            // Builds the property name from the enum's integer value minus one and reads it by
            // reflection. A lesson number with value 2 reads Lesson1Type. A null or missing value
            // yields false.
            var value = Utils.GetPropertyValue(this, "Lesson" + ((int)speechNumber - 1) + "Type");
            return value != null && ((LessonType)value).IsVideo();
        }

        public StudentLessonInfo GetLessonInfo(LessonNumber lessonNumber, RoomNumber roomNumber) =>
            new(this, lessonNumber, roomNumber);

        public void ClearStudentLessons()
        {
            // Zeroes the arrays in place and keeps their lengths. The setters are not called, so
            // no change notifications are raised.
            if (Room1StudentIds != null)
            {
                Array.Clear(Room1StudentIds, 0, Room1StudentIds.Length);
            }

            if (Room2StudentIds != null)
            {
                Array.Clear(Room2StudentIds, 0, Room2StudentIds.Length);
            }

            if (Room3StudentIds != null)
            {
                Array.Clear(Room3StudentIds, 0, Room3StudentIds.Length);
            }
        }

        public static DateTime FindNearestWeek()
        {
            var nearDate = DateUtils.FindNearestMonday(DateTime.Today);
            // Starts from the Monday given for today. The first meet in enumeration order that is
            // dated after it and has a valid week moves the result one week on, and the loop stops
            // there, so at most one week is added.
            foreach (var meet in MainSettings.Current.Meets)
            {
                if (meet.Key <= nearDate || !meet.Value.IsValidWeek)
                {
                    continue;
                }

                nearDate = nearDate.AddDays(7).FindNearestMonday();
                break;
            }

            return nearDate;
        }
        public void RemoveSpeech(LessonNumber lessonNumber, RoomNumber roomNumber)
        {
            // Clears both the student and the partner of the slot in the chosen room before
            // purging history.
            GetRoom(roomNumber).SetStudent(lessonNumber, null);
            GetRoom(roomNumber).SetPartner(lessonNumber, null);

            // The values are copied into locals before being captured by the lambda. The filter
            // then removes history entries matching this week, lesson and room from every current
            // student.
            var weekFromCopy = WeekFrom.Date;
            var speechNumberCopy = (int)lessonNumber;
            var roomNumberCopy = (int)roomNumber;
            foreach (var student in MainSettings.AllCurrentStudents)
            {
                student.LessonHistory.RemoveAll(l => l.WeekFrom.Date == weekFromCopy && l.SpeechNumber == speechNumberCopy && l.RoomNumber == roomNumberCopy);
            }
        }

        public static DateTime FindNearestEmptyWeek()
        {
            var result = DateUtils.FindNearestMonday(DateTime.Today);
            foreach (var meet in MainSettings.Current.Meets)
            {
                // Gives the week after the latest stored meet, or today's Monday if that is later.
                // With meets up to a Monday three weeks ahead, the result is the Monday four weeks
                // ahead.
                var meetDate = meet.Key.FindNearestMonday().AddDays(7);
                if (meetDate > result)
                {
                    result = meetDate;
                }
            }

            return result;
        }

        public string GetNextMaterial()
        {
            // An empty or null Material gives an empty string, and text that does not match the
            // pattern is returned unchanged.
            if (string.IsNullOrEmpty(Material))
            {
                return string.Empty;
            }

            var match = MaterialRegex.Match(Material);
            if (!match.Success)
            {
                return Material;
            }

            var startLesson = int.Parse(match.Groups["Start"].Value, CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(match.Groups["End"].Value))
            {
                // When a range is given its end is the base, so "Book 5-7" yields "Book 8-10" and
                // "Book 5" yields "Book 6-8".
                startLesson = int.Parse(match.Groups["End"].Value, CultureInfo.InvariantCulture);
            }

            return string.Format(CultureInfo.CurrentUICulture, "{0} {1}-{2}", match.Groups["Book"], startLesson + 1, startLesson + 3);
        }

        [XmlIgnore]
        [JsonIgnore]
        public MeetInfo NextMeet => MainSettings.FindMeetByDate(WeekFrom.AddDays(7).Date);

        [XmlIgnore]
        [JsonIgnore]
        public MeetInfo PrevMeet => MainSettings.FindMeetByDate(WeekFrom.AddDays(-7).Date);
        
        [XmlIgnore]
        [JsonIgnore]
        public bool IsOurMinistry => WeekFrom.Year > 2015;

        [XmlIgnore]
        [JsonIgnore]
        public bool IsOurMinistry2018 => WeekFrom.Year > 2017;

        [XmlIgnore]
        [JsonIgnore]
        public bool IsOurMinistry2019 => WeekFrom.Year > 2018;

        [XmlIgnore]
        [JsonIgnore]
        public bool IsOurMinistry2020 => WeekFrom.Year > 2019;

        public string? Chairman { get; set; }
        public string? Chairman2 { get; set; }
        public string? Prayer { get; set; }
        public string? Prayer2 { get; set; }
        public string PearlsTeller { get; set; } = null!;
        public string VideosTeller { get; set; } = null!;
        public string MainSpeechTeller { get; set; } = null!;
        public string? Speech1 { get; set; }
        public string? Speech2 { get; set; }
        public string BibleStudyTeller { get; set; } = null!;

        [XmlIgnore]
        [JsonIgnore]
        public string BibleStudyTellerAndReader
        {
            // Joins the shortened teller and reader names with "/". The setter does not split the
            // value: it stores the whole input as BibleStudyTeller.
            get => StringUtils.GetSmallNameFromFullName(BibleStudyTeller, MainSettings.Current.ShortNameLength) +
                   "/" +
                   StringUtils.GetSmallNameFromFullName(BibleReader, MainSettings.Current.ShortNameLength);
            set => BibleStudyTeller = value;
        }

        public string? BibleReader { get; set; }
        public string PublicSpeek { get; set; } = null!;
        public string PublicSpeeker { get; set; } = null!;
        public string? SundayChairman1 { get; set; }
        public string? SundayWatchtower1 { get; set; }
        public string? SundayReader1 { get; set; }
        public string? SundayChairman2 { get; set; }
        public string? SundayWatchtower2 { get; set; }
        public string? SundayReader2 { get; set; }

        public int Lesson1Minutes { get; set; }
        public int Lesson2Minutes { get; set; }
        public int Lesson3Minutes { get; set; }
        public int Speech1Minutes { get; set; }
        public int Speech2Minutes { get; set; }

        public bool Loaded { get; set; }

        public string BibleReadMaterial { get; set; } = null!;
        public string Lesson1Subject { get; set; } = null!;
        public string Lesson2Subject { get; set; } = null!;
        public string Lesson3Subject { get; set; } = null!;
        public string Lesson4Subject { get; set; } = null!;
        public string Lesson1Material { get; set; } = null!;
        public string Lesson2Material { get; set; } = null!;
        public string Lesson3Material { get; set; } = null!;
        public string Lesson4Material { get; set; } = null!;
        public string ThreasuresSubject { get; set; } = null!;
        public string Speech1Subject { get; set; } = null!;
        public string Speech2Subject { get; set; } = null!;
        public int Song1 { get; set; }
        public int Song2 { get; set; }
        public int Song3 { get; set; }
        public DateTime LastUpdateBrothers { get; set; }
        public DateTime LastUpdateStudents { get; set; }
        public DateTime LastUpdateMeta { get; set; }

        #region Brothers
        [XmlIgnore]
        [JsonIgnore]
        public Student? ChairmanBrother => GetBrother(StudentNumber.Chairman);

        [XmlIgnore]
        [JsonIgnore]
        public Student? Chairman2Brother => GetBrother(StudentNumber.Chairman2);

        [XmlIgnore]
        [JsonIgnore]
        public Student? BibleStudyTellerBrother => GetBrother(StudentNumber.BibleStudyTeller);

        [XmlIgnore]
        [JsonIgnore]
        public Student? BibleReaderBrother => GetBrother(StudentNumber.BibleReader);

        [XmlIgnore]
        [JsonIgnore]
        public Student? PrayerBrother => GetBrother(StudentNumber.Prayer);
        [XmlIgnore]
        [JsonIgnore]
        public Student? Prayer2Brother => GetBrother(StudentNumber.Prayer2);
        [XmlIgnore]
        [JsonIgnore]
        public Student? MainSpeechTellerBrother => GetBrother(StudentNumber.MainSpeechTeller);

        [XmlIgnore]
        [JsonIgnore]
        public Student? PearlsTellerBrother => GetBrother(StudentNumber.PearlsTeller);

        [XmlIgnore]
        [JsonIgnore]
        public Student? Speech1Brother => GetBrother(StudentNumber.Speech1);
        [XmlIgnore]
        [JsonIgnore]
        public Student? Speech2Brother => GetBrother(StudentNumber.Speech2);
        #endregion

        #region Skills
        [XmlIgnore]
        [JsonIgnore]
        public Skill? BibleReadSkill => GetLessonSkill(LessonNumber.FirstBibleReading);
        [XmlIgnore]
        [JsonIgnore]
        public Skill? Lesson1Skill => GetLessonSkill(LessonNumber.SkillsFirst);
        [XmlIgnore]
        [JsonIgnore]
        public Skill? Lesson2Skill => GetLessonSkill(LessonNumber.SkillsSecond);
        [XmlIgnore]
        [JsonIgnore]
        public Skill? Lesson3Skill => GetLessonSkill(LessonNumber.SkillsThird);
        [XmlIgnore]
        [JsonIgnore]
        public Skill? Lesson4Skill => GetLessonSkill(LessonNumber.SkillsFourth);

        #endregion

        #region Methods
        public void Combine(MeetInfo meetInfo)
        {
            // Each array is merged through UpdateArrayNotZero, passing whether the other copy is
            // newer. The three room arrays share the LastUpdateBrothers comparison, while
            // LessonSkills uses LastUpdateMeta.
            BrotherIds = Utils.UpdateArrayNotZero(BrotherIds, meetInfo.BrotherIds, meetInfo.LastUpdateBrothers > LastUpdateBrothers);
            Room1StudentIds = Utils.UpdateArrayNotZero(Room1StudentIds, meetInfo.Room1StudentIds, meetInfo.LastUpdateBrothers > LastUpdateBrothers);
            Room2StudentIds = Utils.UpdateArrayNotZero(Room2StudentIds, meetInfo.Room2StudentIds, meetInfo.LastUpdateBrothers > LastUpdateBrothers);
            Room3StudentIds = Utils.UpdateArrayNotZero(Room3StudentIds, meetInfo.Room3StudentIds, meetInfo.LastUpdateBrothers > LastUpdateBrothers);
            LessonSkills = Utils.UpdateArrayNotZero(LessonSkills, meetInfo.LessonSkills, meetInfo.LastUpdateMeta > LastUpdateMeta);
            // For strings the current value wins if it is not empty; the other copy only fills
            // gaps.
            Lesson1 = StringUtils.GetFirstNotEmpty(Lesson1, meetInfo.Lesson1);
            Lesson2 = StringUtils.GetFirstNotEmpty(Lesson2, meetInfo.Lesson2);
            Lesson3 = StringUtils.GetFirstNotEmpty(Lesson3, meetInfo.Lesson3);
            Material = StringUtils.GetFirstNotEmpty(Material, meetInfo.Material);
            Comments = StringUtils.GetFirstNotEmpty(Comments, meetInfo.Comments);
        }

        public void CopyUpdatesFrom(MeetInfo newMeet)
        {
            // The Congress and District setters stamp LastUpdateStudents, but that stamp is
            // overwritten with the incoming value further down.
            Congress = newMeet.Congress;
            District = newMeet.District;
            Lesson1Type = newMeet.Lesson1Type;
            Lesson2Type = newMeet.Lesson2Type;
            Lesson3Type = newMeet.Lesson3Type;
            Lesson1Minutes = newMeet.Lesson1Minutes;
            Lesson2Minutes = newMeet.Lesson2Minutes;
            Lesson3Minutes = newMeet.Lesson3Minutes;
            Speech1Minutes = newMeet.Speech1Minutes;
            Speech2Minutes = newMeet.Speech2Minutes;
            // A song number of 0 or less in the incoming meet keeps the existing song.
            if (newMeet.Song1 > 0)
            {
                Song1 = newMeet.Song1;
            }

            if (newMeet.Song2 > 0)
            {
                Song2 = newMeet.Song2;
            }

            if (newMeet.Song3 > 0)
            {
                Song3 = newMeet.Song3;
            }

            Comments = newMeet.Comments;
            Material = newMeet.Material;
            PublicSpeek = newMeet.PublicSpeek;
            PublicSpeeker = newMeet.PublicSpeeker;
            SundayChairman1 = newMeet.SundayChairman1;
            SundayChairman2 = newMeet.SundayChairman2;
            SundayReader1 = newMeet.SundayReader1;
            SundayReader2 = newMeet.SundayReader2;
            SundayWatchtower1 = newMeet.SundayWatchtower1;
            SundayWatchtower2 = newMeet.SundayWatchtower2;
            // Passing true treats the incoming arrays as the newer side.
            BrotherIds = Utils.UpdateArrayNotZero(BrotherIds, newMeet.BrotherIds, true);
            Room1StudentIds = Utils.UpdateArrayNotZero(Room1StudentIds, newMeet.Room1StudentIds, true);
            Room2StudentIds = Utils.UpdateArrayNotZero(Room2StudentIds, newMeet.Room2StudentIds, true);
            Room3StudentIds = Utils.UpdateArrayNotZero(Room3StudentIds, newMeet.Room3StudentIds, true);
            LessonSkills = Utils.UpdateArrayNotZero(LessonSkills, newMeet.LessonSkills, true);
            LastUpdateBrothers = newMeet.LastUpdateBrothers;
            LastUpdateStudents = newMeet.LastUpdateStudents;
            // Drops the cached RoomInfo wrappers so they are rebuilt over the newly assigned
            // arrays.
            mainRoom = secondRoom = thirdRoom = null;
        }

        public void MarkAllForSync()
        {
            // Stamps both the student and the brother timestamps with the same instant, so
            // HasChanges becomes true for any LastSync earlier than now. LastUpdateMeta is left as
            // it is.
            LastUpdateStudents = LastUpdateBrothers = DateTime.UtcNow;
        }

        public bool Synced { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public bool HasChanges => LastUpdateStudents > MainSettings.Current.LastSync
                                  || LastUpdateBrothers > MainSettings.Current.LastSync
                                  || LastUpdateMeta > MainSettings.Current.LastSync;

        /// <summary>
        /// Looks up the meet for the Monday found from six days before today. Returns null when no
        /// such meet is stored.
        /// </summary>
        public static MeetInfo? CurrentMeet => MainSettings.FindMeetByDate((DateTime.Today.AddDays(-6).FindNearestMonday()));

        public int Lesson4Minutes { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public bool HasLesson2 => !Loaded || Lesson2Minutes > 0;

        [XmlIgnore]
        [JsonIgnore]
        public bool HasLesson3 => !Loaded || Lesson3Minutes > 0;

        [XmlIgnore]
        [JsonIgnore]
        public bool HasLesson4 => !Loaded || Lesson4Minutes > 0;

        [XmlIgnore]
        [JsonIgnore]
        public int StartWordsTime => IsOurMinistry2020 ? 1 : 3;
        [XmlIgnore]
        [JsonIgnore]
        public int EndWordsTime => 3;
        [XmlIgnore]
        [JsonIgnore]
        public int PearlsTime => IsOurMinistry2020 ? 10 : 8;

        public BindingList<CongregationNotificationInfo> Notifications { get; set; } = null!;
    
        [XmlIgnore]
        [JsonIgnore]
        public bool HasNotFilledLessons =>
            MainRoom.NotFilledStudents.Length != 0 ||
            MainSettings.Current.MaxAllowedRooms > 1 && SecondRoom.NotFilledStudents.Length != 0 ||
            MainSettings.Current.MaxAllowedRooms > 2 && ThirdRoom.NotFilledStudents.Length != 0;

        [XmlIgnore]
        [JsonIgnore]
        public bool HasAnyFilledLessons =>
            Room1StudentIds?.Any(s => s > 0) == true ||
            (MainSettings.Current.MaxAllowedRooms > 1 && Room2StudentIds?.Any(s => s > 0) == true) ||
            (MainSettings.Current.MaxAllowedRooms > 2 && Room3StudentIds?.Any(s => s > 0) == true);

        public LessonType? GetLessonType(LessonNumber lessonNumber) =>
            lessonNumber switch
            {
                LessonNumber.SkillsFirst => Lesson1Type,
                LessonNumber.SkillsSecond => Lesson2Type,
                LessonNumber.SkillsThird => Lesson3Type,
                LessonNumber.SkillsFourth => Lesson4Type,
                _ => null
            };
        public RoomInfo GetRoom(RoomNumber currentRoom) => currentRoom switch
        {
            RoomNumber.SecondRoom => SecondRoom,
            RoomNumber.ThirdRoom => ThirdRoom,
            _ => MainRoom
        };

        internal Student? GetBrother(StudentNumber studentNumber)
        {
            if (BrotherIds == null)
            {
                return null;
            }

            // A stored 0 means no one is assigned. An id not found in Students also gives null.
            var studentId = Utils.GetArrayValue(BrotherIds, (int)studentNumber);
            if (studentId == 0)
            {
                return null;
            }

            MainSettings.Current.Students.TryGetValue(studentId, out var student);

            return student;
        }

        internal void SetBrother(StudentNumber studentNumber, Student? student)
        {
            // The array is grown to 10 entries while existing ids are kept, so StudentNumber
            // values up to 9 can be written; a larger index would throw.
            if (BrotherIds == null)
            {
                BrotherIds = new int[10];
            }
            else if (BrotherIds.Length < 10)
            {
                var temp = new int[10];
                Array.Copy(BrotherIds, temp, BrotherIds.Length);
                BrotherIds = temp;
            }

            // A null student stores 0, which clears the role.
            BrotherIds[(int)studentNumber] = student?.Id ?? 0;
            // Announces both the role name and the "<role>Brother" property, matching the *Brother
            // getters above.
            OnPropertyChanged(studentNumber.ToString());
            OnPropertyChanged(studentNumber + "Brother");
            if (student != null)
            {
                // A new chairman also fills an empty second-chairman role. The recursive call is
                // made with Chairman2, so it does not cascade further.
                if (studentNumber == StudentNumber.Chairman && GetBrother(StudentNumber.Chairman2) == null)
                {
                    SetBrother(StudentNumber.Chairman2, student);
                }

                if (studentNumber == StudentNumber.Chairman && IsFirstLessonSkillEvolve)
                {
                    // When the first skills lesson counts as skill-evolve, the chairman is also
                    // placed into the first room's first skills slot.
                    MainRoom.SetStudent(LessonNumber.SkillsFirst, student);
                }
            }

            // A new chairman also fills an empty prayer role, through the same recursive path.
            if (student != null && studentNumber == StudentNumber.Chairman && GetBrother(StudentNumber.Prayer) == null)
            {
                SetBrother(StudentNumber.Prayer, student);
            }

            LastUpdateBrothers = DateTime.UtcNow;
        }

        internal void SetLessonSkill(LessonNumber lessonIdx, int skillNumber)
        {
            // Ensures five entries, keeping existing values. The slot is the lesson number's
            // integer value minus one, so values above 5 would throw.
            if (LessonSkills == null)
            {
                LessonSkills = new int[5];
            }

            if (LessonSkills.Length < 5)
            {
                var temp = new int[5];
                Array.Copy(LessonSkills, temp, LessonSkills.Length);
                LessonSkills = temp;
            }

            LessonSkills[(int)lessonIdx - 1] = skillNumber;
            LastUpdateMeta = DateTime.UtcNow;
        }

        public Skill? GetLessonSkill(LessonNumber lessonNumber)
        {
            // Returns null when the array is too short to hold this lesson's slot.
            if (LessonSkills == null || LessonSkills.Length < (int)lessonNumber)
            {
                return null;
            }

            var skillNumber = LessonSkills[(int)lessonNumber - 1];
            // Stored skill numbers are 1-based, so a stored 3 returns Skill.AllSkills[2], and 0
            // means no skill.
            return skillNumber == 0 ? null : Skill.AllSkills[skillNumber - 1];
        }

        public KeyValuePair<RoomNumber, LessonNumber>? FindStudent(Student student)
        {
            // Rooms are searched in order 1, 2, 3, and the first room containing the id wins.
            if (Room1StudentIds != null && Room1StudentIds.Contains(student.Id))
            {
                return new KeyValuePair<RoomNumber, LessonNumber>(RoomNumber.FirstRoom, GetStudentLessonNumber(Room1StudentIds, student.Id));
            }

            if (Room2StudentIds != null && Room2StudentIds.Contains(student.Id))
            {
                return new KeyValuePair<RoomNumber, LessonNumber>(RoomNumber.SecondRoom, GetStudentLessonNumber(Room2StudentIds, student.Id));
            }

            if (Room3StudentIds != null && Room3StudentIds.Contains(student.Id))
            {
                return new KeyValuePair<RoomNumber, LessonNumber>(RoomNumber.ThirdRoom, GetStudentLessonNumber(Room3StudentIds, student.Id));
            }

            return null;
        }

        private static LessonNumber GetStudentLessonNumber(int[] roomIds, int studentId)
        {
            // The lesson number is the array index plus one, so an id at index 2 gives the
            // LessonNumber with value 3. The fourth skills position is reported as its partner
            // position.
            var result = (LessonNumber)Array.IndexOf(roomIds, studentId) + 1;
            return result == LessonNumber.SkillsFourth ? LessonNumber.LessonPosSkillFourthParner : result;
        }

        public bool HasStudentToday(Student student)
        {
            // Checks role assignments and all three rooms, whatever MaxAllowedRooms is set to.
            if (BrotherIds != null && BrotherIds.Contains(student.Id))
            {
                return true;
            }

            if (Room1StudentIds != null && Room1StudentIds.Contains(student.Id))
            {
                return true;
            }

            if (Room2StudentIds != null && Room2StudentIds.Contains(student.Id))
            {
                return true;
            }

            if (Room3StudentIds != null && Room3StudentIds.Contains(student.Id))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region Object

        public override string ToString() => DisplayWeekFrom;

        /// <summary>
        /// Equality and hashing follow the culture-formatted week text, so two meets for the same
        /// week are equal. Changing WeekFrom while the object is in a hashed collection changes its
        /// hash.
        /// </summary>
        public override int GetHashCode() => DisplayWeekFrom.GetHashCode();

        public override bool Equals(object? obj) =>
            obj is MeetInfo other && other.DisplayWeekFrom == DisplayWeekFrom;

        #endregion

        public List<long> GetDuplicateBrotherIds()
        {
            var result = new List<long>();
            // Flags a chairman who also has a student slot in the first room, and a second
            // chairman who also has one in the second room.
            if (ChairmanBrother != null && Room1StudentIds != null && Room1StudentIds.Any(sId => sId == ChairmanBrother.Id))
            {
                result.Add(ChairmanBrother.Id);
            }

            if (Chairman2Brother != null && Room2StudentIds != null && Room2StudentIds.Any(sId => sId == Chairman2Brother.Id))
            {
                result.Add(Chairman2Brother.Id);
            }

            return result;
        }

        public MeetInfo Clone()
        {
            // A JSON round trip. Members marked JsonIgnore and non-public fields such as the
            // cached rooms are not copied, so the clone rebuilds them on demand.
            return JsonConvert.DeserializeObject<MeetInfo>(JsonConvert.SerializeObject(this))!;
        }

        /// <summary>
        /// Looks up the meet count weeks away from this one; a negative count looks back. Returns
        /// null when none is stored.
        /// </summary>
        public MeetInfo? GetNextWeek(int count) => MainSettings.FindMeetByDate(WeekFrom.AddDays(7 * count).Date);
    }
}
