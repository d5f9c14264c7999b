using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MelnoDex;
using Newtonsoft.Json;

namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// A student or brother of the congregation, with the history of his lessons.
    /// </summary>
    public class Student
    {
        public Student()
        {
        }

        /// <summary>
        /// With newId set, the student gets the next free Id at once.
        /// </summary>
        public Student(bool newId)
        {
            if (newId)
            {
                NewId();
            }
        }

        public int Id { get; set; }

        /// <summary>
        /// Matches the student on the sync server, so every new student gets its own.
        /// </summary>
        public Guid Uid { get; set; } = Guid.NewGuid();

        public string FullName { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public string SmallName => StringUtils.GetSmallNameFromFullName(FullName);

        public string Email { get; set; }
        public long? Phone { get; set; }
        public string Comments { get; set; }
        public bool IsMale { get; set; }
        public bool NotStudying { get; set; }
        public bool Deleted { get; set; }
        public StudyRules Rules { get; set; }
        public StudyFrequency Frequency { get; set; }
        public DateTime? PauseTill { get; set; }
        public DateTime LastUpdate { get; set; }

        public List<LessonHistory> LessonHistory { get; } = new List<LessonHistory>();

        [XmlIgnore]
        [JsonIgnore]
        public bool HasChanges => LastUpdate > MainSettings.Current.LastSync;

        /// <summary>
        /// Days from today back to the last lesson or the last pick (LastUpdate, stamped when the
        /// student is assigned), as a negative number, so that the student who waits longest
        /// sorts first and one just picked goes behind the others.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public int NoLessonDays =>
            (LessonHistory.Select(h => h.WeekFrom.Date).Concat(new[] { LastUpdate.Date }).Max() - DateTime.Today).Days;

        /// <summary>
        /// Takes the Id after the largest one in the settings.
        /// </summary>
        public void NewId()
        {
            Id = MainSettings.Current.Students.Count == 0 ? 1 : MainSettings.Current.Students.Keys.Max() + 1;
        }

        public bool HasRule(StudyRules rule) => (Rules & rule) == rule;

        /// <summary>
        /// Takes everything but the Id and Uid from a copy of this student, for example one from
        /// the sync server. The time stamp is copied last.
        /// </summary>
        public void CopyUpdatesFrom(Student student)
        {
            FullName = student.FullName;
            Email = student.Email;
            Phone = student.Phone;
            Comments = student.Comments;
            IsMale = student.IsMale;
            NotStudying = student.NotStudying;
            Deleted = student.Deleted;
            Rules = student.Rules;
            Frequency = student.Frequency;
            PauseTill = student.PauseTill;
            LessonHistory.Clear();
            LessonHistory.AddRange(student.LessonHistory);
            LastUpdate = student.LastUpdate;
        }

        public LessonHistory GetLessonHistory(DateTime weekFrom) =>
            LessonHistory.Find(h => h.WeekFrom.Date == weekFrom.Date);

        /// <summary>
        /// A lesson counts as validated when it is marked done or has comments.
        /// </summary>
        public bool IsLessonValidated(DateTime weekFrom)
        {
            var history = GetLessonHistory(weekFrom);
            return history != null && (history.Done == true || !string.IsNullOrWhiteSpace(history.Comments));
        }

        /// <summary>
        /// The comments of the last lesson before the week, null when there is none.
        /// </summary>
        public string GetPrevLessonComments(DateTime weekFrom) =>
            LessonHistory.Where(h => h.WeekFrom.Date < weekFrom.Date)
                         .OrderBy(h => h.WeekFrom)
                         .LastOrDefault()?.Comments;

        /// <summary>
        /// Returns the entry for this week, room and lesson, adding it when there is none.
        /// </summary>
        public LessonHistory AddHistory(DateTime weekFrom, RoomNumber roomNumber, LessonNumber lessonNumber)
        {
            var history = LessonHistory.Find(h => h.WeekFrom.Date == weekFrom.Date && h.RoomNumber == (int)roomNumber && h.SpeechNumber == (int)lessonNumber);
            if (history == null)
            {
                history = new LessonHistory { WeekFrom = weekFrom.Date, RoomNumber = (int)roomNumber, SpeechNumber = (int)lessonNumber };
                LessonHistory.Add(history);
            }

            return history;
        }

        /// <summary>
        /// Puts every student's history in week order.
        /// </summary>
        public static void SortAllHistories()
        {
            foreach (var student in MainSettings.AllCurrentStudents)
            {
                student.LessonHistory.Sort((a, b) => a.WeekFrom.CompareTo(b.WeekFrom));
            }
        }

        public override string ToString() => FullName;
    }
}
