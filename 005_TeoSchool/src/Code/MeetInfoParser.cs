using System;
using System.Linq;
using System.Text;
using System.Windows;
using TeoSchool.Code.Entity;

namespace TeoSchool.Code
{
    /// <summary>
    /// Developer tool behind MeetParserWindow: runs the worksheet extractor of the current week's
    /// year on a page copied to the clipboard and lists what it found.
    /// </summary>
    public class MeetInfoParser
    {
        /// <summary>
        /// Reads the copied page (its HTML when the clipboard has it, else its text) and returns
        /// the week, songs, lessons and speeches the extractor found in it.
        /// </summary>
        public string Parse()
        {
            var html = Clipboard.ContainsText(TextDataFormat.Html)
                ? Clipboard.GetText(TextDataFormat.Html)
                : Clipboard.GetText();
            var extractor = WorksheetExtractorFactory.CreateExtractor(MeetInfo.CurrentMeet, html, MainSettings.Current.Lang);
            if (!extractor.IsValid) return "Не удалось разобрать встречу.";

            var result = new StringBuilder();
            result.AppendLine($"{extractor.WeekFrom:dd.MM.yyyy}");
            result.AppendLine("Песни: " + string.Join(", ", extractor.Songs));
            foreach (var lesson in extractor.ValidLessons)
                result.AppendLine($"{lesson.Number} ({lesson.Type}, {lesson.Minutes} мин., навык {lesson.LessonSkill}): {lesson.Subject}");
            foreach (var speech in extractor.ChristianLivingSpeeches)
                result.AppendLine($"{speech.Subject} ({speech.Minutes} мин.)");
            return result.ToString();
        }

        /// <summary>
        /// Lists each distinct character of the text once with its code, e.g. "а\t0430", so
        /// characters such as the no-break space 00A0 can be found for the regexes.
        /// </summary>
        public string GetCharDictionary(string text)
        {
            return string.Join(Environment.NewLine, (text ?? string.Empty).Distinct().OrderBy(c => c)
                .Select(c => $"{c}\t{(int)c:X4}"));
        }
    }
}
