/*
 * Collects the regular expressions used by the worksheet extractors, plus three text helpers built
 * on the lesson-time pattern. Several patterns embed localized text from MeetResources, so what
 * they match depends on the resource language.
 */
using System.Text.RegularExpressions;
using MelnoDex.Common;
using TeoSchool.Properties;

namespace TeoSchool.Code.Parser
{
	public class WorksheetRegex
	{
		public Regex Song { get; } = new Regex(MeetResources.Song + "([^<]+)<");

		public Regex Material { get; } = new Regex(@"""citationsource1"">(.*?)</h2", 
				RegexOptions.IgnoreCase | RegexOptions.Singleline);

		public Regex TreasuresSubject { get; } = new Regex(@"treasures.*?<a(.*?)</a", 
		RegexOptions.IgnoreCase | RegexOptions.Singleline);

		public Regex ChristianLiving { get; } = new Regex(@"christianLiving"".*?</div",
		RegexOptions.IgnoreCase | RegexOptions.Singleline);

		public Regex ChristianLivingSpeech { get; } = new Regex($@"li>(.+?)[(](\d+)[\s\u00A0]{MeetResources.Minutes}[^)]*[)][\\s\u00A0\\.:]*(.+?)(<\/p>)",
			RegexOptions.Multiline);

		public Regex LessonSkillPart { get; } = new Regex($@"{MeetResources.LessonEnding}\s(\d{{1,2}})",
			RegexOptions.Multiline);

		public Regex MinistryPart { get; } = new Regex(@"ministry--rev2021"".*?</ul",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);
		
		public Regex MinistryLessonTimes { get; } = 
			new Regex($@"[(](\d+)\s*{MeetResources.Minutes}", RegexOptions.Singleline);
		
		public Regex MinistryLessonSubjects { get; } = new Regex(@"<li>.+?(?=</li)", 
			RegexOptions.IgnoreCase | RegexOptions.Singleline);
		
		public Regex MinistryBibleReading { get; } = new Regex(MeetResources.BibleReading + "(.+?)</p>");
		
		public Regex MinistryBibleReadingMaterial { get; } = new Regex(">([^<]+)</a");

		/// <summary>
		/// Both title patterns put the day in group 1 and the month word in group 2, as
		/// MeetWeekDateParser.GetDate expects.
		/// </summary>
		public Regex MeetTitleHtml { get; } = new Regex(@"<title>(\d+)[-—]\d+\s+(\w+)</title>", RegexOptions.IgnoreCase);

		public Regex MeetTitle2Html { get; } = new Regex(@"<title>(\d+)\s*([\w]+)\s*(\d{4}[\w\s]+)?[—-]+\s*\d+\s*[\w\s\d]+<\/title>", RegexOptions.IgnoreCase);

		public Regex ChristianLiving2021 { get; } = new Regex(@"christianLiving--rev2021"".*?</ul>", 
			RegexOptions.IgnoreCase | RegexOptions.Singleline);
		
		/// <summary>
		/// Differs from ChristianLivingSpeech only by allowing empty text after the time, using .*?
		/// where that one has .+?.
		/// </summary>
		public Regex ChristianLivingSpeech2021 { get; } = new Regex($@"li>(.+?)[(](\d+)[\s\u00A0]{MeetResources.Minutes}[^)]*[)][\\s\u00A0\\.:]*(.*?)(<\/p>)", RegexOptions.Multiline);

		public Regex TaskSubjectWithNumber { get; } = new Regex(@"\d+[.](.+)", RegexOptions.Multiline);

		public int ExtractMinutes(string text)
		{
			var match = MinistryLessonTimes.Match(text);
			if (!match.Success)
				return 0;
			return ConvertUtils.ConvertToInt(match.Groups[1].Value).GetValueOrDefault();
		}

		public string ClearMinutes(string text)
		{
			// Removes every time mention, then trims leading spaces, dots, parentheses and line
			// breaks. This drops the closing parenthesis and punctuation that the removed time
			// leaves in front of the text.
			return MinistryLessonTimes.Replace(text, string.Empty).TrimStart(" .()\r\n".ToCharArray()).Trim();
		}
		
		internal string ClearTaskNumber(string text)
		{
			// Drops a leading task number: "3. Talk" gives group 1 " Talk", trimmed to "Talk".
			// Text without a number and dot comes back unchanged.
			var match = TaskSubjectWithNumber.Match(text);
			if (!match.Success)
				return text;
			return match.Groups[1].Value.Trim();
		}
	}
}
