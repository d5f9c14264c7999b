namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// A brother's part of the weekend meeting: the index into SundaySchedule.BrotherIds. The
    /// names are also SundaySchedule property names.
    /// </summary>
    public enum SundayTaskType
    {
        Chairman = 0,
        PublicSpeaker = 1,
        WatchtowerHost = 2,
        WatchtowerReader = 3,
        Prayer = 4,
        LastPray = 5,
    }
}
