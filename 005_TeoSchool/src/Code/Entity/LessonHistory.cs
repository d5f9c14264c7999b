using System;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// A lesson a student gave: the week, room and part, with the counsel he got. The student
    /// and partner themselves are stored in the week's room ids.
    /// </summary>
    public class LessonHistory
    {
        public DateTime WeekFrom { get; set; }

        /// <summary>
        /// The part, a LessonNumber value.
        /// </summary>
        public int SpeechNumber { get; set; }

        /// <summary>
        /// The room, a RoomNumber value.
        /// </summary>
        public int RoomNumber { get; set; }

        /// <summary>
        /// The counsel point worked on, 1-based in Lesson.LessonOrSkills; 0 when none.
        /// </summary>
        public int LessonNumber { get; set; }

        private string partnerName;

        /// <summary>
        /// The partner's name: the week's partner, else the name the versions before room ids
        /// stored.
        /// </summary>
        public string PartnerName
        {
            get => Partner?.FullName ?? partnerName;
            set => partnerName = value;
        }

        public string Comments { get; set; }
        public bool? Done { get; set; }
        public bool Impromptu { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public RoomNumber CurrentRoom => (RoomNumber)RoomNumber;

        /// <summary>
        /// The stored week, null when the settings have no such week.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public MeetInfo CurrentMeet => MainSettings.Current.Meets.TryGetValue(WeekFrom.Date, out var meet) ? meet : null;

        [XmlIgnore]
        [JsonIgnore]
        public Student Partner => CurrentMeet?.GetRoom(CurrentRoom).GetPartner((LessonNumber)SpeechNumber);

        [XmlIgnore]
        [JsonIgnore]
        public Lesson Lesson => LessonNumber > 0 ? Lesson.LessonOrSkills.ElementAtOrDefault(LessonNumber - 1) : null;

        [XmlIgnore]
        [JsonIgnore]
        public Skill Skill => CurrentMeet?.GetLessonSkill((LessonNumber)SpeechNumber);

        [XmlIgnore]
        [JsonIgnore]
        public string CurrentMaterial => CurrentMeet?.GetLessonInfo((LessonNumber)SpeechNumber, CurrentRoom).CurrentMaterial;

        /// <summary>
        /// The skill, or before 2019 the counsel point, worked on.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string DisplayName => Skill?.FullName ?? Lesson?.FullName;
    }
}
