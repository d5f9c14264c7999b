namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// A brother's part of the meeting: the index into MeetInfo.BrotherIds. The names are also
    /// MeetInfo property names.
    /// </summary>
    public enum StudentNumber
    {
        Chairman = 0,
        Chairman2 = 1,
        BibleStudyTeller = 2,
        MainSpeechTeller = 3,
        PearlsTeller = 4,
        Prayer = 5,
        Prayer2 = 6,
        BibleReader = 7,
        Speech1 = 8,
        Speech2 = 9,
    }
}
