/*
 * Reads a worksheet page in the older HTML layout with regular expressions only. The week start
 * comes from the page title. The ministry list gives a Bible reading plus four numbered lessons,
 * and the Christian living list gives up to two talks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelnoDex;
using MelnoDex.Common;
using TeoSchool.Annotations;
using TeoSchool.Code.Parser;
using TeoSchool.Properties;

namespace TeoSchool.Code.Parser
{
	public class Worksheet2021Extractor : WorksheetExtractor
	{
		public Worksheet2021Extractor([NotNull] string html, int currentMeetYear, IJwLanguage language) : base(html, currentMeetYear, language)
		{
		}

		public override DateTime? FindWeekFrom()
		{
			// The second title pattern is tried when the first fails. Both supply the day in group
			// 1 and the month in group 2.
			var titleMatch = Regexs.MeetTitleHtml.Match(Html);
			if (!titleMatch.Success)
				titleMatch = Regexs.MeetTitle2Html.Match(Html);
			if (!titleMatch.Success)
				return null;
			var weekDateParser = new MeetWeekDateParser(CurrentCulture, CurrentMeetYear);
			var date = weekDateParser.GetDate(titleMatch.Groups[1].Value, titleMatch.Groups[2].Value);
			return date.Date;
		}

		protected override List<MeetLesson> ExtractLessons()
		{
			var ministryMatch = Regexs.MinistryPart.Match(Html);
			if (!ministryMatch.Success)
				return null;

			var result = new List<MeetLesson>(5);
			var match = Regexs.MinistryLessonTimes.Matches(ministryMatch.Value);
			var stringsMatch = Regexs.MinistryLessonSubjects.Matches(ministryMatch.Value).OfType<System.Text.RegularExpressions.Match>().ToList();

			// The Bible reading is searched in the whole page, not just the ministry block. Its
			// link text becomes BibleReadMaterial and its skill number fills the first lesson.
			var bibleLessonText = Regexs.MinistryBibleReading.Match(Html).Groups[1].Value;
			BibleReadMaterial = Regexs.MinistryBibleReadingMaterial.Match(bibleLessonText).Groups[1].Value;
			result.Add(new MeetLesson() { Number = Entity.LessonNumber.FirstBibleReading, 
				LessonSkill = ExtractLessonSkill(bibleLessonText).GetValueOrDefault() });

			// Always adds four lessons numbered 2 to 5. The i-th time match gives Minutes, and a
			// missing match leaves 0, which makes that lesson's Type null.
			for (var i = 0; i < 4; i++)
			{
				var lesson = new MeetLesson() { 
					Number = (Entity.LessonNumber) (i + 2),
					Minutes = match.Count > i ? Convert.ToInt32(match[i].Groups[1].Value) : 0,
					Subject = ExtractLessonType(stringsMatch, i),
					Material = ExtractLessonMaterial(stringsMatch, i),
					LessonSkill = ExtractLessonSkill(stringsMatch, i).GetValueOrDefault()
				};
				result.Add(lesson);
			}
			return result;
		}

		protected override List<ChristianLivingSpeech> ExtractChristianLivingSpeeches()
		{
			var match = Regexs.ChristianLiving2021.Match(Html);
			if (!match.Success)
				return null;
			var stringsMatch = Regexs.ChristianLivingSpeech2021.Matches(match.Value);
			if (stringsMatch.Count < 2)
				return null;
			var result = new List<ChristianLivingSpeech>();

			var cs1 = new ChristianLivingSpeech(Convert.ToInt32(stringsMatch[0].Groups[2].Value),
				stringsMatch[0].Groups[1].Value.GetInnerHtmlText(),
				(">" + stringsMatch[0].Groups[3].Value + "<").GetInnerHtmlText());
			result.Add(cs1);
			// The second talk gets what is left of 15 minutes: a 10-minute first talk gives it 5.
			// A first talk of 15 or more drops it.
			if (stringsMatch.Count >= 2 && cs1.Minutes < 15)
			{
				result.Add(new ChristianLivingSpeech(15 - cs1.Minutes,
					stringsMatch[1].Groups[1].Value.GetInnerHtmlText(),
					(">" + stringsMatch[1].Groups[3].Value + "<").GetInnerHtmlText()));
			}
			return result;
		}
	}
}
