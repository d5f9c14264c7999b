/*
 * Picks the worksheet parser by the year of the meet's WeekFrom: 2024 on, 2021 to 2023, otherwise
 * the 2019 parser, which takes its language from the main settings rather than the language
 * argument.
 */
using TeoSchool.Code.Entity;

namespace TeoSchool.Code
{
    internal static class WorksheetExtractorFactory
    {
        public static WorksheetExtractor CreateExtractor(MeetInfo checkMeet, string html, TeoSchool.Code.Parser.IJwLanguage language)
        {
            var currentMeetYear = checkMeet.WeekFrom.Year;
            if (currentMeetYear >= 2024)
            {
                return new Parser.Worksheet2024Extractor(html, currentMeetYear, language);
            }
            if ( currentMeetYear > 2020 )
            {
                return new Parser.Worksheet2021Extractor( html, currentMeetYear, language );
            }
            return new Worksheet2019Extractor( html, currentMeetYear );
        }
    }
}
