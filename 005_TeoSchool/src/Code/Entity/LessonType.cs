namespace TeoSchool.Code.Entity
{
    /// <summary>
    /// The kind of a ministry lesson. The order is the order of the lesson type combo box.
    /// </summary>
    public enum LessonType
    {
        FirstSpeak = 0,
        SecondSpeak = 1,
        ThirdSpeak = 2,
        FourthSpeak = 3,
        BibleStudy = 4,
        Speak = 5,
        Other = 6,
        FirstSpeakVideo = 7,
        SecondSpeakVideo = 8,
        ThirdSpeakVideo = 9,
        FourthSpeakVideo = 10,
        BibleStudyVideo = 11,
    }

    public static class LessonTypeExtensions
    {
        /// <summary>
        /// A video is watched by everybody, so no student is assigned to it.
        /// </summary>
        public static bool IsVideo(this LessonType lessonType) => lessonType >= LessonType.FirstSpeakVideo;

        public static string GetDisplayName(this LessonType lessonType)
        {
            switch (lessonType)
            {
                case LessonType.FirstSpeak:
                    return "Первый разговор";
                case LessonType.SecondSpeak:
                    return "Повторное посещение";
                case LessonType.ThirdSpeak:
                    return "Второе повторное посещение";
                case LessonType.FourthSpeak:
                    return "Третье повторное посещение";
                case LessonType.BibleStudy:
                    return "Изучение Библии";
                case LessonType.Speak:
                    return "Речь";
                case LessonType.FirstSpeakVideo:
                    return "Первый разговор " + MeetInfo.VideoTypeDescription;
                case LessonType.SecondSpeakVideo:
                    return "Повторное посещение " + MeetInfo.VideoTypeDescription;
                case LessonType.ThirdSpeakVideo:
                    return "Второе повторное посещение " + MeetInfo.VideoTypeDescription;
                case LessonType.FourthSpeakVideo:
                    return "Третье повторное посещение " + MeetInfo.VideoTypeDescription;
                case LessonType.BibleStudyVideo:
                    return "Изучение Библии " + MeetInfo.VideoTypeDescription;
                default:
                    return "Другое";
            }
        }

        /// <summary>
        /// A short name for the lesson grid of the assignment slip. Null for a lesson of another
        /// kind, whose subject is shown instead.
        /// </summary>
        public static string GetSmallDisplayName(this LessonType lessonType)
        {
            switch (lessonType)
            {
                case LessonType.FirstSpeak:
                    return "Первый";
                case LessonType.SecondSpeak:
                    return "Повторное";
                case LessonType.ThirdSpeak:
                    return "Повторное 2";
                case LessonType.FourthSpeak:
                    return "Повторное 3";
                case LessonType.BibleStudy:
                    return "Изучение";
                case LessonType.Speak:
                    return "Речь";
                default:
                    return lessonType.IsVideo() ? "Видео" : null;
            }
        }
    }
}
