using System;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code
{
    /// <summary>
    /// One part of a week in one room: who takes it and what it is about.
    /// </summary>
    public class StudentLessonInfo
    {
        private const string BibleReading = "Чтение Библии";

        public StudentLessonInfo(MeetInfo meetInfo, LessonNumber lessonNumber, RoomNumber roomNumber)
        {
            CurrentMeetInfo = meetInfo;
            LessonNumber = lessonNumber;
            RoomNumber = roomNumber;
        }

        public MeetInfo CurrentMeetInfo { get; }
        public LessonNumber LessonNumber { get; }
        public RoomNumber RoomNumber { get; }

        public DateTime WeekFrom => CurrentMeetInfo.WeekFrom;

        public RoomInfo Room => CurrentMeetInfo.GetRoom(RoomNumber);

        public Student Student => Room.GetStudent(LessonNumber);

        public Student Partner => Room.GetPartner(LessonNumber);

        /// <summary>
        /// The student's entry for this part. A student assigned without one gets an entry that
        /// is not added to his history. Null when nobody is assigned.
        /// </summary>
        public LessonHistory LessonHistory => Student == null
            ? null
            : Student.LessonHistory.Find(h => h.WeekFrom.Date == WeekFrom.Date && h.SpeechNumber == (int)LessonNumber && h.RoomNumber == (int)RoomNumber)
              ?? new LessonHistory { WeekFrom = WeekFrom, SpeechNumber = (int)LessonNumber, RoomNumber = (int)RoomNumber };

        public string CurrentSubject => LessonNumber switch
        {
            LessonNumber.FirstBibleReading => BibleReading,
            LessonNumber.SkillsFirst => CurrentMeetInfo.Lesson1Subject,
            LessonNumber.SkillsSecond => CurrentMeetInfo.Lesson2Subject,
            LessonNumber.SkillsThird => CurrentMeetInfo.Lesson3Subject,
            LessonNumber.SkillsFourth => CurrentMeetInfo.Lesson4Subject,
            _ => null
        };

        public string CurrentMaterial => LessonNumber switch
        {
            LessonNumber.FirstBibleReading => CurrentMeetInfo.BibleReadMaterial,
            LessonNumber.SkillsFirst => CurrentMeetInfo.Lesson1Material,
            LessonNumber.SkillsSecond => CurrentMeetInfo.Lesson2Material,
            LessonNumber.SkillsThird => CurrentMeetInfo.Lesson3Material,
            LessonNumber.SkillsFourth => CurrentMeetInfo.Lesson4Material,
            _ => null
        };

        /// <summary>
        /// The name of the lesson's type, or its subject when it has no type.
        /// </summary>
        public string SpeechDisplayName => LessonNumber == LessonNumber.FirstBibleReading
            ? BibleReading
            : CurrentMeetInfo.GetLessonType(LessonNumber)?.GetDisplayName() ?? CurrentSubject;

        /// <summary>
        /// The Bible reading and talks are for brothers only.
        /// </summary>
        public bool IsOnlyForMale => LessonNumber == LessonNumber.FirstBibleReading || CurrentMeetInfo.GetLessonType(LessonNumber) == LessonType.Speak;

        public StudyRules StudyRules => GetStudyRules(RoomNumber, LessonNumber);

        /// <summary>
        /// The rules a student needs for this part: the room's and the lesson's.
        /// </summary>
        public static StudyRules GetStudyRules(RoomNumber roomNumber, LessonNumber lessonNumber)
        {
            var lessonRules = lessonNumber switch
            {
                LessonNumber.FirstBibleReading => StudyRules.Lesson1,
                LessonNumber.SkillsFirst => StudyRules.Lesson2,
                LessonNumber.SkillsSecond => StudyRules.Lesson3,
                _ => StudyRules.Lesson4
            };
            return roomNumber.GetRoomRules() | lessonRules;
        }
    }
}
