/*
 * Parses worksheet HTML for meetings up to 2020: the week start comes from the page title, and the
 * lessons from the ministry list, with a Bible-reading entry first. It plugs into
 * WorksheetExtractor, whose constructor calls these overrides, and takes its language from the
 * main settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MelnoDex;
using TeoSchool.Annotations;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Parser;

namespace TeoSchool.Code
{
    public class Worksheet2019Extractor : WorksheetExtractor
    {
        private static readonly Regex MeetTitleHtmlRegex = new Regex( @"<title>(\d+)[-—]\d+\s+(\w+)</title>", RegexOptions.IgnoreCase );
        private static readonly Regex MeetTitle2HtmlRegex = new Regex( @"<title>(\d+)\s*([\w]+)\s*(\d{4}[\w\s]+)?[—-]+\s*\d+\s*[\w\s\d]+<\/title>", RegexOptions.IgnoreCase );

        public Worksheet2019Extractor( [NotNull] string html, int currentMeetYear )
            : base( html, currentMeetYear, MainSettings.Current.Lang )
        {
        }

        public override DateTime? FindWeekFrom()
        {
            // Two title layouts are tried in turn; in both, group 1 is the first day number and
            // group 2 the month word, e.g. "<title>7-13 X</title>" gives day 7. The year is taken
            // from CurrentMeetYear, not from the title.
            Match m = MeetTitleHtmlRegex.Match( Html );
            if ( !m.Success )
            {
                m = MeetTitle2HtmlRegex.Match( Html );
            }
            if ( !m.Success )
            {
                return null;
            }
            // ParseExact throws FormatException when the normalized month name does not parse in
            // the current UI culture.
            var result = DateTime.ParseExact( m.Groups[ 1 ].Value + " " + DateUtils.GetValidMonthName( m.Groups[ 2 ].Value ) + " " + CurrentMeetYear, "d MMM yyyy", CultureInfo.CurrentUICulture );
            return result.Date;
        }

        protected override List<MeetLesson> ExtractLessons()
        {
            // A lazy match from the ministry marker to the first closing list tag limits the
            // search to that one list; when it is absent, the null result makes Parse report
            // failure.
            Match m = Regex.Match( Html, "ministry\".*?</ul", RegexOptions.IgnoreCase | RegexOptions.Singleline );
            if ( !m.Success )
            {
                return null;
            }
            var meetLessons = new List<MeetLesson>( 5 );
            // Durations come from the "(N мин" markers in order, so the i-th marker pairs with the
            // i-th list item; a missing marker gives 0 minutes.
            MatchCollection mc1 = Regex.Matches( m.Value, @"[(](\d+)\s*мин", RegexOptions.Singleline );
            List<Match> mc = Regex.Matches( m.Value, @"<li>.+?(?=</li)", RegexOptions.IgnoreCase | RegexOptions.Singleline ).OfType<Match>().ToList();
            string bibleLesson = Regex.Match( Html, @"Чтение Библии (.+?)</p>" ).Groups[ 1 ].Value;
            // The reading material is the text of the first link in the fragment after the
            // Bible-reading label; a failed match yields an empty string.
            BibleReadMaterial = Regex.Match( bibleLesson, @">([^<]+)</a" ).Groups[ 1 ].Value;

            meetLessons.Add( new MeetLesson { Number = LessonNumber.FirstBibleReading, LessonSkill = ExtractLessonSkill( bibleLesson ) ?? 0 } );

            // Four lessons always follow the reading, five entries in all, which ExtractMainFields
            // depends on when it reads Lessons[1] to Lessons[4].
            for ( int i = 0; i < 4; i++ )
            {
                var meetLesson = new MeetLesson {
                    Number = (LessonNumber)i + 2,
                    Minutes = mc1.Count > i ? Convert.ToInt32( mc1[ i ].Groups[ 1 ].Value ) : 0,
                    Subject = ExtractLessonType( mc, i ),
                    Material = ExtractLessonMaterial( mc, i ),
                    LessonSkill = ExtractLessonSkill( mc, i ) ?? 0
                };
                meetLessons.Add( meetLesson );
            }
            return meetLessons;
        }
    }
}
