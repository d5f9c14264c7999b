/*
 * Base for parsing one meeting worksheet's HTML into songs, lessons and Christian-living speeches
 * and copying them into a MeetInfo. The constructor runs Parse at once, which calls the derived
 * FindWeekFrom and ExtractLessons plus the overridable song and speech extractors, so overrides
 * run before any derived constructor body. Parse results are reported through IsValid;
 * FillMeetInfoData is called separately and assumes a successful parse, since it indexes songs,
 * speeches and lessons directly. The language's culture is also assigned to the shared
 * MeetResources.Culture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MelnoDex;
using MelnoDex.Common;
using TeoSchool.Annotations;
using TeoSchool.Code.Entity;
using TeoSchool.Code.Parser;
using TeoSchool.Properties;

namespace TeoSchool.Code
{
    public abstract class WorksheetExtractor
    {
        public const int MaxLessonCount = 4;
        public const int ChristianLivingSpeechMinutes = 15;
        public const string ChristianLivingSpeechNotExists = " - ";

        /// <summary>
        /// Starts true; cleared by a failed Parse or by ExtractSongs when the song count is not
        /// three, and stays false even if Parse then succeeds.
        /// </summary>
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// Начало недели
        /// </summary>
        public DateTime WeekFrom { get; set; }

        public int[] Songs
        {
            get;
            protected set;
        }

        public List<MeetLesson> Lessons { get; private set; }

        /// <summary>
        /// Lessons whose Number is Empty are placeholders and are left out here, as they are in
        /// UpdateLessonSkills.
        /// </summary>
        public IEnumerable<MeetLesson> ValidLessons => Lessons.Where( x => x.Number != LessonNumber.Empty );

        public List<ChristianLivingSpeech> ChristianLivingSpeeches { get; private set; }

        public virtual string TreasuresSubject => Regexs.TreasuresSubject.Match( Html ).Groups[ 1 ].Value.GetInnerHtmlText();

        public virtual string BibleReadMaterial { get; protected set; }

        public virtual string Material => Regexs.Material.Match( Html ).Groups[ 1 ].Value.GetInnerHtmlText();

        protected string Html { get; set; }
        protected int CurrentMeetYear { get; set; }
        public IJwLanguage Language { get; }
        protected CultureInfo CurrentCulture => Language.GetCultureInfo();
        protected WorksheetRegex Regexs { get; }

        protected WorksheetExtractor( [NotNull] string html, int currentMeetYear, IJwLanguage language )
        {
	        Html = html ?? throw new ArgumentNullException( nameof( html ) );
            CurrentMeetYear = currentMeetYear;
	        Language = language;
	        // MeetResources.Culture is static, so creating an extractor changes the resource
	        // culture for every later lookup.
	        MeetResources.Culture = CurrentCulture;
            Regexs = new WorksheetRegex();

            // A failed parse can leave Lessons or ChristianLivingSpeeches null; the object is
            // still created, so callers must check IsValid.
            if ( !Parse() )
            {
                IsValid = false;
            }
        }

        public void FillMeetInfoData( MeetInfo meetInfo )
        {
            // Fields are filled before skills and before Loaded and LastUpdateMeta are set; if
            // extraction throws, the exception propagates and the meet is not marked loaded.
            TryExtractMainFields( meetInfo );
            UpdateLessonSkills( meetInfo );
            meetInfo.Loaded = true;
            meetInfo.LastUpdateMeta = DateTime.UtcNow;
        }

        private void UpdateLessonSkills( MeetInfo meetInfo )
        {
            foreach ( var meetLesson in Lessons.Where( meetLesson => meetLesson.Number != LessonNumber.Empty ) )
            {
                // A lesson with no skill found carries 0 here, since the extractors coalesce a
                // null skill to 0.
                meetInfo.SetLessonSkill( meetLesson.Number, meetLesson.LessonSkill );
            }
        }

        private void TryExtractMainFields( MeetInfo meetInfo )
        {
            try
            {
                ExtractMainFields( meetInfo );
            }
            catch ( Exception ex )
            {
                // The failure is logged wrapped with the meet's week, then rethrown unchanged so
                // the caller still gets the original exception.
                LogFile.Default.WriteException( new MeetParserException( string.Format( "Error while extracting main fields from worksheet {0}", meetInfo.WeekFrom ), ex ) );
                throw;
            }
        }

        private void ExtractMainFields( MeetInfo meetInfo )
        {
            // Requires three songs, at least one speech and at least five lessons; fewer makes
            // these indexers throw. Lessons[0] is not copied below; in Worksheet2019Extractor it
            // is the Bible reading.
            meetInfo.Song1 = Songs[ 0 ];
            meetInfo.Song2 = Songs[ 1 ];
            meetInfo.Song3 = Songs[ 2 ];

            // Ваши сокровища с Божьего Слова
            meetInfo.ThreasuresSubject = TreasuresSubject;
            meetInfo.BibleReadMaterial = BibleReadMaterial;

            // От испытания к испытанию
            meetInfo.Material = Material;

            // Речь
            meetInfo.Speech1Minutes = ChristianLivingSpeeches[ 0 ].Minutes;
            meetInfo.Speech1 = ChristianLivingSpeeches[ 0 ].Material;
            meetInfo.Speech1Subject = ChristianLivingSpeeches[ 0 ].Subject;
            meetInfo.Speech2 = ChristianLivingSpeeches.Count > 1 ? ChristianLivingSpeeches[ 1 ]?.Material : null;
            // The second subject is kept only when that speech has positive minutes, otherwise the
            // " - " placeholder is stored; a 15-minute first speech leaves 0 minutes, so the
            // placeholder is used.
            meetInfo.Speech2Subject = ( ( ChristianLivingSpeeches.Count > 1 && ChristianLivingSpeeches[ 1 ]?.Minutes > 0 ) ? ChristianLivingSpeeches[ 1 ]?.Subject : null ) ?? ChristianLivingSpeechNotExists;

            meetInfo.Lesson1Subject = Lessons[ 1 ].Subject;
            meetInfo.Lesson2Subject = Lessons[ 2 ].Subject;
            meetInfo.Lesson3Subject = Lessons[ 3 ].Subject;
            meetInfo.Lesson4Subject = Lessons[ 4 ].Subject;

            meetInfo.Lesson1Minutes = Lessons[ 1 ].Minutes;
            meetInfo.Lesson2Minutes = Lessons[ 2 ].Minutes;
            meetInfo.Lesson3Minutes = Lessons[ 3 ].Minutes;
            meetInfo.Lesson4Minutes = Lessons[ 4 ].Minutes;

            // Служение проповеднику
            meetInfo.Lesson1Material = Lessons[ 1 ].Material;
            meetInfo.Lesson2Material = Lessons[ 2 ].Material;
            meetInfo.Lesson3Material = Lessons[ 3 ].Material;
            meetInfo.Lesson4Material = Lessons[ 4 ].Material;

            // Типы уроков
            meetInfo.Lesson1Type = Lessons[ 1 ].Type;
            meetInfo.Lesson2Type = Lessons[ 2 ].Type;
            meetInfo.Lesson3Type = Lessons[ 3 ].Type;
            meetInfo.Lesson4Type = Lessons[ 4 ].Type;
        }

        [SuppressMessage( "ReSharper", "MethodTooLong" )]
        internal bool Parse()
        {
            var result = FindWeekFrom();
            if ( null == result )
            {
                return false;
            }
            // IsValid is checked after FindWeekFrom, so an override that clears it there stops
            // parsing before any other field is extracted.
            if ( !IsValid ) //всё, собрание в этом году ещё не загрузилось. Пропускаем
            {
                return false;
            }
            WeekFrom = result.Value;
            Songs = ExtractSongs();
            Lessons = ExtractLessons();
            ChristianLivingSpeeches = ExtractChristianLivingSpeeches();

            // Songs are not part of this result; a wrong song count shows only through IsValid.
            return Lessons != null && ChristianLivingSpeeches != null;
        }

        public abstract DateTime? FindWeekFrom();

        protected virtual int[] ExtractSongs()
        {
            MatchCollection mc = Regexs.Song.Matches( Html );
            var songs = new int[ mc.Count ];
            for ( int i = 0; i < mc.Count; i++ )
            {
                // Group 1 of each Song match, trimmed, becomes the song number in match order.
                songs[ i ] = ParseSongNumber( mc[ i ].Groups[ 1 ].Value.Trim() );
            }
            if ( songs.Length != 3 )
            {
                IsValid = false;
            }
            return songs;
        }

        private int ParseSongNumber( string songName )
        {
            if ( int.TryParse( songName, out int result ) )
            {
                return result;
            }

            // Names that are not plain integers fall back to the number ExtractNumberFromString
            // finds, or 0 when it returns null.
            return songName.ExtractNumberFromString() ?? 0;
        }

        protected abstract List<MeetLesson> ExtractLessons();

        protected virtual List<ChristianLivingSpeech> ExtractChristianLivingSpeeches()
        {
            Match m = Regexs.ChristianLiving.Match( Html );
            if ( !m.Success )
            {
                return null;
            }
            MatchCollection mc = Regexs.ChristianLivingSpeech.Matches( m.Value );
            // At least two speech matches are needed; only the first two are used and any further
            // ones are ignored.
            if ( mc.Count < 2 )
            {
                return null;
            }
            var chls = new List<ChristianLivingSpeech>();

            ChristianLivingSpeech chl1 = new ChristianLivingSpeech( Convert.ToInt32( mc[ 0 ].Groups[ 2 ].Value ), mc[ 0 ].Groups[ 1 ].Value.GetInnerHtmlText(),
                ( ">" + mc[ 0 ].Groups[ 3 ].Value + "<" ).GetInnerHtmlText() );
            chls.Add( chl1 );
            if ( mc.Count >= 2 )
            {
                // The second speech's minutes are derived, not read: 15 minus the first, so a
                // 10-minute first speech gives 5.
                chls.Add( new ChristianLivingSpeech( ChristianLivingSpeechMinutes - chl1.Minutes, mc[ 1 ].Groups[ 1 ].Value.GetInnerHtmlText(),
                    ( ">" + mc[ 1 ].Groups[ 3 ].Value + "<" ).GetInnerHtmlText() ) );
            }
            return chls;
        }

        protected int? ExtractLessonSkill( List<Match> matches, int idx )
        {
            // A missing list item gives null, which callers turn into 0.
            return matches.Count <= idx ? null : ExtractLessonSkill( matches[ idx ].Value );
        }

        protected int? ExtractLessonSkill( string matchValue )
        {
            if ( matchValue == null )
            {
                return null;
            }

			// hack for train on meets worksheet using
			Match m = Regex.Match( matchValue, @"<em>th\s*</em>[\w\s]+\s+(\d{1,2})" );

            // Patterns are tried in order and the first success wins; the later ones take a one-
            // or two-digit number between tags, optionally in parentheses, so ">(7)<" gives 7, or
            // one followed by ")<a".
            if ( !m.Success )
            {
                m = Regexs.LessonSkillPart.Match( matchValue );
            }
            if ( !m.Success )
            {
                m = Regex.Match( matchValue, @">[(]?(\d{1,2})[)]?<" );
            }
            if ( !m.Success )
            {
                m = Regex.Match( matchValue, @"(\d{1,2})[)]<a" );
            }
            return m.Success ? m.Groups[ 1 ].Value.ConvertToInt() : (int?)null;
        }

        protected static string ExtractLessonType( List<Match> matches, int idx )
        {
            if ( matches.Count <= idx )
            {
                return null;
            }

            // The type is the text of the first <strong> element, tags removed and trimmed; null
            // when the item has none.
            var m = Regex.Match( matches[ idx ].Value, @"<strong>(?<Name>[^<]+)<\/strong>" );
            return m.Success ? m.Groups[ "Name" ].Value.RemoveHtmlTagsText().Trim() : null;
        }

        protected static string ExtractLessonMaterial( List<Match> matches, int idx )
        {
            if ( matches.Count <= idx )
            {
                return null;
            }
            // The material is the rest of the line after the first ")" following </strong>, which
            // must be followed by "." or ":"; "<strong>Talk</strong> (3 min.): Text" gives "Text".
            var m = Regex.Match( matches[ idx ].Value, @"<\/strong>[^)]+\)[.:]\s*(?<Material>.+)" );
            return m.Success ? m.Groups[ "Material" ].Value.RemoveHtmlTagsText().Trim() : null;
        }
    }
}
