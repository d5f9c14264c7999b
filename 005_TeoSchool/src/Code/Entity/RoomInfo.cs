using System.Collections.Generic;
using MelnoDex;

namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// The students and partners of one room of a week, read from and written to the week's id
    /// array for that room: the student of part n at index n - 1, the partner at index n + 4.
    /// </summary>
    public class RoomInfo
    {
        private const int PartnerOffset = 4;
        private readonly MeetInfo meet;
        private readonly RoomNumber roomNumber;

        public RoomInfo(MeetInfo meet, RoomNumber roomNumber)
        {
            this.meet = meet;
            this.roomNumber = roomNumber;
        }

        private int[] StudentIds
        {
            get => roomNumber switch
            {
                RoomNumber.SecondRoom => meet.Room2StudentIds,
                RoomNumber.ThirdRoom => meet.Room3StudentIds,
                _ => meet.Room1StudentIds
            };
            set
            {
                switch (roomNumber)
                {
                    case RoomNumber.SecondRoom:
                        meet.Room2StudentIds = value;
                        break;
                    case RoomNumber.ThirdRoom:
                        meet.Room3StudentIds = value;
                        break;
                    default:
                        meet.Room1StudentIds = value;
                        break;
                }
            }
        }

        public Student Student1 { get => GetStudent(LessonNumber.FirstBibleReading); set => SetStudent(LessonNumber.FirstBibleReading, value); }
        public Student Student2 { get => GetStudent(LessonNumber.SkillsFirst); set => SetStudent(LessonNumber.SkillsFirst, value); }
        public Student Student3 { get => GetStudent(LessonNumber.SkillsSecond); set => SetStudent(LessonNumber.SkillsSecond, value); }
        public Student Student4 { get => GetStudent(LessonNumber.SkillsThird); set => SetStudent(LessonNumber.SkillsThird, value); }
        public Student Student5 { get => GetStudent(LessonNumber.SkillsFourth); set => SetStudent(LessonNumber.SkillsFourth, value); }

        public Student Partner2 { get => GetPartner(LessonNumber.SkillsFirst); set => SetPartner(LessonNumber.SkillsFirst, value); }
        public Student Partner3 { get => GetPartner(LessonNumber.SkillsSecond); set => SetPartner(LessonNumber.SkillsSecond, value); }
        public Student Partner4 { get => GetPartner(LessonNumber.SkillsThird); set => SetPartner(LessonNumber.SkillsThird, value); }
        public Student Partner5 { get => GetPartner(LessonNumber.SkillsFourth); set => SetPartner(LessonNumber.SkillsFourth, value); }

        public string Student1DisplayName => GetStudentDisplayInfo(LessonNumber.FirstBibleReading);
        public string Student2DisplayName => GetStudentDisplayInfo(LessonNumber.SkillsFirst);
        public string Student3DisplayName => GetStudentDisplayInfo(LessonNumber.SkillsSecond);
        public string Student4DisplayName => GetStudentDisplayInfo(LessonNumber.SkillsThird);
        public string Student5DisplayName => GetStudentDisplayInfo(LessonNumber.SkillsFourth);

        /// <summary>
        /// The parts of this week that still need a student, by the rules of IsValidWeek: the
        /// Bible reading only in the first room, and lessons that have a type and are no video.
        /// </summary>
        public LessonNumber[] NotFilledStudents
        {
            get
            {
                var result = new List<LessonNumber>();
                if (meet.SkipWeek || meet.Congress)
                {
                    return result.ToArray();
                }

                if (roomNumber == RoomNumber.FirstRoom && Student1 == null)
                {
                    result.Add(LessonNumber.FirstBibleReading);
                }

                for (var lessonNumber = LessonNumber.SkillsFirst; lessonNumber <= LessonNumber.SkillsFourth; lessonNumber++)
                {
                    if (meet.GetLessonType(lessonNumber) is { } lessonType && !lessonType.IsVideo() && GetStudent(lessonNumber) == null)
                    {
                        result.Add(lessonNumber);
                    }
                }

                return result.ToArray();
            }
        }

        public Student GetStudent(LessonNumber lessonNumber) => FindStudent((int)lessonNumber - 1);

        public Student GetPartner(LessonNumber lessonNumber) => FindStudent((int)lessonNumber + PartnerOffset);

        public void SetStudent(LessonNumber lessonNumber, Student student) => SetStudentId((int)lessonNumber - 1, student);

        public void SetPartner(LessonNumber lessonNumber, Student student) => SetStudentId((int)lessonNumber + PartnerOffset, student);

        /// <summary>
        /// The text of the part's cell: "(просмотр видео)" for a video, the student's short name
        /// with the partner's after a slash, or null when nobody is assigned.
        /// </summary>
        public string GetStudentDisplayInfo(LessonNumber lessonNumber)
        {
            if (meet.IsVideoLesson(lessonNumber))
            {
                return MeetInfo.VideoTypeDescription;
            }

            var student = GetStudent(lessonNumber);
            if (student == null)
            {
                return null;
            }

            var partner = GetPartner(lessonNumber);
            return partner == null ? student.SmallName : student.SmallName + " / " + partner.SmallName;
        }

        private Student FindStudent(int index)
        {
            var ids = StudentIds;
            if (ids == null || index < 0)
            {
                return null;
            }

            var studentId = Utils.GetArrayValue(ids, index);
            if (studentId == 0)
            {
                return null;
            }

            MainSettings.Current.Students.TryGetValue(studentId, out var student);
            return student;
        }

        /// <summary>
        /// The array grows as needed; null stores 0. The change is stamped for sync.
        /// </summary>
        private void SetStudentId(int index, Student student)
        {
            var ids = StudentIds ?? new int[5];
            Utils.SetArrayValue(ref ids, index, student?.Id ?? 0);
            StudentIds = ids;
            meet.LastUpdateStudents = System.DateTime.UtcNow;
        }
    }
}
