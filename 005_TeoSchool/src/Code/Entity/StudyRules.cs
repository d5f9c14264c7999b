/*
 * Bit flags for what a student may do, the lessons, rooms and brother parts, combined with | into
 * Student.Rules; HasRule is true only when every bit of the asked rule is set.
 */
using System;

namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// What a student may do. The names are also the Tags of the rule check boxes.
    /// </summary>
    [Flags]
    public enum StudyRules
    {
        None = 0,

        Lesson1 = 1 << 0,
        Lesson2 = 1 << 1,
        SecondLesson = Lesson2,
        Lesson3 = 1 << 2,
        Lesson4 = 1 << 3,
        FourthLesson = Lesson4,
        Partner = 1 << 4,
        OnlyPartner = Partner,

        MainRoom = 1 << 5,
        FirstRoom = MainRoom,
        SecondRoom = 1 << 6,
        ThirdRoom = 1 << 7,
        NoRoom = 1 << 8,

        Chairman = 1 << 9,
        BibleStudyLead = 1 << 10,
        MainSpeechTeller = 1 << 11,
        PearlsTeller = 1 << 12,
        Prayer = 1 << 13,
        Reader = 1 << 14,
        Speech = 1 << 15,
        PublicSpeech = 1 << 16,
        WatchtowerHost = 1 << 17,

        IsFirstSpeakInMeet = 1 << 18,
        IsSecondSpeakInMeet = 1 << 19,
        IsBibleStudyInMeet = 1 << 20,

        /// <summary>
        /// ~None sets all 32 bits, value -1, so HasRule passes for any rule.
        /// </summary>
        All = ~None,
    }
}
