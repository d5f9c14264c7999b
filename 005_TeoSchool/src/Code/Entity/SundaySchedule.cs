using System.Xml.Serialization;
using MelnoDex;
using Newtonsoft.Json;
using TeoSchool.Code.Entity.Base;

namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// The brothers of the weekend meeting, stored as student ids indexed by SundayTaskType.
    /// </summary>
    public class SundaySchedule : PropertyChangedItemBase
    {
        private int[] brotherIds = new int[6];

        public int[] BrotherIds
        {
            get => brotherIds;
            set => brotherIds = value ?? new int[6];
        }

        [XmlIgnore]
        [JsonIgnore]
        public Student Chairman => GetBrother(SundayTaskType.Chairman);

        [XmlIgnore]
        [JsonIgnore]
        public Student PublicSpeaker => GetBrother(SundayTaskType.PublicSpeaker);

        [XmlIgnore]
        [JsonIgnore]
        public Student WatchtowerHost => GetBrother(SundayTaskType.WatchtowerHost);

        [XmlIgnore]
        [JsonIgnore]
        public Student WatchtowerReader => GetBrother(SundayTaskType.WatchtowerReader);

        [XmlIgnore]
        [JsonIgnore]
        public Student Prayer => GetBrother(SundayTaskType.Prayer);

        [XmlIgnore]
        [JsonIgnore]
        public Student LastPray => GetBrother(SundayTaskType.LastPray);

        /// <summary>
        /// Null when nobody is assigned or the id is not among the known students.
        /// </summary>
        public Student GetBrother(SundayTaskType taskType)
        {
            var studentId = Utils.GetArrayValue(brotherIds, (int)taskType);
            if (studentId == 0)
            {
                return null;
            }

            MainSettings.Current.Students.TryGetValue(studentId, out var student);
            return student;
        }

        /// <summary>
        /// Null stores 0, which means unassigned.
        /// </summary>
        public void SetBrother(SundayTaskType taskType, Student student)
        {
            Utils.SetArrayValue(ref brotherIds, (int)taskType, student?.Id ?? 0);
            OnPropertyChanged(taskType.ToString());
        }
    }
}
