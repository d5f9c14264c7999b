namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// A part of the ministry school. A room's id array holds the student of part n at index
    /// n - 1 and the partner at index n + 4.
    /// </summary>
    public enum LessonNumber
    {
        Empty = 0,
        FirstBibleReading = 1,
        /// <summary>
        /// Parts above this one are the ministry lessons with a skill.
        /// </summary>
        SpeechFrom20xxMinistry = FirstBibleReading,
        SkillsFirst = 2,
        SkillsSecond = 3,
        SkillsThird = 4,
        SkillsFourth = 5,
        /// <summary>
        /// The partner of the fourth ministry lesson.
        /// </summary>
        LessonPosSkillFourthParner = 6,
    }
}
